/*
 * Runs the same one-second polling chat as FriendsChat, bound to the player's party: Update copies
 * playerData.Party into ID every frame, so polls use the current party and Send is refused while
 * it is the string "null". New or changed entries, matched by index against saved, become message
 * objects under Position with their index set for the MessegeInfo duplicate check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PartyChat : MonoBehaviour 
{

    public string ID = "null";

    public string[] list;
    /// <summary>
    /// Up to 1000 entries are tracked; a reply longer than that would index past the end.
    /// </summary>
    public string[] saved = new string[1000];

    float timer;
    public Transform Position;
    GameObject Prefabe;
    public InputField MessegeField;

    GameController GC;
    Servers servers;
    PlayerData playerData;
    OutGame outGame;

    /// <summary>
    /// Starts at 1 so the first poll begins on the first frame; later polls start every second
    /// without waiting for the previous reply.
    /// </summary>
    float syncTimer = 1;

    void Start () 
    {
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();

        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();

        outGame = GameObject.FindGameObjectWithTag("OutGame").GetComponent<OutGame>();
	}


    void Update()
    {
        ID = playerData.Party;

        timer += Time.deltaTime;

        syncTimer += Time.deltaTime;
        if (syncTimer > 1)
        {
            syncTimer = 0;
            StartCoroutine(Sync());
        }
    }

    IEnumerator Sync()
    {
        WWWForm form = new WWWForm();

        form.AddField("serverPassword", "****");

        form.AddField("ID", ID);

        WWW www = new WWW(servers.server + "/games/OtakuOnline/game/OutGame/Chat/Sync.php", form);

        yield return www;

        // The reply is split on semicolons before the error check; entries are processed only when
        // there is no error and the text carries the data marker.
        list = www.text.Split(';');

        if (www.error == null)
        {
            if (www.text.Contains("data is : "))
            {
                for (int i = 0; i <= list.Length - 1; i++)
                {
                    // A slot spawns a message only when its text changed, so a reply that repeats
                    // earlier entries adds nothing.
                    if (saved[i] != list[i])
                    {
                        saved[i] = list[i];

                        if (GC.bring(saved[i], "Sender:") == playerData.Name)
                        {
                            Prefabe = Resources.Load<GameObject>("OutGame/UI/Chat/MyMessege");
                        }
                        else
                        {
                            Prefabe = Resources.Load<GameObject>("OutGame/UI/Chat/OtherMessege");
                        }

                        var msg = Instantiate(Prefabe, Prefabe.transform.position, Prefabe.transform.rotation);
                        msg.transform.SetParent(Position, false);
                        msg.tag = "MSG";
                        msg.GetComponent<MessegeInfo>().i = i;
                        msg.GetComponent<MessegeInfo>().outGame = outGame;

                        msg.GetComponent<MessegeInfo>().MyName = playerData.Name;
                        msg.GetComponent<MessegeInfo>().Sender = GC.bring(saved[i], "Sender:");
                        msg.GetComponent<MessegeInfo>().Messege = GC.bring(saved[i], "Messege:");
                        msg.GetComponent<MessegeInfo>().PlayCharacter = GC.bring(saved[i], "PlayCharacter:");

                        int.TryParse(GC.bring(saved[i], "VIP:"), out msg.GetComponent<MessegeInfo>().VIP);

                    }
                }
            }
        }
    }

    public void Send()
    {
        if (MessegeField.text != "" && timer > 2 && ID != "null")
        {
            timer = 0;
            StartCoroutine(SendMessege());
        }
    }

    IEnumerator SendMessege()
    {
        WWWForm form = new WWWForm();

        form.AddField("serverPassword", "****");

        // Reads playerData.Party directly rather than ID, which Update sets from the same value.
        form.AddField("ID", playerData.Party);

        form.AddField("Sender", playerData.Name);
        form.AddField("Messege", MessegeField.text);
        form.AddField("PlayCharacter", playerData.PlayCharacter);
        form.AddField("VIP", playerData.VIP + "");

        WWW www = new WWW(servers.server + "/games/OtakuOnline/game/OutGame/Chat/Send.php", form);

        yield return www;

        // Cleared after the request returns, whether or not it succeeded.
        MessegeField.text = "";
    }
}
