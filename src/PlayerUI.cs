/*
 * Runs the online match HUD for the local player. Each frame it refreshes the kill and alive
 * counters, the HP and EXP bars, the target panel and the cooldown icons, and it scans the shared
 * list in serverData to decide when the match ends. Button methods play emotes that return to Idle
 * after a set time, or start skills by writing player.Doing and waiting for the server to echo it
 * back. Potion and reward requests go to the server and retry until it answers "done". The player
 * field must be assigned from outside, and its Busy flag keeps emotes and skills from overlapping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerUI : MonoBehaviour
{
	public Text AlivesPlayers;
	public int AlivesPlayersCount;
    public Text KilledTextValue;
    public Joystick joystick;
    public GameObject RespownButton;
    public GameObject GameOverUI;
    public Text KilledText;
    public Text GoldText;
    public Text CrystalText;
    public Text EXPText;
    public Text RankText;
    /// <summary>
    /// End-of-match figures. Killed is the local kill count, and GameOver multiplies it into the
    /// Gold, Crystal and EXP rewards.
    /// </summary>
    public float Killed;
    public float Gold;
    public float Crystal;
    public float EXP_EndGame;
    public float Rank;
    /// <summary>
    /// HP seen on the previous SetUI pass; a difference from player.HP spawns a floating +/-
    /// number. Zero means not yet seeded, so Update copies the current HP in first, which avoids a
    /// pop-up for the whole HP at spawn.
    /// </summary>
    public float oldHP;
    private int Alives;

    public GameObject TargetUI;
    public GameObject TargetHPFill;
    public Text TargetName;
    public Text TargetHP;
    public Image TargetAvatar;
    public bool TargetActive;

    public GameController GC;
    public Servers servers;
    public PlayerData playerData;
    public InGame inGame;
    public ServerData serverData;
    public Player player;

    public bool GameOverBool;
    public bool CheckPlayers;

    public Image Avatar;
    public Image S0Icon;
    public Image S1Icon;
    public Image S2Icon;
    public Image S3Icon;
    public Text Name;
    public Text Lvl;
    public Text HP;
    public Text EXP;
    public Text HPCountText;
    public GameObject HPFill;
    public GameObject EXPFill;
    private bool SetIcons;

    /// <summary>
    /// Potions left. PLUSHP lowers this only after the server confirms.
    /// </summary>
    private int HPCount = 25;
    /// <summary>
    /// Emote length in seconds. Each emote button sets it just before SetAnimation, and RestAnim
    /// reads it when it starts.
    /// </summary>
    private float WaitTime = 1;

    private string anim;
    public GameObject AnimList;

    /// <summary>
    /// Kill counts of alive party members. GameOver fills them in order, using partyKillsI as the
    /// last-written index, so the first write goes to slot 0.
    /// </summary>
    public int[] partyKills = new int[5];
    public int partyKillsI = -1;

    public bool RespawnBool;

    /// <summary>
    /// Assigned from outside. GameOver turns "Dead" into a Loss and any other value into a Victory
    /// for the reward request.
    /// </summary>
    public string LastPlayerState;
    private bool EndGameOver;

    /// <summary>
    /// Seconds since the last potion. Starting at 5 means the first potion is allowed about 5
    /// seconds into the match.
    /// </summary>
    public float HPTimer = 5;
    public Image HPIcon;
    /// <summary>
    /// Skill cooldown clocks. The value 99 lets every skill fire at once, and Update only advances
    /// a clock while it is below its cooldown plus half a second.
    /// </summary>
    private float S0Timer = 99;
    private float S1Timer = 99;
    private float S2Timer = 99;
    private float S3Timer = 99;
    private string skill;

    void Start()
    {
        // All three shared components live on the single object tagged GameController, while
        // InGame and ServerData must sit on this HUD's own object.
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
        inGame = GetComponent<InGame>();
        serverData = GetComponent<ServerData>();
    }

    void Update()
    {
    	// Only the EG and US language codes relabel the counter; any other setting leaves the text
    	// as it was.
    	if (PlayerPrefs.GetString("Language") == "EG")
        {
            KilledTextValue.text = "مقتول : " + Killed;
        } else if (PlayerPrefs.GetString("Language") == "US")
        {
            KilledTextValue.text = "Killed : " + Killed;
        }
        HPTimer += Time.deltaTime;
        // The icon fills a tenth per second, so from empty it is full about 10 seconds after a
        // potion, which matches the 10-second gate in PlusHP. The extra half second tops it up on
        // the last frames.
        if (HPTimer < 10.5f)
        {
            HPIcon.fillAmount += Time.deltaTime / 10;
        }
        if (player != null)
        {
            if (oldHP == 0)
            {
                oldHP = player.HP;
            }
            SetUI();
        }

        if (player != null && player.otherPlayer != null)
        {
            // The target bar width is the HP fraction; for example, 300 of 1200 HP gives an x
            // scale of 0.25.
            TargetHPFill.transform.localScale = new Vector3(player.otherPlayer.HP / player.otherPlayer.FullHP, 1, 1);
            TargetUI.SetActive(true);
            player.Target = player.otherPlayer.gameObject;
            TargetName.text = player.otherPlayer.Name;
            TargetHP.text = player.otherPlayer.HP + "/" + player.otherPlayer.FullHP;
            TargetAvatar.sprite = Resources.Load<Sprite>("Characters/" + player.otherPlayer.PlayCharacter + "/" + player.otherPlayer.PlayCharacter);

        } else if (player != null)
        {
            // With no opponent, the target link is also cleared on the player, so the skill
            // buttons, which require player.Target, do nothing.
            player.Target = null;
            player.otherPlayer = null;
            TargetHP.text = "Dead";
            TargetUI.SetActive(false);
        }

        if (!GameOverBool)
        {
            // These loops never read the last list entry, and the check waits until the list holds
            // at least three entries.
            if (serverData.list.Length > 2)
            {
                Alives = 0;
                for (int i = 0; i <= serverData.list.Length - 2; i++)
                {
                    string State = GC.bring(serverData.list[i], "State:");
                    string PlayerName = GC.bring(serverData.list[i], "Name:");
                    string Party = GC.bring(serverData.list[i], "Party:");
                    // A solo player ends the match when no entry under another name is still not
                    // Dead. A party player ends it when every not-Dead entry shares their party.
                    // The first living rival breaks out with CheckPlayers false.
                    if (playerData.Party == "null")
                    {
                        if (State != "Dead" && PlayerName != playerData.Name)
                        {
                            CheckPlayers = false;
                            break;
                        } else
                        {
                            CheckPlayers = true;
                        }
                    } else if (playerData.Party != "null")
                    {
                        if (State != "Dead" && Party != playerData.Party)
                        {
                            CheckPlayers = false;
                            break;
                        } else
                        {
                            CheckPlayers = true;
                        }
                    }
                }
                // GameOverBool stops this scan after the first end, and GameOver has its own guard
                // as well.
                if (CheckPlayers)
                {
                    GameOverBool = true;
                    GameOver();
                }
            }
        }

        // Each cooldown fills its icon at 1/cooldown per second: S0 takes 5 s, S1 10 s, S2 15 s
        // and S3 30 s. For example, S2 used at time 0 shows half full at 7.5 s.
        if (S0Timer < 5.5f)
        {
            S0Timer += Time.deltaTime;
            S0Icon.fillAmount += Time.deltaTime / 5;
        }
        if (S1Timer < 10.5f)
        {
            S1Timer += Time.deltaTime;
            S1Icon.fillAmount += Time.deltaTime / 10;
        }
        if (S2Timer < 15.5f)
        {
            S2Timer += Time.deltaTime;
            S2Icon.fillAmount += Time.deltaTime / 15;
        }
        if (S3Timer < 30.5f)
        {
            S3Timer += Time.deltaTime;
            S3Icon.fillAmount += Time.deltaTime / 30;
        }
    }

    /// <summary>
    /// Refreshes the local player's panel from player and playerData. Update calls it only while
    /// player is set, and each call also registers this HUD on the player again.
    /// </summary>
    void SetUI()
    {
    	if (player != null)
        {
           AlivesPlayersCount = 0;
           // Counts every examined entry whose State is not Dead, including the local player.
           for (int i = 0; i <= serverData.list.Length - 2; i++)
           {
               if (GC.bring(serverData.list[i], "State:") != "Dead")
               {
                   AlivesPlayersCount++;
               }
           }
           if (PlayerPrefs.GetString("Language") == "EG")
           {
               AlivesPlayers.text = "على قيد الحياة : " + AlivesPlayersCount;
           } else if (PlayerPrefs.GetString("Language") == "US")
           {
               AlivesPlayers.text = "Alive : " + AlivesPlayersCount;
           }


            // The respawn button is visible exactly while the player is Busy.
            if (!player.Busy)
            {
                RespownButton.SetActive(false);
            } else
            {
                RespownButton.SetActive(true);
            }
            player.playerUI = this;
            Avatar.sprite = Resources.Load<Sprite>("Characters/" + playerData.PlayCharacter + "/" + playerData.PlayCharacter);
            Name.text = playerData.Name;
            Lvl.text = playerData.Lvl + "";
            // A change in HP spawns a floating number under the player's canvas: a rise from 80 to
            // 100 shows a green +20, and a fall from 100 to 65 shows a red -35. oldHP then catches
            // up so each change shows once.
            if (oldHP != player.HP)
            {
                if (oldHP < player.HP)
                {
                    GameObject DMGText = Resources.Load("InGame/Player/DMG Text") as GameObject;
                    GameObject _DMGText = Instantiate(DMGText, DMGText.transform.position, DMGText.transform.rotation);
                    _DMGText.transform.SetParent(player.playerCanvas.gameObject.transform, false);
                    _DMGText.GetComponent<Text>().text = "+" + (player.HP - oldHP);
                    _DMGText.GetComponent<Text>().color = Color.green;
                } else
                {
                    GameObject DMGText = Resources.Load("InGame/Player/DMG Text") as GameObject;
                    GameObject _DMGText = Instantiate(DMGText, DMGText.transform.position, DMGText.transform.rotation);
                    _DMGText.transform.SetParent(player.playerCanvas.gameObject.transform, false);
                    _DMGText.GetComponent<Text>().text = "-" + (oldHP - player.HP);
                    _DMGText.GetComponent<Text>().color = Color.red;
                }
                oldHP = player.HP;
            }
            HP.text = player.HP + "/" + player.FullHP;

            if (player != null)
            {
                HPFill.transform.localScale = new Vector3(player.HP / player.FullHP, 1, 1);
            }

            // EXP is capped at the level total, so the bar's x scale, EXP divided by AllExp, never
            // passes 1.
            if (playerData.EXP > playerData.AllExp)
            {
                playerData.EXP = playerData.AllExp;
            }
            EXP.text = playerData.EXP + "/" + playerData.AllExp;
            EXPFill.transform.localScale = new Vector3(playerData.EXP / playerData.AllExp, 1, 1);
            HPCountText.text = HPCount + "";
        }
        // Skill icons depend only on the chosen character, so they load once.
        if (!SetIcons)
        {
            S0Icon.sprite = Resources.Load<Sprite>("Characters/" + playerData.PlayCharacter + "/Skills/Icons/S0");
            S1Icon.sprite = Resources.Load<Sprite>("Characters/" + playerData.PlayCharacter + "/Skills/Icons/S1");
            S2Icon.sprite = Resources.Load<Sprite>("Characters/" + playerData.PlayCharacter + "/Skills/Icons/S2");
            S3Icon.sprite = Resources.Load<Sprite>("Characters/" + playerData.PlayCharacter + "/Skills/Icons/S3");

            SetIcons = true;
        }
    }

    public void OpenAnimList()
    {
        GC.Click.Play();
        AnimList.SetActive(true);
        AnimList.GetComponent<Animator>().Play("Open");
    }

    /// <summary>
    /// The panel stays enabled for one second after Close starts, so the animation can play before
    /// CloseAnimListWait hides it.
    /// </summary>
    public void CloseAnimList()
    {
        AnimList.GetComponent<Animator>().Play("Close");
        StartCoroutine("CloseAnimListWait");
    }

    /// <summary>
    /// The emote buttons differ only in the animator state name and in how long it runs before
    /// RestAnim returns to Idle.
    /// </summary>
    public void DanceAnim()
    {
        anim = "Dance";
        WaitTime = 5;
        SetAnimation();
    }

    public void Waving3Anim()
    {
        anim = "Waving3";
        WaitTime = 2.5f;
        SetAnimation();
    }

    public void Waving2Anim()
    {
        anim = "Waving2";
        WaitTime = 1.3f;
        SetAnimation();
    }

    public void Waving1Anim()
    {
        anim = "Waving1";
        WaitTime = 3.2f;
        SetAnimation();
    }

    public void UnderKickAnim()
    {
        anim = "UnderKick";
        WaitTime = 1.3f;
        SetAnimation();
    }

    public void TalkMobileAnim()
    {
        anim = "TalkMobile";
        WaitTime = 9;
        SetAnimation();
    }

    public void CryAnim()
    {
        anim = "Cry";
        WaitTime = 5.5f;
        SetAnimation();
    }

    public void VectoryAnim()
    {
        anim = "Victory";
        WaitTime = 1.5f;
        SetAnimation();
    }

    public void HaHaAnim()
    {
        anim = "HaHa";
        WaitTime = 2.7f;
        SetAnimation();
    }

    /// <summary>
    /// Ignored while the player is Busy, so an emote cannot interrupt a skill or another emote.
    /// Busy stays set until RestAnim clears it.
    /// </summary>
    void SetAnimation()
    {
        if (!player.Busy)
        {
            player.Busy = true;
            GC.Click.Play();
            player.anim.Play(anim);
            player.Doing = anim;
            CloseAnimList();
            StartCoroutine("RestAnim");
        }
    }

    /// <summary>
    /// WaitForSeconds is built when the coroutine starts, so a later emote button changing WaitTime
    /// does not alter this wait.
    /// </summary>
    IEnumerator RestAnim()
    {
        yield return new WaitForSeconds(WaitTime);
        player.anim.Play("Idle");
        player.Doing = "Idle";
        player.Busy = false;
    }

    IEnumerator CloseAnimListWait()
    {
        yield return new WaitForSeconds(1);
        AnimList.SetActive(false);
    }

    /// <summary>
    /// Restores the default view: the player faces along its parent's forward, and the camera sits
    /// behind and above it with a 25-degree tilt.
    /// </summary>
    public void RestCamera()
    {
        player.transform.localRotation = Quaternion.Euler(0, 0, 0);
        player.MyCamera.transform.localPosition = new Vector3(0, 3.45f, -3.45f);
        player.MyCamera.transform.localRotation = Quaternion.Euler(25, 0, 0);
    }

    /// <summary>
    /// Only sets RespawnBool; nothing in this class reads or clears it.
    /// </summary>
    public void Respawn()
    {
        RespawnBool = true;
    }

    /// <summary>
    /// Builds the results screen once per match; EndGameOver guards it.
    /// </summary>
    public void GameOver()
    {
        if (!EndGameOver)
        {
            print("GameOver");
            EndGameOver = true;
            KilledText.text = Killed + "";
            Rank = 0;
            // Solo, each other player in State Alive adds one place. In a party, each other Alive
            // player's Killed count goes into partyKills, and each stored count above the local
            // Killed adds one place. The rank is that count plus one; for example, two solo rivals
            // alive gives rank 3.
            for (int i = 0; i <= serverData.list.Length - 2; i++)
            {
                string State = GC.bring(serverData.list[i], "State:");
                string PlayerName = GC.bring(serverData.list[i], "Name:");
                if (playerData.Party == "null" && State == "Alive" && PlayerName != playerData.Name)
                {
                    Rank += 1;
                } else if (playerData.Party != "null" && State == "Alive" && PlayerName != playerData.Name)
                {
                    int.TryParse(GC.bring(serverData.list[i], "Killed:"), out partyKills[partyKillsI += 1]);
                }
            }
            for (int i = 0; i <= partyKills.Length - 1; i++)
            {
                if (Killed < partyKills[i])
                {
                    Rank += 1;
                }
            }
            RankText.text = (Rank += 1) + "";
            // Random.Range with integers excludes the upper bound, so Gold per kill runs from 500
            // to 1499. With 4 kills and a roll of 1000, Gold is 4000, and zero kills give zero
            // rewards.
            Gold = Killed * Random.Range(500, 1500);
            GoldText.text = Gold + "";
            Crystal = Killed * Random.Range(5, 50);
            CrystalText.text = Crystal + "";
            EXP_EndGame = Killed * Random.Range(100, 500);
            EXPText.text = EXP_EndGame + "";

            // Anything except Dead, including an empty state, counts as a Victory.
            if (LastPlayerState != "Dead")
            {
                LastPlayerState = "Victory";
            } else
            {
                LastPlayerState = "Loss";
            }

            // The request starts before the panel shows, and the panel does not wait for it.
            StartCoroutine(Reward());

            GameOverUI.SetActive(true);
        }
    }

    /// <summary>
    /// Posts the player's name, result and rewards. If the reply lacks "done", it waits a second
    /// and starts a fresh request, repeating until the server accepts it.
    /// </summary>
    public IEnumerator Reward()
    {
        print("Reward");
        WWWForm form = new WWWForm();
        form.AddField("serverPassword", "****");
        form.AddField("Name", playerData.Name);
        form.AddField("State", LastPlayerState);
        form.AddField("EXP", EXP_EndGame + "");
        form.AddField("Gold", Gold + "");
        form.AddField("Crystal", Crystal + "");
        WWW www = new WWW(servers.server + "/games/OtakuOnline/game/InGame/Reward.php", form);
        yield return www;
        print(www.text);
        if (!www.text.Contains("done"))
        {
            yield return new WaitForSeconds(1);
            StartCoroutine(Reward());
        }
    }

    /// <summary>
    /// A potion needs 10 seconds since the last one, a charge left and HP above zero. HPTimer
    /// resets at once, before the server replies, so taps during the request are rejected.
    /// </summary>
    public void PlusHP()
    {
        if (HPTimer >= 10 && HPCount > 0 && player.HP > 0)
        {
            HPTimer = 0;
            StartCoroutine(PLUSHP());
        }
    }

    /// <summary>
    /// Sends the session ID, name and FullHP, but changes no HP locally. The charge and icon are
    /// spent only once the reply contains "done"; otherwise it retries every second.
    /// </summary>
    IEnumerator PLUSHP()
    {
        WWWForm form = new WWWForm();
        form.AddField("serverPassword", "****");
        form.AddField("SID", GC.SID);
        form.AddField("Name", playerData.Name);
        form.AddField("FullHP", player.FullHP + "");
        WWW www = new WWW(servers.server + "/games/OtakuOnline/game/InGame/PlusHP.php", form);
        yield return www;
        if (!www.text.Contains("done"))
        {
            yield return new WaitForSeconds(1);
            StartCoroutine(PLUSHP());
        } else
        {
            HPIcon.fillAmount = 0;
            HPCount -= 1;
        }
    }

    /// <summary>
    /// Runs the leave routine as a coroutine on GC rather than on this HUD, so it keeps running if
    /// this object is destroyed.
    /// </summary>
    public void Out()
    {
        GC.StartCoroutine(GC.OutOfServer());
    }

    /// <summary>
    /// Restart only asks AdsController for a normal ad.
    /// </summary>
    public void Restart()
    {
        GC.GetComponent<AdsController>().NormalAds();
    }

    /// <summary>
    /// Each skill button needs a living target, a player who is not Busy and an elapsed cooldown.
    /// It then locks the player, empties the icon, publishes the skill in Doing and waits for
    /// confirmation.
    /// </summary>
    public void S0()
    {
        if (player.Target != null && !player.otherPlayer.IsDead && !player.Busy && S0Timer >= 5)
        {
            player.Busy = true;
            S0Timer = 0;
            S0Icon.fillAmount = 0;
            skill = "S0";
            player.Doing = skill;
            StartCoroutine(UpdateDoing());
        }
    }

    public void S1()
    {
        if (player.Target != null && !player.otherPlayer.IsDead && !player.Busy && S1Timer >= 10)
        {
            player.Busy = true;
            S1Timer = 0;
            S1Icon.fillAmount = 0;
            skill = "S1";
            player.Doing = skill;
            StartCoroutine(UpdateDoing());
        }
    }

    public void S2()
    {
        if (player.Target != null && !player.otherPlayer.IsDead && !player.Busy && S2Timer >= 15)
        {
            player.Busy = true;
            S2Timer = 0;
            S2Icon.fillAmount = 0;
            skill = "S2";
            player.Doing = skill;
            StartCoroutine(UpdateDoing());
        }
    }

    public void S3()
    {
        if (player.Target != null && !player.otherPlayer.IsDead && !player.Busy && S3Timer >= 30)
        {
            player.Busy = true;
            S3Timer = 0;
            S3Icon.fillAmount = 0;
            skill = "S3";
            player.Doing = skill;
            StartCoroutine(UpdateDoing());
        }
    }

    /// <summary>
    /// Starts a server sync and compares player.NewDoing with the requested skill. On a match the
    /// skill goes to player.skills; otherwise it retries every 0.1 seconds and starts another sync
    /// each time. The comparison runs in the same frame the sync starts, before any wait.
    /// </summary>
    IEnumerator UpdateDoing()
    {
        serverData.StartCoroutine("Sync");
        if (player.NewDoing == skill)
        {
            print("update doing succeeded");
            player.skills.skill = skill;
        } else
        {
            print("update doing failed");
            yield return new WaitForSeconds(0.1f);
            StartCoroutine(UpdateDoing());
        }
    }
}
