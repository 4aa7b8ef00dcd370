/*
 * Runs the HUD for an offline match against bots, keeping the player's HP, ATK and DEF locally.
 * Start copies the stats from PlayerData and draws the panel once. After that, Update recounts
 * bots, shows the target's HP from its SkillsOffline, advances the potion and skill cooldowns and
 * redraws the panel every 0.3 seconds. It ends the match when HP runs out or Killed reaches 19.
 * Skill buttons only record the chosen skill in the public skill field, and the end of the match
 * posts rewards with retries until the server answers "done".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerUIOffline : MonoBehaviour
{
	 public Joystick joystick;

     public Text KilledTextValue;
     public Text AliveText;
     public int AliveValue;
	 public GameObject[] Bots;

	 /// <summary>
	 /// Set by Respown; nothing in this class reads or clears it.
	 /// </summary>
	 public bool Respownbool;
	 public GameObject RespawnUI;

	 public GameObject TargetUI;
	 public GameObject TargetHPFill;
	 public Image TargetAvatar;
	 public Text TargetHPText;

	 /// <summary>
	 /// Local combat stats copied from PlayerData at start. Update clamps HP at zero and tests it
	 /// for game over.
	 /// </summary>
	 public float FullHP;
	 public float HP;
	 public float oldHP;
	 public float DEF;
	 public float ATK;

	/// <summary>
	/// Set redraws only after its first call has raised sync, and then at most once per 0.3
	/// seconds.
	/// </summary>
	private float syncTimer;
	private bool sync;

	 private GameController GC;
	 private Servers servers;
	 private PlayerData playerData;
	 public PlayerOffline player;

     public Image Avatar;
     public Image S0Icon;
     public Image S1Icon;
     public Image S2Icon;
     public Image S3Icon;
     public Image HPIcon;
     public Text NameText;
     public Text LvlText;
     public Text HPText;
     public Text EXPText;
     public Text HPCountText;
     public GameObject HPFill;
     public GameObject EXPFill;
     private bool SetStatic;

     public Text KilledText;
     public Text GoldText;
     public Text CrystalText;
     public Text GameOverEXPText;
     public float Killed;
     public float Gold;
     public float Crystal;
     public float EXP_EndGame;

     private bool GameOverBool;
     private bool EndGameOver;
     public GameObject GameOver;


     public float S0Timer = 99;
     public float S1Timer = 99;
     public float S2Timer = 99;
     public float S3Timer = 99;
     /// <summary>
     /// Starting at 99 makes a potion available immediately.
     /// </summary>
     public float HPTimer = 99;
     /// <summary>
     /// Last skill picked by a button; it stays "null" until then, and nothing in this class clears
     /// it.
     /// </summary>
     public string skill = "null";
     private int HPCount = 25;

	public void Respown()
	{
		Respownbool = true;
	}

	void Start()
	{
		GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
        GetData();
    }

	void Update()
	{
    	// Bots are found again by tag every frame, and only those still carrying a Bot component
    	// count as alive.
    	Bots = GameObject.FindGameObjectsWithTag("Bot");
    	GetBots();

    	if (PlayerPrefs.GetString("Language") == "EG")
        {
            KilledTextValue.text = "مقتول : " + Killed;
        } else if (PlayerPrefs.GetString("Language") == "US")
        {
            KilledTextValue.text = "Killed : " + Killed;
        }

        // When HP drops below zero, it is pinned to 0 and the HP text and bar update at once,
        // without waiting for the next Set.
        if (HP < 0)
        {
            HP = 0;
            HPText.text = 0 + "/" + FullHP;
            HPFill.transform.localScale = new Vector3(HP / FullHP, 1, 1);
        }

        if (player.Busy)
        {
        	RespawnUI.SetActive(true);
        } else
        {
        	RespawnUI.SetActive(false);
        }

        // The match ends on death or at 19 kills. GameOverBool keeps this from firing twice, and
        // the player is marked dead either way, which also blocks the skill buttons.
        if (HP <= 0 || Killed >= 19)
        {
        	if (!GameOverBool)
        	{
        		GameOverBool = true;
                player.IsDead = true;
                GameOverVoid();
        	}
        }

        HPTimer += Time.deltaTime;
        if (HPTimer < 10.5f)
        {
            HPIcon.fillAmount += Time.deltaTime / 10;
        }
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

        syncTimer += Time.deltaTime;
        if (sync)
        {
            if (syncTimer > 0.3f)
            {
                syncTimer = 0;
                Set();
            }
        }
        // The target panel reads HP from the bot's SkillsOffline component; for example, 450 of
        // 900 HP gives a half-width bar.
        if (player.bot != null)
        {
            TargetHPText.text = player.bot.gameObject.GetComponent<SkillsOffline>().HP + "/" + player.bot.gameObject.GetComponent<SkillsOffline>().FullHP;
            TargetHPFill.transform.localScale = new Vector3(player.bot.gameObject.GetComponent<SkillsOffline>().HP / player.bot.gameObject.GetComponent<SkillsOffline>().FullHP, 1, 1);
            TargetAvatar.sprite = Resources.Load<Sprite>("Characters/" + player.bot.PlayCharacter + "/" + player.bot.PlayCharacter);
            TargetUI.SetActive(true);
        } else
        {
            TargetUI.SetActive(false);
        }
    }

    public void GetBots()
    {
        AliveValue = 0;
        for (int i = 0; i <= Bots.Length - 1; i++)
        {
            if (Bots[i].GetComponent<Bot>() != null)
            {
                AliveValue++;
            }
        }
        if (PlayerPrefs.GetString("Language") == "EG")
        {
            AliveText.text = "على قيد الحياة : " + AliveValue;
        } else if (PlayerPrefs.GetString("Language") == "US")
        {
            AliveText.text = "Alive : " + AliveValue;
        }
    }

    /// <summary>
    /// Offline, the player starts at full HP, taken from PlayerData.HP.
    /// </summary>
    void GetData()
    {
        FullHP = playerData.HP;
        HP = playerData.HP;
        ATK = playerData.ATK;
        DEF = playerData.DEF;
        Set();
    }

    void Set()
    {
        LvlText.text = playerData.Lvl + "";
        HPText.text = HP + "/" + FullHP;
        HPFill.transform.localScale = new Vector3(HP / FullHP, 1, 1);

        // Same floating-number logic as online: a drop from 1000 to 850 shows a red -150, then
        // oldHP catches up.
        if (oldHP != HP)
        {
            if (oldHP < HP)
            {
                GameObject DMGText = Resources.Load("InGame/Player/DMG Text") as GameObject;
                GameObject _DMGText = Instantiate(DMGText, DMGText.transform.position, DMGText.transform.rotation);
                _DMGText.transform.SetParent(player.playerCanvas.gameObject.transform, false);
                _DMGText.GetComponent<Text>().text = "+" + (HP - oldHP);
                _DMGText.GetComponent<Text>().color = Color.green;
            } else
            {
                GameObject DMGText = Resources.Load("InGame/Player/DMG Text") as GameObject;
                GameObject _DMGText = Instantiate(DMGText, DMGText.transform.position, DMGText.transform.rotation);
                _DMGText.transform.SetParent(player.playerCanvas.gameObject.transform, false);
                _DMGText.GetComponent<Text>().text = "-" + (oldHP - HP);
                _DMGText.GetComponent<Text>().color = Color.red;
            }
            oldHP = HP;
        }

        EXPText.text = playerData.EXP + "/" + playerData.AllExp;
        EXPFill.transform.localScale = new Vector3(playerData.EXP / playerData.AllExp, 1, 1);
        HPCountText.text = HPCount + "";

        // Name, avatar and skill icons depend only on the character, so they load once.
        if (!SetStatic)
        {
            NameText.text = playerData.Name;
            Avatar.sprite = Resources.Load<Sprite>("Characters/" + playerData.PlayCharacter + "/" + playerData.PlayCharacter);
            S0Icon.sprite = Resources.Load<Sprite>("Characters/" + playerData.PlayCharacter + "/Skills/Icons/S0");
            S1Icon.sprite = Resources.Load<Sprite>("Characters/" + playerData.PlayCharacter + "/Skills/Icons/S1");
            S2Icon.sprite = Resources.Load<Sprite>("Characters/" + playerData.PlayCharacter + "/Skills/Icons/S2");
            S3Icon.sprite = Resources.Load<Sprite>("Characters/" + playerData.PlayCharacter + "/Skills/Icons/S3");

            SetStatic = true;
        }
        sync = true;
    }

    /// <summary>
    /// A potion adds 10000 HP, capped at FullHP: from 5000 of 12000 it gives 12000, not 15000. It
    /// needs 10 seconds since the last potion and a charge left, and unlike online it applies at
    /// once.
    /// </summary>
    public void PlusHP()
    {
        if (HPTimer >= 10 && HPCount > 0)
        {
            HPTimer = 0;
            HP += 10000;
            HPIcon.fillAmount = 0;
            HPCount -= 1;
            if (HP > FullHP)
            {
                HP = FullHP;
            }
        }
    }

    public void RestCamera()
    {
        player.transform.localRotation = Quaternion.Euler(0, 0, 0);
        player.MyCamera.transform.localPosition = new Vector3(0, 3.45f, -3.45f);
        player.MyCamera.transform.localRotation = Quaternion.Euler(25, 0, 0);
    }

    /// <summary>
    /// Skill buttons check the cooldown, that the player is neither Busy nor dead, and that a
    /// living bot is targeted. On success they only empty the icon, restart the clock and set
    /// skill.
    /// </summary>
    public void S0()
    {
        if (S0Timer >= 5 && !player.Busy && !player.IsDead && player.Target != null && !player.bot.IsDead)
        {
            S0Icon.fillAmount = 0;
            S0Timer = 0;
            skill = "S0";
        }
    }

    public void S1()
    {
        if (S1Timer >= 10 && !player.Busy && !player.IsDead && player.Target != null && !player.bot.IsDead)
        {
            S1Icon.fillAmount = 0;
            S1Timer = 0;
            skill = "S1";
        }
    }

    public void S2()
    {
        if (S2Timer >= 15 && !player.Busy && !player.IsDead && player.Target != null && !player.bot.IsDead)
        {
            S2Icon.fillAmount = 0;
            S2Timer = 0;
            skill = "S2";
        }
    }

    public void S3()
    {
        if (S3Timer >= 30 && !player.Busy && !player.IsDead && player.Target != null && !player.bot.IsDead)
        {
            S3Icon.fillAmount = 0;
            S3Timer = 0;
            skill = "S3";
        }
    }

    /// <summary>
    /// Out only asks AdsController for a normal ad.
    /// </summary>
    public void Out()
    {
    	GC.GetComponent<AdsController>().NormalAds();
    }

    public void GameOverVoid()
    {
        if (!EndGameOver)
        {
            EndGameOver = true;
            KilledText.text = Killed + "";
            // Same reward rolls as online: each kill multiplies a random integer whose upper bound
            // is excluded.
            Gold = Killed * Random.Range(500, 1500);
            GoldText.text = Gold + "";
            Crystal = Killed * Random.Range(5, 50);
            CrystalText.text = Crystal + "";
            EXP_EndGame = Killed * Random.Range(100, 500);
            GameOverEXPText.text = EXP_EndGame + "";

            StartCoroutine(Reward());

            GameOver.SetActive(true);
        }
    }

    /// <summary>
    /// The result is decided here: more than 10 kills is a Victory, so 10 or fewer records a Loss.
    /// The kill count is also sent. The request retries every second until "done", and each attempt
    /// prints its reply after the retry is started.
    /// </summary>
    public IEnumerator Reward()
    {
        WWWForm form = new WWWForm();
        form.AddField("serverPassword", "****");
        form.AddField("Name", playerData.Name);
        if (Killed > 10)
        {
            form.AddField("State", "Victory");
        } else
        {
            form.AddField("State", "Loss");
        }
        form.AddField("Killed", Killed + "");
        form.AddField("EXP", EXP_EndGame + "");
        form.AddField("Gold", Gold + "");
        form.AddField("Crystal", Crystal + "");
        WWW www = new WWW(servers.server + "/games/OtakuOnline/game/InGame/Reward.php", form);
        yield return www;
        if (!www.text.Contains("done"))
        {
            yield return new WaitForSeconds(1);
            StartCoroutine(Reward());
        }
        print(www.text);
    }
}
