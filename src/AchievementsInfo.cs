/*
 * Drives one achievement row: each frame it takes State from the shared achievements text, shows
 * the rewards, and picks the link button, claim button or completed image. Opening the link posts
 * a completion request, while claiming posts a reward request and then hides the shared notice
 * icon. GC, servers and playerData are found in Start, so the click handlers rely on it having
 * run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class AchievementsInfo : MonoBehaviour 
{

    public string ID;
    public string State;
    public string Mode;
    public string Link;
    public GameObject ReceiptButton;
    public GameObject OpenLinkButton;
    public GameObject ComplatedIMG;
    public Text StateText;
    public Text CrystalText;
    public Text GoldText;
    public int crystal;
    public int gold;

    GameController GC;
    Servers servers;
    PlayerData playerData;
    public Achievements achievements;

    /// <summary>
    /// Starts at 2 so the first claim passes once one frame's deltaTime has been added; later
    /// claims need more than 2 seconds between them.
    /// </summary>
    float timerClick = 2;

    void Start () 
    {
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
    }

    void Update () 
    {
        if(achievements != null)
        {
            // While wwwString is the string "null", State keeps its previous or Inspector value.
            if(achievements.wwwString != "null")
            {
                State = GC.bring(achievements.wwwString, ID + ":");
            }
        }
        timerClick += Time.deltaTime;

        StateText.text = State;
        CrystalText.text = crystal + "";
        GoldText.text = gold + "";

        // Other State values leave the buttons as they were; Available with a Mode other than Link
        // hides both buttons.
        if(State == "Available")
        {
            if(Mode == "Link")
            {
                ReceiptButton.gameObject.SetActive(false);
                OpenLinkButton.gameObject.SetActive(true);
            }
            else
            {
                OpenLinkButton.gameObject.SetActive(false);
                ReceiptButton.gameObject.SetActive(false);
            }
        }
        else if(State == "Receipt")
        {
            // achievements must be set here, since its NoticeIcon is switched on each frame the
            // row is claimable.
            achievements.NoticeIcon.SetActive(true);
            OpenLinkButton.gameObject.SetActive(false);
            ReceiptButton.gameObject.SetActive(true);
        }
        else if(State == "Completed")
        {
            OpenLinkButton.gameObject.SetActive(false);
            ReceiptButton.gameObject.SetActive(false);
            // Nothing shown turns this image off again, so it stays visible if State later
            // changes.
            ComplatedIMG.SetActive(true);
        }
    }

    public void OpenLink()
    {
        Application.OpenURL(Link);

        StartCoroutine("CompletedMission");
    }

    IEnumerator CompletedMission()
    {
        WWWForm form = new WWWForm();

        form.AddField("serverPassword", "****");
        form.AddField("ID", playerData.ID);
        form.AddField("Name", ID);

        WWW www = new WWW(servers.server + "/games/OtakuOnline/game/OutGame/Achievements/CompletedMission.php", form);

        yield return www;
    }

    public void Receipt()
    {
        if (timerClick > 2)
        {
            timerClick = 0;
            // Crystal 100 with crystal 5 gives 100 < 105, so the request is sent; a crystal of 0
            // fails the test and the full notice is shown instead.
            if (playerData.Crystal < playerData.Crystal + crystal)
            {
                StartCoroutine("ReceiptReward");
                
            }
            else
            {
                // With any other language setting, Notices still runs with the previous
                // NoticeMessege.
                if (PlayerPrefs.GetString("Language") == "EG")
                {
                    GC.NoticeMessege = "الخزانة ممتئلة حاول لاحقا";
                }
                else if (PlayerPrefs.GetString("Language") == "US")
                {
                    GC.NoticeMessege = "The cabinet is full Try again later";
                }
                GC.Notices();
            }
        }
    }

    IEnumerator ReceiptReward()
    {
        WWWForm form = new WWWForm();

        form.AddField("serverPassword", "****");
        form.AddField("ID", playerData.ID);
        form.AddField("Name", ID);
        form.AddField("Gold", gold + "");
        form.AddField("Crystal", crystal + "");

        WWW www = new WWW(servers.server + "/games/OtakuOnline/game/OutGame/Achievements/ReceiptReward.php", form);

        yield return www;
        print(www.text);

        // Hidden once any response arrives, without checking its text or error.
        achievements.NoticeIcon.SetActive(false);

    }
}
