/*
 * Runs the game shell. Awake applies saved settings and spawns the launcher UI, Update watches
 * connectivity and level-up, and OutGameVoid and InGameVoid swap the menu and match scenes under
 * UIP. Server calls are coroutines that post forms to servers.server; ChangeState retries every
 * second until the reply is exactly "done". OnApplicationPause reports the player offline or
 * online, and away or alive in a match when SID is set. Notices are built from NoticeMessege and
 * DestroyNoticeTime, which a caller sets before calling; Restart and LogOut start the leave-server
 * request and then reload the active scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set to "Waiting" by OutGameVoid and to "Playing" by InGameVoid; Update only starts a
    /// level-up request while it is "Waiting".
    /// </summary>
    public string state = "Launching";
    public string Place;

    public int PlayersCount;

    public Transform EnvP;
    public Transform PopsP;
    public Transform NoticesP;
    public Transform UIP;

    public AudioSource BackGroundMusic;
    public AudioSource Click;

    public GameObject LoadingScreen;
    public GameObject CheckInternetScreen;
    public GameObject AlertOtherLoggedScreen;

    public Camera GCCamera;
    public PlayerData playerData;
    public Servers servers;
    public UpLevel upLevel;

    /// <summary>
    /// The string "null" marks that no match session is held; OnApplicationPause only sends the SID
    /// state when SID differs from it.
    /// </summary>
    public string SID = "null";
    public float SyncTimer = 0.1f;

    public string NoticeMessege;
    public float DestroyNoticeTime = 1.5f;

    GameObject OutGameScene;
    GameObject InGameScene;

    public GameObject LoginRewardCharacterUI;
    public Image LoginRewardCharacterAvatar;
    public string LoginRewardCharacterName;
    public Text LoginRewardCharacterNameText;

    string SIDState = "Away";

    string playerState;
    /// <summary>
    /// Returns the text after the first occurrence of index, up to the next comma or to the end if
    /// none follows. For example, "Crystal:5,Gold:100" with "Gold:" gives "100", and with
    /// "Crystal:" gives "5".
    /// </summary>
    public string bring(string data, string index)
    {
        string temp = data.Substring(data.IndexOf(index) + index.Length);
        if (temp.Contains(","))
        {
            temp = temp.Remove(temp.IndexOf(","));
        }
        return temp;
    }

    public string RandomID()
    {
        return System.Guid.NewGuid().ToString();
    }

    void Awake()
    {
        // The invariant culture makes float.Parse below read the saved volume with a dot as the
        // decimal separator, whatever the device locale.
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        Time.timeScale = 1;

        playerData = GetComponent<PlayerData>();
        servers = GetComponent<Servers>();

        // Missing keys come back from PlayerPrefs.GetString as empty strings, so these length
        // checks fill in defaults: language US, volume 0.8 and music on.
        if (PlayerPrefs.GetString("Language").Length < 1)
        {
            PlayerPrefs.SetString("Language", "US");
        }
        if (PlayerPrefs.GetString("Volume").Length > 0)
        {
            AudioListener.volume = float.Parse(PlayerPrefs.GetString("Volume"));
        }
        else
        {
            AudioListener.volume = 0.8f;
        }
        if (PlayerPrefs.GetString("BackGroundMusic").Length < 1)
        {
            PlayerPrefs.SetString("BackGroundMusic", "true");
        }
        if (PlayerPrefs.GetString("BackGroundMusic")== "false")
        {
            BackGroundMusic.gameObject.SetActive(false);
        }


        // Only the exact strings Low, Medium and Hight select levels 0, 1 and 2; any other value
        // keeps the current quality level.
        if (PlayerPrefs.GetString("Quality") == "Low")
        {
            QualitySettings.SetQualityLevel(0, true);
        }
        else if (PlayerPrefs.GetString("Quality") == "Medium")
        {
            QualitySettings.SetQualityLevel(1, true);
        }
        else if (PlayerPrefs.GetString("Quality") == "Hight")
        {
            QualitySettings.SetQualityLevel(2, true);

        }
        GameObject launcher = Instantiate(Resources.Load<GameObject>("OutGame/UI/Launcher"), Resources.Load<GameObject>("OutGame/UI/Launcher").transform.position, Resources.Load<GameObject>("OutGame/UI/Launcher").transform.rotation);
        launcher.transform.SetParent(UIP, false);
    }

    void Update()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            CheckInternetScreen.SetActive(true);
        }
        else
        {
            CheckInternetScreen.SetActive(false);
        }

        // A zero AllExp is skipped because an EXP of 0 would already meet it. The level-up request
        // is started on every frame in which EXP has reached AllExp while state is "Waiting".
        if (playerData.AllExp != 0)
        {
            if (playerData.EXP >= playerData.AllExp )
            {
                if (state == "Waiting")
                {
                    upLevel.To_WWW();
                }
            }
        }
    }

    public void Notices()
    {
        GameObject notice = Instantiate(Resources.Load<GameObject>("Sys/UI/Notices/Notification"), Resources.Load<GameObject>("Sys/UI/Notices/Notification").transform.position, Resources.Load<GameObject>("Sys/UI/Notices/Notification").transform.rotation);
        notice.transform.SetParent(NoticesP, false);
        // Callers set NoticeMessege, and optionally DestroyNoticeTime, before calling. The time is
        // reset to 1.5 afterwards, so a custom duration applies to one notice only.
        notice.GetComponent<NoticeInfo>().DestroyTime = DestroyNoticeTime;
        notice.GetComponent<NoticeInfo>().text.text = NoticeMessege;
        DestroyNoticeTime = 1.5f;
    } 
    
    public void UpLevelNotice()
    {
        GameObject notice = Instantiate(Resources.Load<GameObject>("Sys/UI/Notices/UpLevelNotice"), Resources.Load<GameObject>("Sys/UI/Notices/UpLevelNotice").transform.position, Resources.Load<GameObject>("Sys/UI/Notices/UpLevelNotice").transform.rotation);
        notice.transform.SetParent(NoticesP, false);
        notice.GetComponent<NoticeInfo>().DestroyTime = DestroyNoticeTime;
        notice.GetComponent<NoticeInfo>().text.text = NoticeMessege;
        DestroyNoticeTime = 1.5f;
    }    

    public void OutGameVoid()
    {
        print("outgame");
        GCCamera.gameObject.SetActive(false);
        state = "Waiting";

        // Clears whichever scene is currently shown before the new one is created and parented
        // under UIP.
        DestroyOldScene();

        GameObject outGame = Instantiate(Resources.Load<GameObject>("OutGame/UI/OutGame"), Resources.Load<GameObject>("OutGame/UI/OutGame").transform.position, Resources.Load<GameObject>("OutGame/UI/OutGame").transform.rotation);
        outGame.transform.SetParent(UIP, false);
        OutGameScene = outGame;

        BackGroundMusic.Play();
    }

    public void LoginRewardCharacter()
    {
        LoginRewardCharacterNameText.text = LoginRewardCharacterName;
        // The sprite path repeats the name as folder and file; for example, "Hero" loads
        // "Characters/Hero/Hero".
        LoginRewardCharacterAvatar.sprite = Resources.Load<Sprite>("Characters/"+ LoginRewardCharacterName + "/" + LoginRewardCharacterName);
        LoginRewardCharacterUI.SetActive(true);
    }   
    public void ReceiptLoginRewardCharacter()
    {
        Click.Play();
        LoginRewardCharacterUI.SetActive(false);
    }

    public void InGameVoid()
    {
        BackGroundMusic.Stop();
        GCCamera.gameObject.SetActive(false);
        state = "Playing";

        DestroyOldScene();

        GameObject inGame = Instantiate(Resources.Load<GameObject>("InGame/InGame"), Resources.Load<GameObject>("InGame/InGame").transform.position, Resources.Load<GameObject>("InGame/InGame").transform.rotation);
        inGame.transform.SetParent(UIP, false);
        InGameScene = inGame;
    }

    public void DestroyOldScene()
    {
        // The loading screen is turned on here and is not turned off by this method.
        LoadingScreen.SetActive(true);
        if (OutGameScene != null)
        {
            // The Environment object referenced by the scene component is destroyed explicitly,
            // along with the scene root.
            Destroy(OutGameScene.GetComponent<OutGame>().Environment);
            Destroy(OutGameScene);
        }

        if (InGameScene != null)
        {
            Destroy(InGameScene.GetComponent<InGame>().Environment);
            Destroy(InGameScene);
        }
    }

    IEnumerator ChangeState()
    {
        LoadingScreen.SetActive(true);

        WWWForm form = new WWWForm();
        form.AddField("serverPassword", "****");
        form.AddField("ID", playerData.ID);
        form.AddField("State", playerState);

        WWW www = new WWW(servers.server + "/games/OtakuOnline/game/Sys/Player/State.php", form);
        yield return www;

        // Only an exact "done" counts. Anything else, including a failed request's empty text,
        // retries after one second with the playerState current at that time.
        if (www.text == "done")
        {
            // Get becomes true only when the confirmed state is the online one built on resume; a
            // successful Offline report leaves it false.
            if (playerState == "Online " + playerData.StartID)
            {
                playerData.Get = true;
            }
            LoadingScreen.SetActive(false);
        }
        else
        {
            yield return new WaitForSeconds(1);
            StartCoroutine(ChangeState());
        }
    }

    IEnumerator ChangeSIDState()
    {
        LoadingScreen.SetActive(true);

        WWWForm form = new WWWForm();
        form.AddField("serverPassword", "****");
        form.AddField("SID", SID);
        form.AddField("Name", playerData.Name);
        form.AddField("State", SIDState);

        WWW www = new WWW(servers.server + "/games/OtakuOnline/game/InGame/State.php", form);
        // Sent once; the reply is not checked and nothing here hides the loading screen.
        yield return www;
    }

    public IEnumerator OutOfServer()
    {
        WWWForm form = new WWWForm();
        form.AddField("serverPassword", "****");
        form.AddField("SID", SID);
        form.AddField("Name", playerData.Name);

        WWW www = new WWW(servers.server + "/games/OtakuOnline/game/InGame/Out.php", form);
        yield return www;
        // Restart is called only when the reply contains "out".
        if (www.text.Contains("out"))
        {
            Restart();
        }
    }
    public void LogOut()
    {
        StartCoroutine(OutOfServer());
        Time.timeScale = 1;

        // DeleteAll wipes every saved key, including Name, Language, Volume and Quality. The
        // reloaded scene's Awake then falls back to defaults, and OnApplicationPause reports
        // nothing until a Name is saved again.
        PlayerPrefs.DeleteAll();

        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }


    public void Restart()
    {
        StartCoroutine(OutOfServer());
        // Time.timeScale is not reset by a scene load, so it is set back to 1 here. The leave
        // request is started before the reload.
        Time.timeScale = 1;

        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    void OnApplicationPause(bool pause)
    {
        // Nothing is reported unless a saved Name longer than one character exists.
        if (PlayerPrefs.GetString("Name").Length > 1)
        {
            if (pause) 
            {
                // Get is cleared on pause and is set again by ChangeState only after the resume
                // report "Online <StartID>" is confirmed.
                playerData.Get = false;
                playerState = "Offline";
                StartCoroutine(ChangeState());
                if (SID != "null")
                {
                    SIDState = "Away";
                    StartCoroutine(ChangeSIDState());
                }

            }
            else
            {
                playerState = "Online " + playerData.StartID;
                StartCoroutine(ChangeState());
                if (SID != "null")
                {
                    SIDState = "Alive";
                    StartCoroutine(ChangeSIDState());
                }
            }
        }
    }
}
