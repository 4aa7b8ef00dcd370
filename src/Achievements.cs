/*
 * Polls the achievements endpoint on servers.server about once a second for the current player ID
 * and keeps the reply text in wwwString. After a reply has arrived, Update compares the kill,
 * victory and power counters in PlayerData against fixed thresholds every frame. For each
 * threshold reached whose key GC.bring reports as "Available" in that reply, it posts the
 * achievement name through CompletedMission. Start looks up GameController, Servers and PlayerData
 * on the object tagged GameController, so that object must exist before this component starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Achievements : MonoBehaviour
{
    public GameObject NoticeIcon;
    private string ID;
    private GameController GC;
    private Servers servers;
    private PlayerData playerData;
    /// <summary>
    /// Holds the literal text "null" until the first Sync reply arrives; while it does, no
    /// threshold is checked.
    /// </summary>
    public string wwwString = "null";

    /// <summary>
    /// Starts above the 1-second interval, so the first Update triggers a Sync at once instead of
    /// waiting a second.
    /// </summary>
    private float syncTimer = 10;

    private void Start()
    {
        NoticeIcon.SetActive(false);
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
    }

    private void Update()
    {
        syncTimer += Time.deltaTime;
        //Server
        if (syncTimer > 1)
        {
            // Each time more than 1 second has passed, a new Sync coroutine starts, whether or not
            // the previous request has finished.
            syncTimer = 0;
            StartCoroutine("Sync");
        }
        //Complete
        if (wwwString != "null")
        {
            // The thresholds are independent checks, not an else chain: with Killed at 15, both
            // Kill1 and Kill10 are tested in the same frame.
            if (playerData.Killed >= 1)
            {
                if (GC.bring(wwwString, "Kill1:") == "Available")
                {
                    // StartCoroutine runs CompletedMission up to its first yield at once, so this
                    // ID is copied into the form before a later check overwrites the shared field.
                    ID = "Kill1";
                    StartCoroutine("CompletedMission");
                }
            }
            if (playerData.Killed >= 10)
            {
                if (GC.bring(wwwString, "Kill10:") == "Available")
                {
                    ID = "Kill10";
                    StartCoroutine("CompletedMission");
                }
            }
            if (playerData.Killed >= 100)
            {
                if (GC.bring(wwwString, "Kill100:") == "Available")
                {
                    ID = "Kill100";
                    StartCoroutine("CompletedMission");
                }
            }
            if (playerData.Killed >= 1000)
            {
                if (GC.bring(wwwString, "Kill1000:") == "Available")
                {
                    ID = "Kill1000";
                    StartCoroutine("CompletedMission");
                }
            }

            // Victory
            if(playerData.Victory >= 1)
            {
                if (GC.bring(wwwString, "Victory1:") == "Available")
                {
                    ID = "Victory1";
                    StartCoroutine("CompletedMission");
                }
            }
            if (playerData.Victory >= 5)
            {
                if (GC.bring(wwwString, "Victory5:") == "Available")
                {
                    ID = "Victory5";
                    StartCoroutine("CompletedMission");
                }
            }
            if (playerData.Victory >= 25)
            {
                if (GC.bring(wwwString, "Victory25:") == "Available")
                {
                    ID = "Victory25";
                    StartCoroutine("CompletedMission");
                }
            }
            if (playerData.Victory >= 250)
            {
                if (GC.bring(wwwString, "Victory250:") == "Available")
                {
                    ID = "Victory250";
                    StartCoroutine("CompletedMission");
                }
            }

            // Power
            if (playerData.Power >= 10)
            {
                if (GC.bring(wwwString, "Power10:") == "Available")
                {
                    ID = "Power10";
                    StartCoroutine("CompletedMission");
                }
            }
            if (playerData.Power >= 50)
            {
                if (GC.bring(wwwString, "Power50:") == "Available")
                {
                    ID = "Power50";
                    StartCoroutine("CompletedMission");
                }
            }
            if (playerData.Power >= 500)
            {
                if (GC.bring(wwwString, "Power500:") == "Available")
                {
                    ID = "Power500";
                    StartCoroutine("CompletedMission");
                }
            }
            if (playerData.Power >= 1500)
            {
                if (GC.bring(wwwString, "Power1500:") == "Available")
                {
                    ID = "Power1500";
                    StartCoroutine("CompletedMission");
                }
            }
        }
    }
    
    private IEnumerator Sync()
    {
        WWWForm form = new WWWForm();
        form.AddField("serverPassword", "****");
        form.AddField("ID", playerData.ID);
        WWW www = new WWW(servers.server + "/games/OtakuOnline/game/OutGame/Achievements/data.php", form);
        yield return www;
        // Every later reply replaces the text, so a key that stops reading "Available" stops
        // further CompletedMission posts for it.
        wwwString = www.text;
    }

    private IEnumerator CompletedMission()
    {
        WWWForm form = new WWWForm();
        form.AddField("serverPassword", "****");
        form.AddField("ID", playerData.ID);
        // Name carries the achievement key, such as Kill10 or Power500, read from the shared ID
        // field when the coroutine starts.
        form.AddField("Name", ID);
        WWW www = new WWW(servers.server + "/games/OtakuOnline/game/OutGame/Achievements/CompletedMission.php", form);
        yield return www;
        // The reply is only printed to the console; nothing here reacts to it.
        print(www.text);
    }
}
