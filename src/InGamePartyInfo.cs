/*
 * Shows one party member's row, refreshed every two seconds from the roster entry at index i,
 * which InGameParty assigns when the row is created. Each refresh copies the name and state. For a
 * living member it loads the avatar sprite and HP; for a dead one it shows the dead icon and sets
 * HP to 0. It then scales the HP bar by HP over FullHP.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGamePartyInfo : MonoBehaviour {

	public Image Avatar;
	public float FullHP;
	public float HP;
	public Text Name;
	public Text HPText;
	public GameObject HPFill;
	public GameObject DeadIcon;
	
	public int i;
	public string State;
	
	public GameController GC;
	public Servers servers;
	public PlayerData playerData;
	public InGame inGame;
	public ServerData serverData;
	
	public float timer;
	
	private void Start()
	{
		GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
		servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
		playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
		inGame = GameObject.FindGameObjectWithTag("InGame").GetComponent<InGame>();
		serverData = GameObject.FindGameObjectWithTag("InGame").GetComponent<ServerData>();
	}
	
	private void FixedUpdate()
	{
		// Inside FixedUpdate, Time.deltaTime returns the fixed step, so timer still counts
		// seconds.
		timer += Time.deltaTime;
		
		if (timer > 2)
		{
			timer = 0;
		
			// Removes the row if the entry at i now names the local player.
			if (GC.bring(serverData.list[i], "Name:") == playerData.Name)
			{
				Destroy(gameObject);
			}
			
			Name.text = GC.bring(serverData.list[i], "Name:");
			State = GC.bring(serverData.list[i], "State:");
			if (State == "Alive")
			{
				Avatar.sprite = Resources.Load<Sprite>("Characters/" + GC.bring(serverData.list[i], "PlayCharacter:") + "/" + GC.bring(serverData.list[i], "PlayCharacter:") + "");
				HP = float.Parse(GC.bring(serverData.list[i], "HP:"));
			}
			else if (State == "Dead")
			{
				DeadIcon.SetActive(true);
				HP = 0;
			}
			
			// FullHP is taken once, from the first refresh. For example, HP 600 against FullHP
			// 1200 gives the bar an x scale of 0.5.
			if (FullHP == 0)
			FullHP = float.Parse(GC.bring(serverData.list[i], "HP:"));
			HPText.text = HP + "/" + FullHP;
			HPFill.transform.localScale = new Vector3(HP/FullHP, 1, 1);
		}
	}
}
