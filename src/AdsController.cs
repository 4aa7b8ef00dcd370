/*
 * Shows interstitial ads through the admob plugin and reports each view to the game server.
 * RewardAds and NormalAds are button entry points that lock themselves with a flag. SetRewardAds
 * or SetNormalAds then load an ad and, if it is not ready yet, hand off to a retry coroutine that
 * calls them again after a short wait. Once an ad is shown, GetRewardAds posts the view and keeps
 * resending until the reply contains "done"; only a rewarded view then opens the reward panel.
 * WatchingRewardAds is the shared state that tells GetRewardAds which kind of view it is
 * reporting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdsController : MonoBehaviour
{
    public static AdsController Instance { get; set; }

    /// <summary>
    /// Set true when a rewarded ad is shown and false when a normal one is. GetRewardAds reads it
    /// both to fill the Reward field and to decide whether to show the reward panel.
    /// </summary>
    bool WatchingRewardAds;

    public GameObject LoadingReward;
    public GameObject LoadingNoraml;

    /// <summary>
    /// Click locks: each is cleared when a request starts, so repeated taps cannot start a second
    /// load loop. Each is set back once an ad is shown, or when the reward retries give up.
    /// </summary>
    private bool clickSetRewardAds = true;
    private bool clickSetNormalAds = true;
    private GameController GC;
    private Servers servers;
    private PlayerData playerData;

    public string VedioRewardID = string.Empty;
    public string VedioID = string.Empty;
    /// <summary>
    /// Retry counters for the two load loops; reward retries stop at 500 and normal retries at 50.
    /// </summary>
    int rewardAdsRestarts;
    int normalAdRestarts;
    /// <summary>
    /// 0 means the next NormalAds press loads an ad. SetNormalAds sets it to 1 after showing one,
    /// so the following press calls GC.Restart instead.
    /// </summary>
    int click;

    public int AdsRewardCrystal;
    public int AdsRewardGold;
    public int PlusAdsRewardCrystal;
    public int PlusAdsRewardGold;

    public string EndDate;

    public GameObject RewardUI;
    public Text CrystalRewardText;
    public Text GoldRewardText;
    // Use this for initialization
    void Start()
    {
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
        // Other scripts reach this component through Instance, which is only set once Start has
        // run.
        Instance = this;
    }

    public void RewardAds()
    {
        if (clickSetRewardAds)
        {
            clickSetRewardAds = false;
            SetRewardAds();
        }
    }

    void SetRewardAds()
    {
        LoadingReward.SetActive(true);
        // The SDK is initialised and a load requested on every attempt, then readiness is checked
        // at once. If the load has not finished, the retry coroutine calls this method again.
        admob.Admob.Instance().initSDK(VedioRewardID, new admob.AdProperties());
        admob.Admob.Instance().loadInterstitial(VedioRewardID);
        if (admob.Admob.Instance().isInterstitialReady())
        {
            admob.Admob.Instance().showInterstitial();
            WatchingRewardAds = true;
            rewardAdsRestarts = 0;
            LoadingReward.SetActive(false);
            clickSetRewardAds = true;
            StartCoroutine(GetRewardAds());

        }
        else
        {
            StartCoroutine(RestartRewardAd());
        }
    }

    IEnumerator RestartRewardAd()
    {
        // WaitForSeconds(0.01f) resumes no sooner than the next frame, so 500 attempts take at
        // least 500 frames and about five seconds.
        yield return new WaitForSeconds(0.01f);
        if (rewardAdsRestarts < 500)
        {
            rewardAdsRestarts = rewardAdsRestarts + 1;
            SetRewardAds();
        }
        else
        {
            // Giving up hides the spinner and unlocks the button so the player can try again; no
            // reward is requested.
            LoadingReward.SetActive(false);
            clickSetRewardAds = true;
            LoadingReward.SetActive(false);
            clickSetRewardAds = true;
            rewardAdsRestarts = 0;
        }
    }

    public void NormalAds()
    {
        if (clickSetNormalAds)
        {
            clickSetNormalAds = false;
            if (LoadingNoraml != null)
            {
                LoadingNoraml.SetActive(true);
            }
            if (click == 0)
            {
                SetNormalAds();
            }
            else
            {
                click = 0;
                GC.Restart();
            }
        }
    }

    void SetNormalAds()
    {
        admob.Admob.Instance().initSDK(VedioID, new admob.AdProperties());
        admob.Admob.Instance().loadInterstitial(VedioID);
        if (admob.Admob.Instance().isInterstitialReady())
        {
            admob.Admob.Instance().showInterstitial();
            WatchingRewardAds = false;
            click = 1;
            if (LoadingNoraml != null)
            {
                LoadingNoraml.SetActive(false);
            }
            clickSetNormalAds = true;
            // Normal views are reported too, with Reward set to NO.
            StartCoroutine(GetRewardAds());

        }
        else
        {
            StartCoroutine(RestartNormalAd());
        }
    }

    IEnumerator RestartNormalAd()
    {
        yield return new WaitForSeconds(0.01f);
        // After 50 failed attempts the normal ad is skipped and the game restarts as if it had
        // been watched.
        if (normalAdRestarts < 50)
        {
            normalAdRestarts = normalAdRestarts + 1;
            SetNormalAds();
        }
        else
        {
            normalAdRestarts = 0;
            GC.Restart();
        }
    }

    IEnumerator GetRewardAds()
    {


        WWWForm form = new WWWForm();
        form.AddField("serverPassword", "****");
        // The amounts sent are base plus bonus; for example, AdsRewardGold 100 and
        // PlusAdsRewardGold 20 send 120.
        form.AddField("AdsRewardCrystal", AdsRewardCrystal + PlusAdsRewardCrystal);
        form.AddField("AdsRewardGold", AdsRewardGold + PlusAdsRewardGold);
        form.AddField("ID", playerData.ID);
        if (WatchingRewardAds)
        {
            form.AddField("Reward", "YES");
        }
        else
        {
            form.AddField("Reward", "NO");
        }

        WWW www = new WWW(servers.server + "/games/OtakuOnline/game/Sys/GetRewardAds.php", form);
        yield return www;

        // Any reply without "done", including the empty text of a failed request, waits one second
        // and starts a fresh copy of this coroutine, so it repeats until the server answers.
        if (!www.text.Contains("done"))
        {
            yield return new WaitForSeconds(1);
            StartCoroutine(GetRewardAds());
        }
        else if (www.text.Contains("done"))
        {
            if (WatchingRewardAds)
            {
                RewardUI.SetActive(true);
                // The displayed amounts come from the reply, not from the values sent. For a reply
                // such as "done,Crystal:5,Gold:100", bring returns "5" and "100".
                CrystalRewardText.text = "+" + GC.bring(www.text, "Crystal:");
                GoldRewardText.text = "+" + GC.bring(www.text, "Gold:");
            }
        }
    }

    public void CloseRewardUI()
    {
        RewardUI.SetActive(false);
    }
}
