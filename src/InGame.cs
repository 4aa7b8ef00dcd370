/*
 * Builds the in-game scene on start: it loads the environment prefab named by GC.Place from
 * Resources, places it under GC.EnvP, links its InGameEnv back to this component and then hides
 * the loading screen.
 */
using UnityEngine;

public class InGame : MonoBehaviour
{
    public GameObject Environment;
    public GameObject LoadingNoraml;
    public GameController GC;
    public Servers servers;
    public PlayerData playerData;
    public InGameEnv inGameEnv;
    public ServerData serverData;

    private void Start()
    {
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        GC.GetComponent<AdsController>().LoadingNoraml = LoadingNoraml;
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
        serverData = GetComponent<ServerData>();

        //Resources
        GameObject env = Resources.Load<GameObject>("InGame/Env/" + GC.Place);
        GameObject _env = Instantiate(env, env.transform.position, env.transform.rotation);
        _env.transform.SetParent(GC.EnvP, false);
        Environment = _env;
        inGameEnv = Environment.GetComponent<InGameEnv>();
        // Start on the new environment runs after this method returns, so this link is set before
        // InGameEnv.Start uses it to mark ServerData ready.
        inGameEnv.inGame = this;

        GC.LoadingScreen.SetActive(false);
    }

    private void FixedUpdate()
    {
    }
}
