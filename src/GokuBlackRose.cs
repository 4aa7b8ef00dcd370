/*
 * Drives one character's four skills, S0 to S3, for either a Player or an OtherPlayer component on
 * the same object. Each frame Update takes a pending skill name from Skills, plays the animation
 * with that name and starts the coroutine with the same name. The coroutine spawns an effect
 * prefab as a child aimed at the current target, and on timed hits hands a damage value back to
 * Skills to apply. Coroutines finish by setting IsDone, which Update turns into a reset of busy,
 * look-at and camera state. Damage is computed only when Player is present, and S0 has a
 * five-second cooldown tracked in Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GokuBlackRose : MonoBehaviour
{
    public string skill;
    /// <summary>
    /// Name of the skill anim last started; a request equal to it is delayed through RestSkill
    /// instead of played at once, and "empty" lets any request through.
    /// </summary>
    public string LastSkill = "empty";


    /// <summary>
    /// Raised by a finished skill coroutine and consumed once by Update, which then restores the
    /// idle state.
    /// </summary>
    private bool IsDone;
    /// <summary>
    /// Copied onto Player and OtherPlayer every frame by Update, so setting it here is enough to
    /// steer both.
    /// </summary>
    private bool LookAtTarget;
    /// <summary>
    /// Set only by S0; while true Update keeps root motion off on both animators.
    /// </summary>
    private bool Freezing;
    /// <summary>
    /// One-shot flag: Update plays "Idle" once and clears it.
    /// </summary>
    private bool Idle;

    /// <summary>
    /// True when the S0 cooldown has run out; it starts false, so S0 is first usable five seconds
    /// after this component starts.
    /// </summary>
    private bool S0Bool;

    private float Damage;
    private float S0Timer;

    private GameObject Target;

    private Skills skills;
    private Player player;
    private OtherPlayer OtherPlayer;


    /// <summary>
    /// Player or OtherPlayer may be absent, which is why later code checks each for null, while
    /// Skills is used without a check.
    /// </summary>
    void Start () {
        skills = this.GetComponent<Skills>();
        player = this.GetComponent<Player>();
        OtherPlayer = this.GetComponent<OtherPlayer>();


    }
	
	void Update () {
        // Destroy takes effect at the end of the frame, so the rest of this Update still runs once
        // after death.
        if (player != null)
            if (player.State == "Dead")
            {
                StopAllCoroutines();
                Destroy(this);
            }

        // The timer grows only while S0 is unavailable and S0 resets it to zero, so about five
        // seconds of frames must pass after each S0 before it can fire again.
        if (!S0Bool)
            S0Timer += Time.deltaTime;

        if (S0Timer >= 5)
            S0Bool = true;


        // A respawn cancels any running skill and clears the busy, freeze and look-at state;
        // clearing RespawnBool makes this run once per respawn.
        if (player != null && player.playerUI.RespawnBool == true)
        {
            StopAllCoroutines();
            player.Busy = false;
            Freezing = false;
            LookAtTarget = false;
            player.playerUI.RespawnBool = false;
        }



        // The string "null" marks no pending request; writing it back consumes the request so each
        // one starts a skill only once.
        if (skills.skill != "null")
        {
            skill = skills.skill;
            skills.skill = "null";
            print("Use Skill : " + skill);
            anim();
        }

        // Runs on the frame after a skill finishes: releases Busy and the targets, queues the Idle
        // animation and puts the camera back.
        if (IsDone)
        {
            print("isDone");
            Idle = true;
            if (player != null)
            {
                player.Busy = false;
                player.Target = null;
                player.otherPlayer = null;
            }
            if (OtherPlayer != null)
                OtherPlayer.Busy = false;
            Freezing = false;
            LookAtTarget = false;
            IsDone = false;
            if (player != null)
            {
                // Default camera placement behind and above the character, tilted 25 degrees down.
                player.MyCamera.transform.localPosition = new Vector3(0, 3.45f, -3.45f);
                player.MyCamera.transform.localRotation = Quaternion.Euler(25, 0, 0);
            }
            if (OtherPlayer != null)
                OtherPlayer.SKilling = false;
            print("Doneeee");
        }

        if (LookAtTarget)
        {
            if (player != null)
                player.LookAtTarget = true;
            if (OtherPlayer != null)
                OtherPlayer.LookAtTarget = true;
        }
        else
        {
            if (player != null)
                player.LookAtTarget = false;
            if (OtherPlayer != null)
                OtherPlayer.LookAtTarget = false;
        }

        // Root motion is off while frozen so the S0 animation does not move the character.
        if (Freezing)
        {
            if (player != null)
                player.anim.applyRootMotion = false;
            if (OtherPlayer != null)
                OtherPlayer.anim.applyRootMotion = false;
        }
        else
        {
            if (player != null)
                player.anim.applyRootMotion = true;
            if (OtherPlayer != null)
                OtherPlayer.anim.applyRootMotion = true;
        }


        if (Idle)
        {
            if (player != null)
                player.anim.Play("Idle");
            if (OtherPlayer != null)
                OtherPlayer.anim.Play("Idle");
            Idle = false;
        }
        // If both components have a target, OtherPlayer's wins because it is assigned last.
        if (player != null && player.Target != null)
            Target = player.Target;

        if (OtherPlayer != null && OtherPlayer.Target != null)
            Target = OtherPlayer.Target;

        // When the owning character is dead, running skills are stopped and every child whose name
        // contains S0, S1, S2 or S3, such as the spawned effect clones, is destroyed.
        if (Target != null)
        {
            if (player != null && player.IsDead)
            {
                StopAllCoroutines();
                Transform[] childs = GetComponentsInChildren<Transform>();
                foreach (Transform child in childs)
                {
                    if (child.gameObject.name.Contains("S0") || child.gameObject.name.Contains("S1") || child.gameObject.name.Contains("S2") || child.gameObject.name.Contains("S3"))
                        Destroy(child.gameObject);
                }
            }
            if (OtherPlayer != null && OtherPlayer.IsDead)
            {
                StopAllCoroutines();
                Transform[] childs = GetComponentsInChildren<Transform>();
                foreach (Transform child in childs)
                {
                    if (child.gameObject.name.Contains("S0") || child.gameObject.name.Contains("S1") || child.gameObject.name.Contains("S2") || child.gameObject.name.Contains("S3"))
                        Destroy(child.gameObject);
                }
            }
        }



    }

    /// <summary>
    /// StartCoroutine with a string needs skill to equal one of the coroutine names S0 to S3, which
    /// are also the animation state names played here.
    /// </summary>
    void anim()
    {
        if(LastSkill != skill)
        {
            if (player != null)
                player.anim.Play(skill);
            if (OtherPlayer != null)
                OtherPlayer.anim.Play(skill);
            LookAtTarget = true;
            LastSkill = skill;

            print("To skill");
            StartCoroutine(skill);
        }
        else
        {
            print("Rest skill");
            StartCoroutine(RestSkill());
        }




    }

    /// <summary>
    /// Example: requesting S1 twice in a row plays the second S1 0.5 seconds later, after LastSkill
    /// is cleared so anim takes its first branch.
    /// </summary>
    IEnumerator RestSkill()
    {
        print("In Rest skill");
        yield return new WaitForSeconds(0.5f);
        LastSkill = "empty";
        anim();
    }

    /// <summary>
    /// Five hits 0.7 seconds apart whose random bonus bound widens from S0/5 to S0/1; with S0 at
    /// 100 and DEF at 30 the first hit gives Damage between 71 and about 90, the last between 71
    /// and about 170.
    /// </summary>
    IEnumerator S0()
    {
        // On cooldown the skill ends at once through IsDone, although anim has already played the
        // animation.
        if (S0Bool)
        {
            S0Timer = 0;
            S0Bool = false;
            Freezing = true;
            GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/GokuBlackRose/Skills/Prefabes/S0");
            GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
            // With worldPositionStays false the prefab's stored position becomes an offset from
            // this character.
            Effectobj.transform.SetParent(transform, false);
            Effectobj.GetComponent<Target>().target = Target;



            yield return new WaitForSeconds(0.7f);
            if(player != null)
            {
                // Damage is the skill stat plus a random bonus minus the opponent's DEF; a result
                // of zero or less is replaced by a random whole number from 0 to 7999. Skills
                // reads it from its Damage field when its MinusHP coroutine is started by name.
                Damage = skills.S0 + Random.Range(1, skills.S0/5) - player.otherPlayer.DEF;
                if (Damage <= 0)
                    Damage = Random.Range(0, 8000);
                skills.Damage = Damage;
                skills.StartCoroutine("MinusHP");
            }

            yield return new WaitForSeconds(0.7f);
            if (player != null)
            {
                Damage = skills.S0 + Random.Range(1, skills.S0 / 4) - player.otherPlayer.DEF;
                if (Damage <= 0)
                    Damage = Random.Range(0, 8000);
                skills.Damage = Damage;
                skills.StartCoroutine("MinusHP");
            }

            yield return new WaitForSeconds(0.7f);
            if (player != null)
            {
                Damage = skills.S0 + Random.Range(1, skills.S0 / 3) - player.otherPlayer.DEF;
                if (Damage <= 0)
                    Damage = Random.Range(0, 8000);
                skills.Damage = Damage;
                skills.StartCoroutine("MinusHP");
            }

            yield return new WaitForSeconds(0.7f);
            if (player != null)
            {
                Damage = skills.S0 + Random.Range(1, skills.S0 / 2) - player.otherPlayer.DEF;
                if (Damage <= 0)
                    Damage = Random.Range(0, 8000);
                skills.Damage = Damage;
                skills.StartCoroutine("MinusHP");
            }

            yield return new WaitForSeconds(0.7f);
            if (player != null)
            {
                Damage = skills.S0 + Random.Range(1, skills.S0 / 1) - player.otherPlayer.DEF;
                if (Damage <= 0)
                    Damage = Random.Range(0, 8000);
                skills.Damage = Damage;
                skills.StartCoroutine("MinusHP");
            }

            // Only S0 sets Doing and also asks serverData to Sync; the other skills set Doing
            // without syncing.
            if(player != null)
            {
                player.Doing = "Idle";
                player.playerUI.serverData.StartCoroutine("Sync");
            }

            // IsDone comes 0.5 seconds after the last hit, and Update performs the reset on its
            // next frame.
            yield return new WaitForSeconds(0.5f);
            IsDone = true;


        }
        else
        {
            print("Out S0");
            IsDone = true;
        }

    }

    /// <summary>
    /// One hit 4.5 seconds after the effect spawns, with a bonus up to the full S1 value.
    /// </summary>
    IEnumerator S1()
    {
        GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/GokuBlackRose/Skills/Prefabes/S1/S1");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        Effectobj.GetComponent<Target>().target = Target;

        yield return new WaitForSeconds(4.5f);
        if (player != null)
        {
            Damage = skills.S1 + Random.Range(1, skills.S1) - player.otherPlayer.DEF;
            if (Damage <= 0)
                Damage = Random.Range(0, 8000);
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }
        if (player != null)
            player.Doing = "Idle";


        yield return new WaitForSeconds(0.5f);
        IsDone = true;
    }

    /// <summary>
    /// Four hits at 2.5, 6, 9.5 and 13 seconds, each with a bonus up to the full S2 value.
    /// </summary>
    IEnumerator S2()
    {
        GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/GokuBlackRose/Skills/Prefabes/S2");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        Effectobj.GetComponent<Target>().target = Target;

        yield return new WaitForSeconds(2.5f);
        if (player != null)
        {
            Damage = skills.S2 + Random.Range(1, skills.S2 / 1) - player.otherPlayer.DEF;
            if (Damage <= 0)
                Damage = Random.Range(0, 8000);
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }


        yield return new WaitForSeconds(3.5f);
        if (player != null)
        {
            Damage = skills.S2 + Random.Range(1, skills.S2 / 1) - player.otherPlayer.DEF;
            if (Damage <= 0)
                Damage = Random.Range(0, 8000);
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }

        yield return new WaitForSeconds(3.5f);
        if (player != null)
        {
            Damage = skills.S2 + Random.Range(1, skills.S2 / 1) - player.otherPlayer.DEF;
            if (Damage <= 0)
                Damage = Random.Range(0, 8000);
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }

        yield return new WaitForSeconds(3.5f);
        if (player != null)
        {
            Damage = skills.S2 + Random.Range(1, skills.S2 / 1) - player.otherPlayer.DEF;
            if (Damage <= 0)
                Damage = Random.Range(0, 8000);
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }
        if (player != null)
            player.Doing = "Idle";


        yield return new WaitForSeconds(0.5f);
        IsDone = true;


    }

    /// <summary>
    /// One hit after 7 seconds with a bonus up to twice S3; for S3 at 100 and DEF at 30, Damage
    /// falls between 71 and about 270.
    /// </summary>
    IEnumerator S3()
    {
        GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/GokuBlackRose/Skills/Prefabes/S3/S3");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        Effectobj.GetComponent<Target>().target = Target;

        yield return new WaitForSeconds(7f);
        if (player != null)
        {
            Damage = skills.S3 + Random.Range(1, skills.S3 * 2) - player.otherPlayer.DEF;
            if (Damage <= 0)
                Damage = Random.Range(0, 8000);
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }
        if (player != null)
            player.Doing = "Idle";


        yield return new WaitForSeconds(0.5f);
        IsDone = true;


    }

}
