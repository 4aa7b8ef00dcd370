/*
 * Keeps the in-game session in step with the server. Once InGameEnv has set Ready, Update starts
 * Sync every GC.SyncTimer seconds. Sync posts the session SID and, once the local player exists,
 * its name, action, target and transform. The first reply carrying the data marker is split into
 * per-player entries, and each player is spawned once: the local one as Player and the rest as
 * OtherPlayer, each with a canvas, map marker and Skills. Later replies only update Available.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;

public class ServerData : MonoBehaviour
{
    /// <summary>
    /// Raw entries from the last reply that contained the data marker, split on ';'.
    /// </summary>
    public string[] list;
    /// <summary>
    /// Set after the first spawn pass, so players are created only once per component.
    /// </summary>
    public bool starting;
    public bool Ready;
    private float timer;
    public bool Available;
    /// <summary>
    /// Prevents the local player from being spawned twice if several entries carry its name.
    /// </summary>
    private bool InstantiateMe;

    public GameController GC;
    public Servers servers;
    public PlayerData playerData;
    public InGame inGame;
    private Player player;
    public PlayerUI playerUI;

    public int random;
    private string aid;
    private string Name;
    private string PlayCharacter;

    private void Start()
    {
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
        inGame = GetComponent<InGame>();
        playerUI = GetComponent<PlayerUI>();
    }

    private void Update()
    {
        timer += Time.deltaTime;
        // The timer keeps counting while Ready is false, so once Ready turns true after a long
        // wait, Sync fires on the very next frame.
        if (timer > GC.SyncTimer && Ready)
        {
            timer = 0;
            StartCoroutine(Sync());
        }
    }

    public IEnumerator Sync()
    {
        WWWForm form = new WWWForm();
        form.AddField("serverPassword", "****");
        form.AddField("SID", GC.SID);
        // Until the local player has been spawned, only the session id is sent.
        if (player != null)
        {
            form.AddField("Name", player.Name);
            form.AddField("Doing", player.Doing);
            if (player.Target != null)
            {
                form.AddField("Target", player.Target.name);
            }
            else
            {
                form.AddField("Target", "null");
            }
            // Concatenating with an empty string turns each float into text using the current
            // culture's number formatting.
            form.AddField("px", player.transform.position.x + "");
            form.AddField("py", player.transform.position.y + "");
            form.AddField("pz", player.transform.position.z + "");
            form.AddField("rx", player.transform.eulerAngles.x + "");
            form.AddField("ry", player.transform.eulerAngles.y + "");
            form.AddField("rz", player.transform.eulerAngles.z + "");
        }

        WWW www = new WWW(servers.server + "/games/OtakuOnline/game/InGame/Sync.php", form);
        yield return www;
        // Replies without the marker mark the server as not available and leave list unchanged.
        if (www.text.Contains("data is : "))
        {
            list = www.text.Split(';');
            if (!starting)
            {
                for (int i = 0; i <= list.Length - 1; i++)
                {
                    if (list[i] != string.Empty)
                    {
                        PlayCharacter = GC.bring(list[i], "PlayCharacter:");
                        Name = GC.bring(list[i], "Name:");
                        // Entries whose name differs from the stored player name become remote
                        // players.
                        if (GC.bring(list[i], "Name:") != playerData.Name)
                        {
                            //GameObject Player UI
                            GameObject Player = Resources.Load<GameObject>("Characters/" + PlayCharacter + "/" + PlayCharacter);
                            GameObject _Player = Instantiate(Player, Player.transform.position, Player.transform.rotation);
                            _Player.transform.SetParent(inGame.Environment.GetComponent<InGameEnv>().playersPosition.transform, false);
                            _Player.AddComponent<OtherPlayer>();
                            _Player.GetComponent<OtherPlayer>().Name = Name;
                            // Stores the entry's index in list.
                            _Player.GetComponent<OtherPlayer>().i = i;

                            // GameObject Canvas
                            GameObject Canvas = Resources.Load<GameObject>("InGame/Player/Canvas");
                            GameObject _Canvas = Instantiate(Canvas, Canvas.transform.position, Canvas.transform.rotation);
                            _Canvas.transform.SetParent(_Player.transform, false);
                            _Player.GetComponent<OtherPlayer>().playerCanvas = _Canvas.GetComponent<PlayerCanvas>();

                            // GameObject Map UI
                            if (GC.bring(list[i], "Party:") != "null" && GC.bring(list[i], "Party:") == playerData.Party)
                            {
                                GameObject _PlayerMapUI = Resources.Load<GameObject>("InGame/UI/Map/FriendMap");
                                GameObject __PlayerMapUI = Instantiate(_PlayerMapUI, _PlayerMapUI.transform.position, _PlayerMapUI.transform.rotation);
                                __PlayerMapUI.transform.SetParent(_Player.transform, false);
                            }
                            else
                            {
                                GameObject _PlayerMapUI = Resources.Load<GameObject>("InGame/UI/Map/EnemyMap");
                                GameObject __PlayerMapUI = Instantiate(_PlayerMapUI, _PlayerMapUI.transform.position, _PlayerMapUI.transform.rotation);
                                __PlayerMapUI.transform.SetParent(_Player.transform, false);
                            }

                            // GameObject Skills Player version
                            _Player.AddComponent<Skills>();
                            // Skills and OtherPlayer reference each other; Skills.Update reads
                            // otherPlayer to pick the character component.
                            _Player.GetComponent<Skills>().otherPlayer = _Player.GetComponent<OtherPlayer>();
                            _Player.GetComponent<OtherPlayer>().skills = _Player.GetComponent<Skills>();

                            // SetParent with false keeps the local position, so the player ends up
                            // at the same offset under the players object.
                            _Player.transform.SetParent(inGame.inGameEnv.players.transform, false);
                        }
                        else if (GC.bring(list[i], "Name:") == playerData.Name)
                        {
                            if (!InstantiateMe)
                            {
                                InstantiateMe = true;
                                //GameObject Player UI
                                GameObject Player = Resources.Load<GameObject>("Characters/" + PlayCharacter + "/" + PlayCharacter);
                                GameObject _Player = Instantiate(Player, Player.transform.position, Player.transform.rotation);
                                // The integer Range excludes the maximum, so the spawn index is 1
                                // to 19; playerPositions needs at least 20 entries, and slot 0 is
                                // never used.
                                random = UnityEngine.Random.Range(1, 20);
                                _Player.transform.SetParent(inGame.Environment.GetComponent<InGameEnv>().playerPositions[random].transform, false);
                                _Player.transform.localPosition = new Vector3(0, 0, 0);
                                _Player.AddComponent<Player>();
                                _Player.GetComponent<Player>().Name = Name;
                                _Player.GetComponent<Player>().i = i;
                                GetComponent<PlayerUI>().player = _Player.GetComponent<Player>();
                                // Setting player here makes later Sync calls include the position
                                // and rotation fields.
                                player = _Player.GetComponent<Player>();
                                _Player.tag = "Player";

                                // GameObject Canvas
                                GameObject Canvas = Resources.Load<GameObject>("InGame/Player/Canvas");
                                GameObject _Canvas = Instantiate(Canvas, Canvas.transform.position, Canvas.transform.rotation);
                                _Canvas.transform.SetParent(_Player.transform, false);
                                _Player.GetComponent<Player>().playerCanvas = _Canvas.GetComponent<PlayerCanvas>();

                                // The minimap follows the local player.
                                inGame.inGameEnv.map.m_Target = _Player;

                                // GameObject Skills Player version
                                _Player.AddComponent<Skills>();
                                _Player.GetComponent<Skills>().player = _Player.GetComponent<Player>();
                                _Player.GetComponent<Player>().skills = _Player.GetComponent<Skills>();

                                // Assigning parent keeps the world position, so the player stays
                                // at the chosen spawn point while moving under players.
                                _Player.transform.parent = inGame.inGameEnv.players.transform;
                            }
                        }

                    }
                }
                // Party setup runs once, after every entry of the first reply has been handled.
                GetComponent<InGameParty>().Set();
                starting = true;
            }
            Available = true;
        }
        else
        {
            // Not Available
            Available = false;
        }
    }
}
