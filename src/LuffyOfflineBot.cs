/*
 * Runs the bot-controlled Luffy's four skills in offline play, with a cooldown for each skill.
 * Update advances four timers and reads the skill name chosen in the bot's SkillsOffline.skill. It
 * starts that skill through AfterSkill only when its timer has passed the cooldown. The coroutines
 * use the same hit timings and damage formula as LuffyOffline, but MinusHP lowers
 * bot.player.playerUI.HP and shows no damage label. Each coroutine sets IsDone at its end, and the
 * next Update frees the bot and returns it to Idle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LuffyOfflineBot : MonoBehaviour
{
    public string skill;
    private float Damage;
    public bool IsDone;
    private GameController GC;
    private Servers servers;
    private PlayerData playerData;
    private OfflineModeController offlineModeController;
    private SkillsOffline skills;
    private Bot bot;

    /// <summary>
    /// Timers start at 99 s, above every cooldown, so each skill can be used as soon as the bot is
    /// ready.
    /// </summary>
    private float S0Timer = 99;
    private float S1Timer = 99;
    private float S2Timer = 99;
    private float S3Timer = 99;

    // Start is called before the first frame update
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
    void Update()
    {
        // Timers keep running while a skill plays, so each cooldown counts from the moment its
        // skill started.
        S0Timer += Time.deltaTime;
        S1Timer += Time.deltaTime;
        S2Timer += Time.deltaTime;
        S3Timer += Time.deltaTime;

        // skills.skill is never cleared here, so the same skill repeats each time its cooldown
        // allows. While the chosen skill is cooling down, nothing starts and the bot stays idle.
        if (!bot.Busy && !bot.IsDead && skills.skill != "null" && bot.Target != null && !bot.player.IsDead)
        {
            skill = skills.skill;
            // Cooldowns are 5, 10, 15 and 30 s. Example: S3 runs for 10 s, so the bot waits 20 s
            // after it ends before S3 can start again. Only one branch can match, since skill
            // holds a single name.
            if ((skill == "S0") && (S0Timer >= 5f))
            {
                S0Timer = 0;
                AfterSkill();
            }
            if ((skill == "S1") && (S1Timer >= 10f))
            {
                S1Timer = 0;
                AfterSkill();
            }
            if ((skill == "S2") && (S2Timer >= 15f))
            {
                S2Timer = 0;
                AfterSkill();
            }
            if ((skill == "S3") && (S3Timer >= 30f))
            {
                S3Timer = 0;
                AfterSkill();
            }
        }

        // Ending a skill frees the bot for the next one. No camera is touched here.
        if (IsDone)
        {
            IsDone = false;
            bot.Busy = false;
            bot.LookAtTarget = false;
            bot.anim.Play("Idle");
        }

        // On death the skill coroutines stop and this component removes itself.
        if (bot.IsDead)
        {
            StopAllCoroutines();
            Destroy(this);
        }
    }

    void AfterSkill()
    {
        // The chosen name stays in skills.skill, which differs from the player version.
        bot.Busy = true;
        bot.anim.Play(skill);
        bot.LookAtTarget = true;
        // The coroutine is looked up by the name in skill, so that name must be S0 to S3.
        StartCoroutine(skill);
    }

    IEnumerator S0()
    {
        var EffectPrefabe = Resources.Load<GameObject>("Characters/Luffy/Skills/Prefabes/S0");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        // The effect is placed relative to the bot through local offsets and aimed at bot.Target.
        Effectobj.GetComponent<Target>().target = bot.Target;

        yield return new WaitForSeconds(0.4f);
        // Damage is S0 plus a random bonus, minus playerData.DEF from the GameController object.
        // The bonus ceiling rises from S0/5 to S0 across five hits at 0.4, 0.9, 1.45, 2.25 and
        // 2.95 s.
        Damage = skills.S0 + Random.Range(1, skills.S0 / 5) - playerData.DEF;
        if (Damage <= 0)
            Damage = Random.Range(0, 8000);
        MinusHP();

        yield return new WaitForSeconds(0.5f);
        Damage = skills.S0 + Random.Range(1, skills.S0 / 4) - playerData.DEF;
        if (Damage <= 0)
            Damage = Random.Range(0, 8000);
        MinusHP();

        yield return new WaitForSeconds(0.55f);
        Damage = skills.S0 + Random.Range(1, skills.S0 / 3) - playerData.DEF;
        if (Damage <= 0)
            Damage = Random.Range(0, 8000);
        MinusHP();

        yield return new WaitForSeconds(0.8f);
        Damage = skills.S0 + Random.Range(1, skills.S0 / 2) - playerData.DEF;
        if (Damage <= 0)
            Damage = Random.Range(0, 8000);
        MinusHP();

        yield return new WaitForSeconds(0.7f);
        Damage = skills.S0 + Random.Range(1, skills.S0 / 1) - playerData.DEF;
        if (Damage <= 0)
            Damage = Random.Range(0, 8000);
        MinusHP();

        yield return new WaitForSeconds(0.5f);
        IsDone = true;
    }

    IEnumerator S1()
    {
        var EffectPrefabe = Resources.Load<GameObject>("Characters/Luffy/Skills/Prefabes/S1");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        Effectobj.GetComponent<Target>().target = bot.Target;

        yield return new WaitForSeconds(2f);
        // One hit at 2 s. With S1 = 2000 and DEF = 500, the inclusive float range gives 1501 to
        // 4500.
        Damage = skills.S1 + Random.Range(1, skills.S1 * 1.5f) - playerData.DEF;
        if (Damage <= 0)
            Damage = Random.Range(0, 8000);
        MinusHP();

        yield return new WaitForSeconds(0.5f);
        IsDone = true;
    }
    IEnumerator S2()
    {
        var EffectPrefabe = Resources.Load<GameObject>("Characters/Luffy/Skills/Prefabes/S2");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        Effectobj.GetComponent<Target>().target = bot.Target;

        // Hits land at 1.3, 2.3, 3.3 and 4.3 s with bonus ceilings S2/4, S2/3, S2/2 and S2, and
        // IsDone is set at 4.8 s.
        yield return new WaitForSeconds(1.3f);
        Damage = skills.S2 + Random.Range(1, skills.S2 / 4) - playerData.DEF;
        if (Damage <= 0)
            Damage = Random.Range(0, 8000);
        MinusHP();

        yield return new WaitForSeconds(1f);
        Damage = skills.S2 + Random.Range(1, skills.S2 / 3) - playerData.DEF;
        if (Damage <= 0)
            Damage = Random.Range(0, 8000);
        MinusHP();

        yield return new WaitForSeconds(1f);
        Damage = skills.S2 + Random.Range(1, skills.S2 / 2) - playerData.DEF;
        if (Damage <= 0)
            Damage = Random.Range(0, 8000);
        MinusHP();

        yield return new WaitForSeconds(1f);
        Damage = skills.S2 + Random.Range(1, skills.S2) - playerData.DEF;
        if (Damage <= 0)
            Damage = Random.Range(0, 8000);
        MinusHP();

        yield return new WaitForSeconds(0.5f);
        IsDone = true;
    }

    /// <summary>
    /// Six hits over roughly 10 s. The 5 s wind-up comes first, and every hit is computed from
    /// skills.S3.
    /// </summary>
    IEnumerator S3()
    {
        var EffectPrefabe = Resources.Load<GameObject>("Characters/Luffy/Skills/Prefabes/S3");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        Effectobj.GetComponent<Target>().target = bot.Target;

        yield return new WaitForSeconds(5f);
        // Bonus ceilings run S3/4, S3/3, then S3/2 three times, then the full S3 on the last hit
        // at 9.5 s.
        Damage = skills.S3 + Random.Range(1, skills.S3 / 4) - playerData.DEF;
        if (Damage <= 0)
            Damage = Random.Range(0, 8000);
        MinusHP();

        yield return new WaitForSeconds(1f);
        Damage = skills.S3 + Random.Range(1, skills.S3 / 3) - playerData.DEF;
        if (Damage <= 0)
            Damage = Random.Range(0, 8000);
        MinusHP();

        yield return new WaitForSeconds(1f);
        Damage = skills.S3 + Random.Range(1, skills.S3 / 2) - playerData.DEF;
        if (Damage <= 0)
            Damage = Random.Range(0, 8000);
        MinusHP();

        yield return new WaitForSeconds(1f);
        Damage = skills.S3 + Random.Range(1, skills.S3 / 2) - playerData.DEF;
        if (Damage <= 0)
            Damage = Random.Range(0, 8000);
        MinusHP();

        yield return new WaitForSeconds(1f);
        Damage = skills.S3 + Random.Range(1, skills.S3 / 2) - playerData.DEF;
        if (Damage <= 0)
            Damage = Random.Range(0, 8000);
        MinusHP();

        yield return new WaitForSeconds(0.5f);
        Damage = skills.S3 + Random.Range(1, skills.S3) - playerData.DEF;
        if (Damage <= 0)
            Damage = Random.Range(0, 8000);
        MinusHP();

        yield return new WaitForSeconds(0.5f);
        IsDone = true;
    }

    void MinusHP()
    {
        // Each hit goes straight to the HP value in the player's UI, with no damage label and no
        // check for a missing player.
        bot.player.playerUI.HP -= Damage;
    }

}
