/*
 * Drives a bot's skill use in offline play. Each frame, Update advances four cooldown timers. When
 * the bot is free, alive, has a target and the player is alive, it fires the skill named by
 * skills.skill if that skill's cooldown of 5, 10, 15 or 30 seconds has passed. AfterSkill marks
 * the bot busy, plays the animation and starts the coroutine of the same name, which spawns the
 * effect, subtracts damage from the player's HP in timed hits and finally sets IsDone. The next
 * Update sees IsDone and returns the bot to idle; once the bot dies, the component stops its
 * coroutines and removes itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class YoRHaOfflineBot : MonoBehaviour
{
    GameController GC;
    Servers servers;
    PlayerData playerData;
    OfflineModeController offlineModeController;

    SkillsOffline skills;
    public string skill;
    Bot bot;

    /// <summary>
    /// Timers start at 99, above every cooldown, so each skill can fire the first time it is
    /// chosen.
    /// </summary>
    float S0Timer = 99;
    float S1Timer = 99;
    float S2Timer = 99;
    float S3Timer = 99;
    float Damage;

    public bool IsDone;

    public void Start()
    {
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
        offlineModeController = GameObject.FindGameObjectWithTag("OfflineModeController").GetComponent<OfflineModeController>();

        skills = GetComponent<SkillsOffline>();
        bot = GetComponent<Bot>();

    }
    void Update()
    {


        // All timers run every frame, even while the bot is busy or another skill is chosen, so
        // each cooldown counts from that skill's last use.
        S0Timer = S0Timer + Time.deltaTime;
        S1Timer = S1Timer + Time.deltaTime;
        S2Timer = S2Timer + Time.deltaTime;
        S3Timer = S3Timer + Time.deltaTime;


        // The string "null" in skills.skill means no skill is selected.
        if (!bot.Busy && !bot.IsDead && skills.skill != "null")
        {
            if(bot.Target != null)
            {
                if (!bot.player.IsDead)
                {
                    skill = skills.skill;



                    // Only the timer of the chosen skill is checked and reset; a skill still
                    // cooling down is skipped and checked again on the next frame.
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
            }

        }




        // Set by a skill coroutine after its last hit. Clearing Busy here lets Update pick the
        // next skill on a later frame.
        if (IsDone)
        {
            IsDone = false;
            bot.Busy = false;
            bot.LookAtTarget = false;
            bot.anim.Play("Idle");
        }


        if (bot.IsDead)
        {
            // Stops a running skill so no further hits land, then removes only this component, not
            // the bot's GameObject.
            StopAllCoroutines();
            Destroy(this);
        }
    }


    void AfterSkill()
    {
        print("AfterSkill");
        bot.Busy = true;
        bot.anim.Play(skill);
        bot.LookAtTarget = true;
        // The skill name serves as both the animation state played above and the name of the
        // coroutine method started here, so it must match S0, S1, S2 or S3 exactly.
        StartCoroutine(skill);
    }




    IEnumerator S0()
    {
        print("S0");

        GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/YoRHa/Skills/Prefabes/S0");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);

        yield return new WaitForSeconds(1f);
        // Each hit is the skill's base value plus a random bonus minus the player's DEF. With S0
        // 100 and DEF 30, the first hit is 70 plus a roll from 1 up to about 20. The divisor
        // shrinks on each later hit, so by the fifth hit the bonus range grows to the full S0.
        Damage = skills.S0 + Random.Range(1, skills.S0 / 5) - playerData.DEF;
        // A hit that would be zero or negative is replaced by a random integer from 0 to 7999,
        // since Random.Range with int arguments excludes its upper bound.
        if(Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        Damage = skills.S0 + Random.Range(1, skills.S0 / 4) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        Damage = skills.S0 + Random.Range(1, skills.S0 / 3) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        Damage = skills.S0 + Random.Range(1, skills.S0 / 2) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        Damage = skills.S0 + Random.Range(1, skills.S0 / 1) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        IsDone = true;
    }
    IEnumerator S1()
    {

        GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/YoRHa/Skills/Prefabes/S1");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        // The S1 effect is given the bot's current target, but its damage is applied 2.5 seconds
        // later by this coroutine, not by the effect.
        Effectobj.GetComponent<Target>().target = bot.Target;
        yield return new WaitForSeconds(2.5f);
        // The bonus for this single hit ranges up to one and a half times S1.
        Damage = skills.S1 + Random.Range(1, skills.S1 * 1.5f) - playerData.DEF;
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
        GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/YoRHa/Skills/Prefabes/S2");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        // Four hits land 1.6 seconds apart, with bonuses ranging up to a quarter, a third, half
        // and all of S2.
        yield return new WaitForSeconds(1.6f);
        Damage = skills.S2 + Random.Range(1, skills.S2 / 4) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(1.6f);
        Damage = skills.S2 + Random.Range(1, skills.S2 / 3) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(1.6f);
        Damage = skills.S2 + Random.Range(1, skills.S2 / 2) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(1.6f);
        Damage = skills.S2 + Random.Range(1, skills.S2) - playerData.DEF;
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
        GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/YoRHa/Skills/Prefabes/S3/S3");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        yield return new WaitForSeconds(4.7f);
        // The first hit waits 4.7 seconds and has the largest bonus range, up to twice S3. Five
        // smaller hits follow, the last four 0.4 seconds apart.
        Damage = skills.S3 + Random.Range(1, skills.S3 * 2) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(1.9f);
        Damage = skills.S3 + Random.Range(1, skills.S3 / 5)- playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.4f);
        Damage = skills.S3 + Random.Range(1, skills.S3 / 4)- playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.4f);
        Damage = skills.S3 + Random.Range(1, skills.S3 / 3) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.4f);
        Damage = skills.S3 + Random.Range(1, skills.S3 / 2) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.4f);
        Damage = skills.S3 + Random.Range(1, skills.S3 / 1) - playerData.DEF;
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
        // No clamping is done here, so HP can go below zero.
        bot.player.playerUI.HP = bot.player.playerUI.HP - Damage;
    }
}
