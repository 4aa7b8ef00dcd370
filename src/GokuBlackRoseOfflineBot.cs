/*
 * Runs an offline bot's four skills against the player. Update advances per-skill cooldowns and,
 * when the bot is free, alive and has a target, casts whatever skill SkillsOffline currently names
 * once that skill's cooldown has passed. AfterSkill marks the bot busy, plays the animation and
 * starts the coroutine of the same name. That coroutine spawns the effect, applies timed hits to
 * the player's HP through MinusHP and finally sets IsDone. The next Update sees IsDone and returns
 * the bot to idle so it can cast again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GokuBlackRoseOfflineBot : MonoBehaviour
{
    public string skill;
    /// <summary>
    /// Holds the hit being applied; each coroutine overwrites it just before calling MinusHP.
    /// </summary>
    private float Damage;
    /// <summary>
    /// Set by a skill coroutine after its last hit has landed; Update consumes it and clears it in
    /// the same frame.
    /// </summary>
    public bool IsDone;

    private GameController GC;
    private Servers servers;
    private PlayerData playerData;
    private OfflineModeController offlineModeController;
    private SkillsOffline skills;
    private Bot bot;

    /// <summary>
    /// Timers start at 99, above every cooldown (5, 10, 15 and 30 seconds), so any skill can be
    /// cast on the first eligible frame.
    /// </summary>
    private float S0Timer = 99;
    private float S1Timer = 99;
    private float S2Timer = 99;
    private float S3Timer = 99;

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
    void Update()
    {
        // All four timers run every frame, busy or not, so a cooldown counts from the moment its
        // skill was cast, not from when it ended; S2 lasts 13.5 seconds against a 15-second
        // cooldown.
        S0Timer += Time.deltaTime;
        S1Timer += Time.deltaTime;
        S2Timer += Time.deltaTime;
        S3Timer += Time.deltaTime;

        // This class never clears skills.skill, so the same choice is cast again each time its
        // timer passes the cooldown and the bot is free. Busy stays true from AfterSkill until
        // IsDone is handled, which keeps skills from overlapping.
        if (!bot.Busy && bot.IsDead == false && skills.skill != "null" && bot.Target != null && bot.player.IsDead == false)
        {
            skill = skills.skill;

            if (skill == "S0")
            {
                if (S0Timer >= 5)
                {
                    S0Timer = 0;
                    AfterSkill();
                }
            }

            if (skill == "S1")
            {
                if (S1Timer >= 10)
                {
                    S1Timer = 0;
                    AfterSkill();
                }
            }

            if (skill == "S2")
            {
                if (S2Timer >= 15)
                {
                    S2Timer = 0;
                    AfterSkill();
                }
            }

            if (skill == "S3")
            {
                if (S3Timer >= 30)
                {
                    S3Timer = 0;
                    AfterSkill();
                }
            }
        }

        // Turns a finished skill back into an idle, free bot; this is the only place in this class
        // where Busy is cleared.
        if (IsDone == true)
        {
            IsDone = false;
            bot.Busy = false;
            bot.LookAtTarget = false;
            bot.anim.Play("Idle");
        }

        // Destroy removes only this component; StopAllCoroutines first ends any skill that is
        // still landing hits.
        if (bot.IsDead == true)
        {
            StopAllCoroutines();
            Destroy(this);
        }
    }

    /// <summary>
    /// Both the animation state and the coroutine are looked up by the skill string, so each of S0
    /// to S3 must exist under that exact name in both places.
    /// </summary>
    void AfterSkill()
    {
        print("AfterSkill");
        bot.Busy = true;
        bot.anim.Play(skill);
        bot.LookAtTarget = true;
        StartCoroutine(skill);
    }

    IEnumerator S0()
    {
        GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/GokuBlackRose/Skills/Prefabes/S0");
        // The effect is instantiated at the prefab's own pose and then parented with
        // worldPositionStays false, so that pose becomes an offset from the bot.
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        Effectobj.GetComponent<Target>().target = bot.Target;

        yield return new WaitForSeconds(0.7f);
        // Five hits land 0.7 seconds apart, and the random bonus grows as the divisor drops from 5
        // to 1. For S0 = 1000 and DEF = 200, the first hit is 800 plus a bonus of roughly 1 to
        // 200. When the result is not positive, a fallback integer from 0 to 7999 is used instead.
        Damage = skills.S0 + Random.Range(1, skills.S0 / 5) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();

        yield return new WaitForSeconds(0.7f);
        Damage = skills.S0 + Random.Range(1, skills.S0 / 4) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();

        yield return new WaitForSeconds(0.7f);
        Damage = skills.S0 + Random.Range(1, skills.S0 / 3) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();

        yield return new WaitForSeconds(0.7f);
        Damage = skills.S0 + Random.Range(1, skills.S0 / 2) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();

        yield return new WaitForSeconds(0.7f);
        Damage = skills.S0 + Random.Range(1, skills.S0 / 1) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();

        yield return new WaitForSeconds(0.5f);
        // The whole cast takes 4 seconds: five 0.7-second waits plus this half-second tail.
        IsDone = true;
    }

    IEnumerator S1()
    {
        GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/GokuBlackRose/Skills/Prefabes/S1/S1");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        Effectobj.GetComponent<Target>().target = bot.Target;

        yield return new WaitForSeconds(4.5f);
        // A single hit lands 4.5 seconds in. Its bonus range reaches the full S1 value, so the hit
        // can nearly double S1 before DEF is subtracted.
        Damage = skills.S1 + Random.Range(1, skills.S1) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();

        yield return new WaitForSeconds(0.5f);
        IsDone = true;
    }

    IEnumerator S2()
    {
        GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/GokuBlackRose/Skills/Prefabes/S2");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        Effectobj.GetComponent<Target>().target = bot.Target;

        yield return new WaitForSeconds(2.5f);
        // Four hits land at 2.5, 6, 9.5 and 13 seconds, with divisors 4, 3, 2 and 1 widening the
        // bonus each time.
        Damage = skills.S2 + Random.Range(1, skills.S2 / 4) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();

        yield return new WaitForSeconds(3.5f);
        Damage = skills.S2 + Random.Range(1, skills.S2 / 3) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();

        yield return new WaitForSeconds(3.5f);
        Damage = skills.S2 + Random.Range(1, skills.S2 / 2) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();

        yield return new WaitForSeconds(3.5f);
        Damage = skills.S2 + Random.Range(1, skills.S2 / 1) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();

        yield return new WaitForSeconds(0.5f);
        IsDone = true;
    }

    IEnumerator S3()
    {
        GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/GokuBlackRose/Skills/Prefabes/S3/S3");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        Effectobj.GetComponent<Target>().target = bot.Target;

        yield return new WaitForSeconds(7f);
        // One hit lands after 7 seconds. Its bonus reaches twice S3, so before DEF it spans about
        // S3 to three times S3.
        Damage = skills.S3 + Random.Range(1, skills.S3 * 2) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();

        yield return new WaitForSeconds(0.5f);
        IsDone = true;
    }

    void MinusHP()
    {
        // Damage goes straight into the target player's UI HP value; no clamping happens here.
        bot.player.playerUI.HP -= Damage;
    }
}
