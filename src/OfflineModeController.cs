/*
 * Starts an offline match. Set gathers the shared controllers, marks the game as Playing, and
 * clears the previous scene and music. It then instantiates the offline UI and the environment
 * prefab named by Place before calling InstantiatePlayers, which needs both of them.
 * InstantiatePlayers spawns the local player at spawn point 0 and nineteen bots at points 1 to 19.
 * Each gets skills and an overhead canvas, and each bot also gets a map marker. Last, it hides the
 * loading screen.
 */
using UnityEngine;

public class OfflineModeController : MonoBehaviour
{
	private GameController GC;
	private Servers servers;
	private PlayerData playerData;
	
	public InGameEnv inGameEnv;
	public PlayerUIOffline playerUI;
	
	public string Place;
	public string Difficulty;
	
	int random;
	int randomCharacter;
	/// <summary>
	/// Pool of character names the bots are drawn from. Each entry is both a folder name and a
	/// prefab name under Characters.
	/// </summary>
	string[] charactersList = new string[4];
	
	void GetScripts()
	{
		GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
		servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
		playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
	}
	

    // Update is called once per frame
    void Update()
    {
        
    }
	
	public void Set()
	{
		GetScripts();
		
		GC.state = "Playing";
		
		GC.DestroyOldScene();
		GC.BackGroundMusic.Stop();
		
		GameObject OfflineModeUIPrefabe = Resources.Load<GameObject>("InGame/OfflineMode/UI");
		GameObject OfflineModeUI = Instantiate(OfflineModeUIPrefabe, OfflineModeUIPrefabe.transform.position, OfflineModeUIPrefabe.transform.rotation);
		OfflineModeUI.transform.SetParent(GC.UIP, false);
		
		playerUI = OfflineModeUI.GetComponent<PlayerUIOffline>();
		
		// Place is the environment prefab name and must be set before Set is called.
		GameObject inGamePrefabe = Resources.Load<GameObject>("InGame/Env/" + Place);
		GameObject newinGame = Instantiate(inGamePrefabe, inGamePrefabe.transform.position, inGamePrefabe.transform.rotation);
		newinGame.transform.SetParent(GC.EnvP, false);
		
		inGameEnv = newinGame.GetComponent<InGameEnv>();

		InstantiatePlayers();


	}
	
	void InstantiatePlayers()
	{
	charactersList[0] = "Luffy";
	charactersList[1] = "YoRHa";
	charactersList[2] = "RoronoaZoro";
	charactersList[3] = "GokuBlackRose";
	
	GameObject playerPrefabe = Resources.Load<GameObject>("Characters/" + playerData.PlayCharacter + "/" + playerData.PlayCharacter);
	GameObject player = Instantiate(playerPrefabe, playerPrefabe.transform.position, playerPrefabe.transform.rotation);
	// Parenting with false and then zeroing the local position puts the player exactly on spawn
	// point 0.
	player.transform.SetParent(inGameEnv.playerPositions[0].transform, false); 
	player.transform.localPosition = new Vector3(0,0,0);
	
	player.tag = "Player";
	// Assigning transform.parent keeps the world position, so the player stays on the spawn point
	// while being grouped under players.
	player.transform.parent = inGameEnv.players.transform;
	player.AddComponent<PlayerOffline>();
	player.GetComponent<PlayerOffline>().PlayCharacter = playerData.PlayCharacter;
	player.AddComponent<SkillsOffline>();
	player.GetComponent<SkillsOffline>().Mode = "Player";
	player.GetComponent<SkillsOffline>().Set();
	playerUI.player = player.GetComponent<PlayerOffline>();
	
	GameObject playerCanvasPrefabe = Resources.Load<GameObject>("InGame/Player/Canvas");
	GameObject playerCanvas = Instantiate(playerCanvasPrefabe, playerCanvasPrefabe.transform.position, playerCanvasPrefabe.transform.rotation);
	playerCanvas.transform.SetParent(player.transform, false);
	
	player.GetComponent<PlayerOffline>().playerCanvas = playerCanvas.GetComponent<PlayerCanvas>();

		// random starts at 0 and is incremented before use, so the nineteen bots fill spawn points
		// 1 to 19 and point 0 stays the player's.
		for (int i = 1; i <= 19; i++)
		{
			random++;
			// Int Random.Range excludes the upper bound and gives an index from 0 to 3, so bots
			// may share a character.
			randomCharacter = Random.Range(0, charactersList.Length);
			GameObject botPrefabe = Resources.Load<GameObject>("Characters/" + charactersList[randomCharacter] + "/" + charactersList[randomCharacter]);
			GameObject bot = Instantiate(botPrefabe, botPrefabe.transform.position, botPrefabe.transform.rotation);
			bot.transform.SetParent(inGameEnv.playerPositions[random].transform, false);
			
			bot.AddComponent<Bot>();
			bot.GetComponent<Bot>().PlayCharacter = charactersList[randomCharacter];
			bot.AddComponent<SkillsOffline>();
			bot.GetComponent<SkillsOffline>().Mode = "Bot";
			bot.GetComponent<SkillsOffline>().Set();
			
			bot.tag = "Bot";
			
			GameObject botCanvasPrefabe = Resources.Load<GameObject>("InGame/Player/Canvas");
			GameObject botCanvas = Instantiate(botCanvasPrefabe, botCanvasPrefabe.transform.position, botCanvasPrefabe.transform.rotation);
			botCanvas.transform.SetParent(bot.transform, false);
			
			bot.GetComponent<Bot>().playerCanvas = botCanvas.GetComponent<PlayerCanvas>();
			
			GameObject botMapPrefabe = Resources.Load<GameObject>("InGame/UI/Map/EnemyMap");
			GameObject botMap = Instantiate(botMapPrefabe, botMapPrefabe.transform.position, botMapPrefabe.transform.rotation);
			botMap.transform.SetParent(bot.transform, false);
			// Bot.Dead finds and destroys this marker by the name BotMap.
			botMap.name = "BotMap";

			// Reparenting keeps the world position taken from the spawn point while grouping the
			// bot under Bots.
			bot.transform.parent = inGameEnv.Bots.transform;
		}
		
		GC.LoadingScreen.SetActive(false);
	}
}
