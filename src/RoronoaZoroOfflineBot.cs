/*
 * Drives the bot's side of the offline fight with the same four skills, each behind its own
 * cooldown. Update advances all four timers every frame. It starts a skill through AfterSkill when
 * the bot is free and alive, has a target, its player is alive, and Skills names a skill whose
 * timer has passed its cooldown. The coroutines use the player's timing and damage rolls but
 * subtract damage straight from the player's UI HP, then raise IsDone so Update returns the bot to
 * idle.
 */
using UnityEngine;
using System.Collections;

public class RoronoaZoroOfflineBot : MonoBehaviour
{

    public string skill;
    /// <summary>
    /// The timers start at 99 seconds, above every cooldown, so each skill is usable at once.
    /// </summary>
    private float Damage, S0Timer = 99f, S1Timer = 99f, S2Timer = 99f, S3Timer = 99f;
    public bool IsDone;
    GameController GC;
    Servers servers;
    PlayerData playerData;
    OfflineModeController offlineModeController;
    SkillsOffline skills;
    Bot bot;
   
    // Use this for initialization  
    public void Start()
    {
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
        offlineModeController = GameObject.FindGameObjectWithTag("OfflineModeController").GetComponent<OfflineModeController>();
        skills = GetComponent<SkillsOffline>();
        bot = GetComponent<Bot>();
    }

    // Update is called once per frame
    private void Update()
    {
        // Timers keep running during a cast, so cast time counts toward cooldown: S3 cast at t = 0
        // lasts 3.8 seconds and is ready again at t = 30.
        S0Timer += Time.deltaTime; S1Timer += Time.deltaTime; S2Timer += Time.deltaTime; S3Timer += Time.deltaTime;
        // skills.skill is read but not cleared here, so the same request is retried every frame
        // until its cooldown allows it. Only one branch can match because skill holds a single
        // name. Example: S1 used at t = 0 and requested again at t = 6 starts once its timer
        // reaches 10.
        if (!bot.Busy && !bot.IsDead && skills.skill != "null" && bot.Target != null && !bot.player.IsDead)
        {
            skill = skills.skill;
            if (skill == "S0" && S0Timer >= 5f)
            {
                S0Timer = 0f;
                AfterSkill();
            }
            if (skill == "S1" && S1Timer >= 10f)
            {
                S1Timer = 0f;
                AfterSkill();
            }
            if (skill == "S2" && S2Timer >= 15f)
            {
                S2Timer = 0f;
                AfterSkill();
            }
            if (skill == "S3" && S3Timer >= 30f)
            {
                S3Timer = 0f;
                AfterSkill();
            }
        }
        // Busy is cleared only here, so no new skill starts until the frame after a cast raises
        // IsDone.
        if (IsDone)
        {
            IsDone = false;
            bot.Busy = false;
            bot.LookAtTarget = false;
            bot.anim.Play("Idle");
        }
        if (bot.IsDead)
        {
            StopAllCoroutines();
            Destroy(this);
        }
    }
    /// <summary>
    /// Plays the animation and starts the coroutine named by skill; StartCoroutine(string) finds it
    /// only if the name is S0, S1, S2 or S3.
    /// </summary>
    void AfterSkill()
    {
        print("AfterSkill");
        bot.Busy = true;
        bot.anim.Play(skill);
        bot.LookAtTarget = true;
        StartCoroutine(skill);       
    }

    /// <summary>
    /// Hits at 1, 1.5, 2, 2.5 and 3 seconds with bonus caps S0/5, S0/4, S0/3, S0/2 and S0; IsDone
    /// at 3.5 seconds.
    /// </summary>
    IEnumerator S0()
    {
        GameObject EffectPrefabe = (GameObject)Resources.Load("Characters/RoronoaZoro/Skills/Prefabes/S0");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(this.transform, false);
        yield return new WaitForSeconds(1f);
        // DEF comes from the same PlayerData on the GameController object that the offline
        // player's skills use.
        Damage = skills.S0 + Random.Range(1, skills.S0 / 5f) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        Damage = skills.S0 + Random.Range(1, skills.S0 / 4f) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        Damage = skills.S0 + Random.Range(1, skills.S0 / 3f) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        Damage = skills.S0 + Random.Range(1, skills.S0 / 2f) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        Damage = skills.S0 + Random.Range(1, skills.S0 / 1f) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        IsDone = true;
    }
    /// <summary>
    /// One hit at 2.5 seconds with a bonus of up to 1.5 × S1; IsDone at 3 seconds.
    /// </summary>
    IEnumerator S1()
    {
        GameObject EffectPrefabe = (GameObject)Resources.Load("Characters/RoronoaZoro/Skills/Prefabes/S1");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(this.transform, false);
        yield return new WaitForSeconds(2.5f);
        Damage = skills.S1 + Random.Range(1, skills.S1 * 1.5f) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        IsDone = true;
    }
    /// <summary>
    /// Four hits at 0.5, 1, 1.5 and 2 seconds with caps S2/4, S2/3, S2/2 and S2; IsDone at 2.5
    /// seconds.
    /// </summary>
    IEnumerator S2()
    {
        GameObject EffectPrefabe = (GameObject)Resources.Load("Characters/RoronoaZoro/Skills/Prefabes/S2");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(this.transform, false);
        yield return new WaitForSeconds(0.5f);
        Damage = skills.S2 + Random.Range(1, skills.S2 / 4f) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        Damage = skills.S2 + Random.Range(1, skills.S2 / 3f) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        Damage = skills.S2 + Random.Range(1, skills.S2 / 2f) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        Damage = skills.S2 + Random.Range(1f, skills.S2) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        IsDone = true;
    }
    /// <summary>
    /// One hit at 3.3 seconds with a bonus of up to 2 × S3; IsDone at 3.8 seconds.
    /// </summary>
    IEnumerator S3()
    {
        GameObject EffectPrefabe = (GameObject)Resources.Load("Characters/RoronoaZoro/Skills/Prefabes/S3");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(this.transform, false);
        yield return new WaitForSeconds(3.3f);
        Damage = skills.S3 + Random.Range(1, skills.S3 * 2f) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        IsDone = true;
    }
    /// <summary>
    /// Damage goes straight to the player's UI HP, with no damage text, unlike the player's
    /// MinusHP.
    /// </summary>
    void MinusHP()
    {
        bot.player.playerUI.HP -= Damage;
    }
}
