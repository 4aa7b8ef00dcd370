/*
 * Polls the chat thread whose ID Update copies from GC.SID each frame, and adds ServerMyMessege or
 * ServerOtherMessege objects under Position for entries that are new or changed by index. Unlike
 * FriendsChat and PartyChat, Send has no ID check and the messages carry no index, so no duplicate
 * pruning applies. Once slot 950 of saved holds text, DeleteAll posts a delete request and empties
 * every slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ServerChat : MonoBehaviour 
{

    public string ID = "null";

    public string[] list;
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
    /// Starts at 1 so a poll begins on the first frame, then one follows every second.
    /// </summary>
    float syncTimer = 1f;

    void Start () 
    {
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
        outGame = GameObject.FindGameObjectWithTag("OutGame").GetComponent<OutGame>();
	}

    void Update()
    {
        ID = GC.SID;

        timer += Time.deltaTime;

        syncTimer += Time.deltaTime;
        if(syncTimer > 1)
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

        list = www.text.Split(';');

        if (www.error == null)
        {
            if (www.text.Contains("data is : "))
            {
                for (int i = 0; i <= list.Length - 1; i++)
                {
                    if (saved[i] != list[i])
                    {
                        saved[i] = list[i];

                        if (GC.bring(saved[i], "Sender:") == playerData.Name)
                        {
                            Prefabe = Resources.Load<GameObject>("OutGame/UI/Chat/ServerMyMessege");
                        }
                        else
                        {
                            Prefabe = Resources.Load<GameObject>("OutGame/UI/Chat/ServerOtherMessege");
                        }

                        // The spawned ServerMsg gets only names and text; PlayCharacter and VIP
                        // are not read from the entry.
                        var msg = Instantiate(Prefabe, Prefabe.transform.position, Prefabe.transform.rotation);
                        msg.transform.SetParent(Position, false);
                        msg.tag = "MSG";

                        msg.GetComponent<ServerMsg>().MyName = playerData.Name;
                        msg.GetComponent<ServerMsg>().Sender = GC.bring(saved[i], "Sender:");
                        msg.GetComponent<ServerMsg>().Messege = GC.bring(saved[i], "Messege:");
                    }
                }
            }
        }

        // Checked after every poll, even one that failed, so a thread that has filled 951 slots
        // triggers the delete.
        if(!string.IsNullOrEmpty(saved[950]))
        {
            StartCoroutine(DeleteAll());
        }
    }

    public void Send()
    {
        if (MessegeField.text != "" && timer > 2)
        {
            timer = 0;
            StartCoroutine(SendMessege());
        }
    }

    IEnumerator SendMessege()
    {
        WWWForm form = new WWWForm();

        form.AddField("serverPassword", "****");

        form.AddField("ID", ID);

        form.AddField("Sender", playerData.Name);
        form.AddField("Messege", MessegeField.text);
        form.AddField("PlayCharacter", playerData.PlayCharacter);
        form.AddField("VIP", playerData.VIP + "");

        WWW www = new WWW(servers.server + "/games/OtakuOnline/game/OutGame/Chat/Send.php", form);

        yield return www;

        MessegeField.text = "";
    }

    IEnumerator DeleteAll()
    {
        WWWForm form = new WWWForm();

        form.AddField("serverPassword", "****");

        // The delete request sends no ID field.
        WWW www = new WWW(servers.server + "/games/OtakuOnline/game/OutGame/Chat/Delete.php", form);

        yield return www;


        // saved is cleared only after the delete returns; from then on every entry the next poll
        // returns differs from its empty slot and is spawned again, and the earlier message
        // objects are not removed here.
        for (int i = 0; i <= saved.Length - 1; i++)
        {
            saved[i] = "";
        }
    }
}
