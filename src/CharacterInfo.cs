/*
 * Fills the character screen for the player's current character and sends level and skill upgrade
 * requests. Set locates its references on first use and starts GetData, which posts the player ID
 * and character name, then fills name, avatar, level, level prices, derived stats and four skill
 * bars with their next prices and coin icons. UpLevel and the four Up_S methods post upgrade
 * requests, each guarded by a flag that only a successful GetData sets back to true, and every
 * upgrade response starts a fresh GetData and a notice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterInfo : MonoBehaviour 
{


    string Name;
    int Lvl;
    int levelGoldPrice;
    int levelCrystalPrice;
    float ATK;
    float DEF;
    float HP;
    float S0;
    float S1;
    float S2;
    float S3;

    [Space]
    public Text NameText;
    public Text LevelText;
    public Text S0Text;
    public Text S1Text;
    public Text S2Text;
    public Text S3Text;
    public Text AttackText;
    public Text HPText;
    public Text DefanceText;
    public Text S0Price;
    public Text S1Price;
    public Text S2Price;
    public Text S3Price;
    public Text LevelGoldPrice;
    public Text LevelCrystalPrice;

    [Space]
    public Image Avatar;
    public Image S0Coin;
    public Image S1Coin;
    public Image S2Coin;
    public Image S3Coin;
    public Image S0Icon;
    public Image S1Icon;
    public Image S2Icon;
    public Image S3Icon;

    [Space]
    public GameObject S0Fill;
    public GameObject S1Fill;
    public GameObject S2Fill;
    public GameObject S3Fill;

    [Space]
    public GameController GC;
    public Servers servers;
    public PlayerData playerData;
    public OutGame outGame;

    int UpSkillPrice;
    string UpSkillIcon;
    string CurrentSKill;
    /// <summary>
    /// Indexed by the skill level being bought; Start fills entries 2 to 10, and entries 0 and 1
    /// keep the default 0.
    /// </summary>
    int[] SkillPrice = new int[11];

    /// <summary>
    /// Set false while an upgrade request is in flight and back to true only at the end of a
    /// successful GetData, blocking further clicks until then.
    /// </summary>
    bool checkUpLevel = true;
    bool checkUpSkill = true;

    void Start () 
    {
	    SkillPrice[2] = 3200;
        SkillPrice[3] = 9500;
        SkillPrice[4] = 22000;
        SkillPrice[5] = 54000;
        SkillPrice[6] = 99000;
        SkillPrice[7] = 2800;
        SkillPrice[8] = 3800;
        SkillPrice[9] = 4800;
        SkillPrice[10] = 7000;
	}

    void FixedUpdate()
    {
        
    }

    /// <summary>
    /// Must run before any other public method here, since GC, servers and playerData are assigned
    /// only in this method; the lookup happens once, while GC is null.
    /// </summary>
    public void Set()
    {
        if(GC == null)
        {
            GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
            servers = GC.GetComponent<Servers>();
            playerData = GC.GetComponent<PlayerData>();
            outGame = GameObject.FindGameObjectWithTag("OutGame").GetComponent<OutGame>();
        }
        StartCoroutine(GetData());
    }

    IEnumerator GetData()
    {
        WWWForm form = new WWWForm();

        form.AddField("serverPassword", "****");

        form.AddField("ID", playerData.ID);
        form.AddField("Name", playerData.PlayCharacter);

        WWW www = new WWW(servers.server + "/games/OtakuOnline/game/OutGame/CharacterInfo/data.php", form);


        yield return www;

        // Any response without the data marker, including a network error, is logged and retried
        // after one second by a new GetData, so this repeats until the server answers; the guard
        // flags stay as they were meanwhile.
        if (www.text.Contains("data is : "))
        {
            Name = playerData.PlayCharacter;
            NameText.text = Name;

            Avatar.sprite = Resources.Load<Sprite>("Characters/" + Name + "/" + Name);

            // If the Lvl value isn't a number, TryParse sets Lvl to 0 and the screen shows [0/85]
            // with zero prices.
            int.TryParse(GC.bring(www.text, "Lvl:"), out Lvl);
            LevelText.text = "[" + Lvl + "/85]";
            // The body doesn't use i, so the result is one price pair: Lvl 10 gives 10 × 3298 =
            // 32980 gold and 10 × 174 = 1740 crystal, and these are the fields UPLEVEL sends.
            for (int i = 1; i <= 85; i++ )
            {
                levelGoldPrice = Lvl * 3298;
                LevelGoldPrice.text = levelGoldPrice + "";
                levelCrystalPrice = Lvl * 174;
                LevelCrystalPrice.text = levelCrystalPrice+ "";
            }

            // Stats come from playerData.Power alone: Power 162 gives ATK 3000, DEF 1000 and HP
            // 60000.
            ATK = (playerData.Power ) + 2838f;
            DEF = ATK / 3;
            HP = (ATK) * 20;
            AttackText.text = ATK + "";
            DefanceText.text = DEF + "";
            HPText.text = HP + "";

            // float.Parse throws on a value that isn't a number, which ends this coroutine before
            // the icons load and the guard flags are reset.
            S0 = float.Parse(GC.bring(www.text, "S0:"));
            S1 = float.Parse(GC.bring(www.text, "S1:"));
            S2 = float.Parse(GC.bring(www.text, "S2:"));
            S3 = float.Parse(GC.bring(www.text, "S3:"));
            if (S0 < 10)
            {
                S0Text.text = S0 + "/10";
            }
            else
            {
                S0Text.text = S0+ "/10";
            }
            // Bar width scales from 0 to 1 as the skill goes from 0 to 10; level 4 gives 0.4.
            S0Fill.transform.localScale = new Vector3(S0 / 10, 1, 1);
            // Below 10 the shown price is for the next level, so S0 = 3 shows SkillPrice[4] =
            // 22000; at 10 it shows SkillPrice[10] = 7000.
            if (S0 < 10)
            {
                S0Price.text = SkillPrice[(int)S0+1] + "";
            }
            else
            {
                S0Price.text = SkillPrice[(int)S0] + "";
            }
            // Levels 0 to 5 show a gold coin and levels 6 and up show crystal, matching the Coin
            // field ToUpSkill sends.
            if(S0 < 6 )
            {
                S0Coin.sprite = Resources.Load<Sprite>("Sys/UI/Icons/Coins/Gold");
            }
            else
            {
                S0Coin.sprite = Resources.Load<Sprite>("Sys/UI/Icons/Coins/Crystal");
            }
            // S1, S2 and S3 repeat the S0 steps with their own labels, bars, prices and coins.
            if (S1 < 10)
            {
                S1Text.text = S1 + "/10";
            }
            else
            {
                S1Text.text = S1 + "/10";
            }
            S1Fill.transform.localScale = new Vector3(S1 / 10, 1, 1);
            if (S1 < 10)
            {
                S1Price.text = SkillPrice[(int)S1 + 1] + "";
            }
            else
            {
                S1Price.text = SkillPrice[(int)S1] + "";
            }

            if (S1 < 6)
            {
                S1Coin.sprite = Resources.Load<Sprite>("Sys/UI/Icons/Coins/Gold");
            }
            else
            {
                S1Coin.sprite = Resources.Load<Sprite>("Sys/UI/Icons/Coins/Crystal");
            }
            if (S2 < 10)
            {
                S2Text.text = S2 + "/10";
            }
            else
            {
                S2Text.text = S2 + "/10";
            }
            S2Fill.transform.localScale = new Vector3(S2 / 10, 1, 1);
            if (S2 < 10)
            {
                S2Price.text = SkillPrice[(int)S2 + 1] + "";
            }
            else
            {
                S2Price.text = SkillPrice[(int)S2] + "";
            }

            if (S2 < 6)
            {
                S2Coin.sprite = Resources.Load<Sprite>("Sys/UI/Icons/Coins/Gold");
            }
            else
            {
                S2Coin.sprite = Resources.Load<Sprite>("Sys/UI/Icons/Coins/Crystal");
            }
            if (S3 < 10)
            {
                S3Text.text = S3 + "/10";
            }
            else
            {
                S3Text.text = S3 + "/10";
            }
            S3Fill.transform.localScale = new Vector3(S3 / 10, 1, 1);
            if (S3 < 10)
            {
                S3Price.text = SkillPrice[(int)S3 + 1] + "";
            }
            else
            {
                S3Price.text = SkillPrice[(int)S3] + "";
            }

            if (S3 < 6)
            {
                S3Coin.sprite = Resources.Load<Sprite>("Sys/UI/Icons/Coins/Gold");
            }
            else
            {
                S3Coin.sprite = Resources.Load<Sprite>("Sys/UI/Icons/Coins/Crystal");
            }
            // Skill icons are loaded by path from the current character's Resources folder; a
            // missing sprite leaves the Image with no sprite.
            S0Icon.sprite = Resources.Load<Sprite>("Characters/" + playerData.PlayCharacter + "/Skills/Icons/S0");
            S1Icon.sprite = Resources.Load<Sprite>("Characters/" + playerData.PlayCharacter + "/Skills/Icons/S1");
            S2Icon.sprite = Resources.Load<Sprite>("Characters/" + playerData.PlayCharacter + "/Skills/Icons/S2");
            S3Icon.sprite = Resources.Load<Sprite>("Characters/" + playerData.PlayCharacter + "/Skills/Icons/S3");
            checkUpLevel = true;
            checkUpSkill = true;
        }
        else
        {
            print(www.error);
            yield return new WaitForSeconds(1);
            StartCoroutine(GetData());
        }
    }

    public void UpLevel()
    {
        // At level 85 or above the click is ignored.
        if (Lvl < 85)
        {
            if(checkUpLevel)
            {
                checkUpLevel = false;
                StartCoroutine(UPLEVEL());
            }
        }
    }

    IEnumerator UPLEVEL()
    {
        WWWForm form = new WWWForm();

        form.AddField("serverPassword", "****");

        form.AddField("ID", playerData.ID);
        form.AddField("Name", playerData.PlayCharacter);
        // Sends the prices computed by the last successful GetData, not values recomputed here.
        form.AddField("GoldPrice", levelGoldPrice);
        form.AddField("CrystalPrice", levelCrystalPrice);
        WWW www = new WWW(servers.server + "/games/OtakuOnline/game/OutGame/CharacterInfo/UpLevel.php", form);

        yield return www;

        // The screen reload starts before the response text is read, so the guard flag returns to
        // true once that reload succeeds, whatever the upgrade result.
        StartCoroutine(GetData());

        // Under EG only the three exact responses map to an Arabic notice, and under US the raw
        // response is shown; on a network error or another language, Notices runs with the
        // previous NoticeMessege.
        if(www.error == null)
        {
            if (PlayerPrefs.GetString("Language") == "EG")
            {
                if(www.text == "Upgraded")
                {
                    GC.NoticeMessege = "تم رفع المستوى";
                }
                else if(www.text == "Currency is not enough")
                {
                    GC.NoticeMessege = "العملة لا تكفي";
                }
                else if(www.text == "error , try again")
                {
                    GC.NoticeMessege = "خطأ حاول مجددا";
                }
            }
            else if (PlayerPrefs.GetString("Language") == "US")
            {
                GC.NoticeMessege = www.text;
            }
        }
        GC.Notices();
    }

    public void Up_S0()
    {
        CurrentSKill = "S0";
        ToUpSkill();
    }
    public void Up_S1()
    {
        CurrentSKill = "S1";
        ToUpSkill();
    }
    public void Up_S2()
    {
        CurrentSKill = "S2";
        ToUpSkill();
    }
    public void Up_S3()
    {
        CurrentSKill = "S3";
        ToUpSkill();
    }

    /// <summary>
    /// The Up_S methods set CurrentSKill first because this method and UPGRADESKILLS read it to
    /// choose the skill. A skill already at 10 is ignored; otherwise the next level's price and
    /// coin are chosen, e.g. S2 = 6 picks Crystal and SkillPrice[7] = 2800.
    /// </summary>
    void ToUpSkill()
    {
        GC.Click.Play();
        if (checkUpSkill == true)
        {
            if (CurrentSKill == "S0" && S0 < 10)
            {
                if (S0 < 6)
                {
                    UpSkillIcon = "Gold";
                }
                else
                {
                    UpSkillIcon = "Crystal";
                }
                UpSkillPrice = SkillPrice[(int)S0 + 1];
                StartCoroutine(UPGRADESKILLS());
            }
            if (CurrentSKill == "S1" && S1 < 10)
            {
                if (S1 < 6)
                {
                    UpSkillIcon = "Gold";
                }
                else
                {
                    UpSkillIcon = "Crystal";
                }
                UpSkillPrice = SkillPrice[(int)S1 + 1];
                StartCoroutine(UPGRADESKILLS());
            }
            if (CurrentSKill == "S2" && S2 < 10)
            {
                if (S2 < 6)
                {
                    UpSkillIcon = "Gold";
                }
                else
                {
                    UpSkillIcon = "Crystal";
                }
                UpSkillPrice = SkillPrice[(int)S2 + 1];
                StartCoroutine(UPGRADESKILLS());
            }
            if (CurrentSKill == "S3" && S3 < 10)
            {
                if (S3 < 6)
                {
                    UpSkillIcon = "Gold";
                }
                else
                {
                    UpSkillIcon = "Crystal";
                }
                UpSkillPrice = SkillPrice[(int)S3 + 1];
                StartCoroutine(UPGRADESKILLS());
            }
        }
    }

    IEnumerator UPGRADESKILLS()
    {
        // Runs synchronously when the coroutine starts, so a second click in the same frame
        // already sees the flag false.
        checkUpSkill = false;
        WWWForm form = new WWWForm();

        form.AddField("serverPassword", "****");

        form.AddField("ID", playerData.ID);
        form.AddField("Name", playerData.PlayCharacter);
        form.AddField("Skill", CurrentSKill);
        form.AddField("Coin", UpSkillIcon);
        form.AddField("Price", UpSkillPrice);

        WWW www = new WWW(servers.server + "/games/OtakuOnline/game/OutGame/CharacterInfo/UpSkills.php", form);

        yield return www;

        // As in UPLEVEL, the reload starts before the response is handled, and the notice rules
        // below are the same.
        StartCoroutine(GetData());

        if (www.error == null)
        {
            if (PlayerPrefs.GetString("Language") == "EG")
            {
                if (www.text == "Upgraded")
                {
                    GC.NoticeMessege = "تم رفع المستوى";
                }
                else if (www.text == "Currency is not enough")
                {
                    GC.NoticeMessege = "العملة لا تكفي";
                }
                else if (www.text == "error , try again")
                {
                    GC.NoticeMessege = "خطأ حاول مجددا";
                }
            }
            else if (PlayerPrefs.GetString("Language") == "US")
            {
                GC.NoticeMessege = www.text;
            }
        }
        GC.Notices();
    }
}
