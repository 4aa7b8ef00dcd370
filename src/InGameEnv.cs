/*
 * Applies the stored quality setting to the HightLights objects and, when the environment was
 * created by InGame, flags its ServerData as ready so syncing can start.
 */
using UnityEngine;

public class InGameEnv : MonoBehaviour
{
    public GameObject playersPosition;
    public GameObject players;
    public GameObject Bots;
    public GameObject[] playerPositions;
    public GameController GC;
    public Servers servers;
    public PlayerData playerData;
    public InGame inGame;
    public bl_MiniMap map;
    public GameObject[] HightLights;

    private void Start()
    {
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
        // Any other stored value, including a missing key that GetString reads as empty, switches
        // every highlight off.
        if (PlayerPrefs.GetString("Quality") == "Hight")
        {
            for (int i = 0; i <= HightLights.Length - 1; i++)
            {
                HightLights[i].SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i <= HightLights.Length - 1; i++)
            {
                HightLights[i].SetActive(false);
            }
        }

        if (inGame != null)
        {
            // ServerData.Update sends nothing until Ready is true.
            inGame.serverData.Ready = true;
        }
    }
}
