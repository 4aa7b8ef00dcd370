/*
 * Drives one character's four skills, S0 to S3, for a local Player or for a mirrored OtherPlayer
 * on the same object. Update takes a requested skill name from Skills, and anim starts the
 * coroutine of that name. Each coroutine spawns an effect and waits through the skill's timing.
 * When a Player is present, it also rolls damage and hands it to Skills. The coroutines report
 * back through the IsDone, Freezing, LookAtTarget and Idle flags, which Update copies onto the
 * character each frame and uses to reset it when a skill ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoronoaZoro : MonoBehaviour
{
    public string skill;
    /// <summary>
    /// Name of the last skill started, or "empty" after RestSkill clears it; anim compares against
    /// it to tell a repeat from a new skill.
    /// </summary>
    public string LastSkill = "empty";
    /// <summary>
    /// Set by the coroutines and read in Update. IsDone triggers the end-of-skill reset. Idle plays
    /// Idle once and clears itself. LookAtTarget and Freezing are mirrored onto the character every
    /// frame.
    /// </summary>
    public bool IsDone, LookAtTarget, Freezing, Idle;
    private float Damage;
    private GameObject Target;
    Skills skills;
    Player player;
    OtherPlayer OtherPlayer;
    /// <summary>
    /// S0Bool is true while S0 is off cooldown; S0Timer counts seconds since S0 was last cast and
    /// stops growing once S0Bool is set.
    /// </summary>
    public bool S0Bool;
    float S0Timer;
    // Use this for initialization
    void Start()
    {
        // Player and OtherPlayer may each be missing, hence the null checks below; Skills is used
        // unchecked and must be present.
        skills = GetComponent<Skills>();
        player = GetComponent<Player>();
        OtherPlayer = GetComponent<OtherPlayer>();
    }

    private void Update()
    {
        // Destroy removes this component only after the current frame's updates, so the rest of
        // this Update still runs once.
        if (player != null && player.State == "Dead")
        {
            StopAllCoroutines();
            Destroy(this);
        }
        // S0 cooldown: if S0 is cast at t = 0, S0Bool returns on the first frame where the timer
        // reaches 5 seconds.
        if (!S0Bool)
        {
            S0Timer += Time.deltaTime;
        }
        if (S0Timer >= 5f)
        {
            S0Bool = true;
        }
        // A respawn cancels any skill in progress and frees the player, who no longer faces the
        // target or stands frozen. It does not raise IsDone, so camera and animation are not reset here.
        if (player != null && player.playerUI.RespawnBool)
        {
            StopAllCoroutines();
            player.Busy = false;
            Freezing = false;
            LookAtTarget = false;
            player.playerUI.RespawnBool = false;
        }
        // Skills.skill works as a one-shot request slot: taking the name and writing "null" back
        // means each request starts at most one skill.
        if (skills.skill != "null")
        {
            skill = skills.skill;
            skills.skill = "null";
            print("Use Skill : " + skill);
            anim();
        }
        // Runs once after a coroutine raises IsDone. Clearing Busy, Target and otherPlayer frees
        // the character for the next request, and the camera returns to its fixed local offset and
        // pitch. Idle is raised here and consumed further down in this same frame.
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
            {
                OtherPlayer.Busy = false;
            }
            Freezing = false;
            LookAtTarget = false;
            IsDone = false;
            if (player != null)
            {
                player.MyCamera.transform.localPosition = new Vector3(0, 3.45f, -3.45f);
                player.MyCamera.transform.localRotation = Quaternion.Euler(25f, 0, 0);
            }
            if (OtherPlayer != null)
            {
                OtherPlayer.SKilling = false;
            }
            print("Doneeee");
        }
        if (LookAtTarget)
        {
            if (player != null)
            {
                player.LookAtTarget = true;
            }
            if (OtherPlayer != null)
            {
                OtherPlayer.LookAtTarget = true;
            }
        }
        else
        {
            if (player != null)
            {
                player.LookAtTarget = false;
            }
            if (OtherPlayer != null)
            {
                OtherPlayer.LookAtTarget = false;
            }
        }
        // While Freezing is set, root motion is off, so the skill animation cannot move the
        // character; only S0 raises it.
        if (Freezing)
        {
            if (player != null)
            {
                player.anim.applyRootMotion = false;
            }
            if (OtherPlayer != null)
            {
                OtherPlayer.anim.applyRootMotion = false;
            }
        }
        else
        {
            if (player != null)
            {
                player.anim.applyRootMotion = true;
            }
            if (OtherPlayer != null)
            {
                OtherPlayer.anim.applyRootMotion = true;
            }
        }
        if (Idle)
        {
            if (player != null)
            {
                player.anim.Play("Idle");
            }
            if (OtherPlayer != null)
            {
                OtherPlayer.anim.Play("Idle");
            }
            Idle = false;
        }
        // Target keeps its last non-null value; if both components report one, OtherPlayer's wins
        // because it is read second.
        if (player != null && player.Target != null)
        {
            Target = player.Target;
        }
        if (OtherPlayer != null && OtherPlayer.Target != null)
        {
            Target = OtherPlayer.Target;
        }
        // On death with a known target, the running skill coroutines stop. Every transform below
        // this object whose name contains S0, S1, S2 or S3 is destroyed, which covers the spawned
        // effect clones. GetComponentsInChildren also returns this object's own transform, so its
        // own name is tested as well.
        if (Target != null)
        {
            if (player != null)
            {
                if (player.IsDead)
                {
                    StopAllCoroutines();
                    Transform[] childs = GetComponentsInChildren<Transform>();
                    foreach (Transform child in childs)
                    {
                        if (child.gameObject.name.Contains("S0") || child.gameObject.name.Contains("S1") || child.gameObject.name.Contains("S2") || child.gameObject.name.Contains("S3"))
                        {
                            Destroy(child.gameObject);
                        }
                    }
                }
            }
            if (OtherPlayer != null)
            {
                if (OtherPlayer.IsDead)
                {
                    StopAllCoroutines();
                    Transform[] childs = GetComponentsInChildren<Transform>();
                    foreach (Transform child in childs)
                    {
                        if (child.gameObject.name.Contains("S0") || child.gameObject.name.Contains("S1") || child.gameObject.name.Contains("S2") || child.gameObject.name.Contains("S3"))
                        {
                            Destroy(child.gameObject);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A new skill name plays its animation on whichever component is present, turns the character
    /// toward the target and starts the coroutine of the same name through StartCoroutine(string).
    /// The name must therefore be S0, S1, S2 or S3 exactly. Repeating the previous skill goes
    /// through RestSkill first.
    /// </summary>
    void anim()
    {
        if (LastSkill != skill)
        {
            if (player != null)
            {
                player.anim.Play(skill);
            }
            if (OtherPlayer != null)
            {
                OtherPlayer.anim.Play(skill);
            }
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
    /// Adds a 0.5 second pause before a repeated skill: clearing LastSkill makes the second anim
    /// call take the new-skill branch with whatever name skill holds by then.
    /// </summary>
    IEnumerator RestSkill()
    {
        print("In Rest skill");
        yield return new WaitForSeconds(0.5f);
        LastSkill = "empty";
        anim();
    }
    /// <summary>
    /// Five hits half a second apart after a one-second windup, with IsDone raised at 3.5 seconds.
    /// The random bonus cap grows with each hit: S0/5, S0/4, S0/3, S0/2, then S0.
    /// </summary>
    IEnumerator S0()
    {
        if (S0Bool)
        {
            S0Timer = 0f;
            S0Bool = false;
            Freezing = true;
            // The effect is created at the prefab's stored position, then parented with
            // worldPositionStays false, so that position and rotation become an offset from this
            // character.
            GameObject EffectPrefabe = (GameObject)Resources.Load("Characters/RoronoaZoro/Skills/Prefabes/S0");
            GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
            Effectobj.transform.SetParent(this.transform, false);
            yield return new WaitForSeconds(1f);
            if (player != null)
            {
                // Damage is S0 plus a random float between 1 and S0/5, minus the opponent's DEF;
                // for example, S0 = 100 and DEF = 30 give 71 to 90. A result of zero or below is
                // replaced by a random integer from 0 to 7999, since the int Range excludes its
                // maximum. MinusHP runs on the Skills component, so StopAllCoroutines here does
                // not stop it.
                Damage = skills.S0 + Random.Range(1, skills.S0 / 5f) - player.otherPlayer.DEF;
                if (Damage <= 0)
                {
                    Damage = Random.Range(0, 8000);
                }
                skills.Damage = Damage;
                skills.StartCoroutine("MinusHP");
            }
            yield return new WaitForSeconds(0.5f);
            if (player != null)
            {
                Damage = skills.S0 + Random.Range(1, skills.S0 / 4f) - player.otherPlayer.DEF;
                if (Damage <= 0)
                {
                    Damage = Random.Range(0, 8000);
                }
                skills.Damage = Damage;
                skills.StartCoroutine("MinusHP");
            }

            yield return new WaitForSeconds(0.5f);
            if (player != null)
            {
                Damage = skills.S0 + Random.Range(1, skills.S0 / 3f) - player.otherPlayer.DEF;
                if (Damage <= 0)
                {
                    Damage = Random.Range(0, 8000);
                }
                skills.Damage = Damage;
                skills.StartCoroutine("MinusHP");
            }

            yield return new WaitForSeconds(0.5f);
            if (player != null)
            {
                Damage = skills.S0 + Random.Range(1, skills.S0 / 2f) - player.otherPlayer.DEF;
                if (Damage <= 0)
                {
                    Damage = Random.Range(0, 8000);
                }
                skills.Damage = Damage;
                skills.StartCoroutine("MinusHP");
            }
            yield return new WaitForSeconds(0.5f);
            if (player != null)
            {
                Damage = skills.S0 + Random.Range(1, skills.S0 / 1f) - player.otherPlayer.DEF;
                if (Damage <= 0)
                {
                    Damage = Random.Range(0, 8000);
                }
                skills.Damage = Damage;
                skills.StartCoroutine("MinusHP");
            }
            // Only S0 also starts the Sync coroutine on serverData after setting Doing to Idle.
            if (player != null)
            {
                player.Doing = "Idle";
                player.playerUI.serverData.StartCoroutine("Sync");
            }
            yield return new WaitForSeconds(0.5f);
            IsDone = true;

        }
        else
        {
            // When S0 is on cooldown, the animation anim already started is cut short: IsDone is
            // raised at once and the next Update plays Idle.
            print("Out S0");
            IsDone = true;
        }

    }

    /// <summary>
    /// One hit after 2.5 seconds with a bonus of up to 1.5 times S1; S1 = 200 and DEF = 50 give 151
    /// to 450. IsDone follows at 3 seconds.
    /// </summary>
    IEnumerator S1()
    {
        GameObject EffectPrefabe = (GameObject)Resources.Load("Characters/RoronoaZoro/Skills/Prefabes/S1");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(this.transform, false);
        yield return new WaitForSeconds(2.5f);
        if (player != null)
        {
            Damage = skills.S1 + Random.Range(1, skills.S1 * 1.5f) - player.otherPlayer.DEF;
            if (Damage <= 0)
            {
                Damage = Random.Range(0, 8000);
            }
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }
        if (player != null)
        {
            player.Doing = "Idle";
        }
        yield return new WaitForSeconds(0.5f);
        IsDone = true;
    }
    /// <summary>
    /// Four hits at 0.5, 1, 1.5 and 2 seconds with bonus caps S2/4, S2/3, S2/2 and S2; IsDone is
    /// raised at 2.5 seconds.
    /// </summary>
    IEnumerator S2()
    {
        GameObject EffectPrefabe = (GameObject)Resources.Load("Characters/RoronoaZoro/Skills/Prefabes/S2");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(this.transform, false);
        yield return new WaitForSeconds(0.5f);
        if (player != null)
        {
            Damage = skills.S2 + Random.Range(1, skills.S2 / 4f) - player.otherPlayer.DEF;
            if (Damage <= 0)
            {
                Damage = Random.Range(0, 8000);
            }
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }
        yield return new WaitForSeconds(0.5f);
        if (player != null)
        {
            Damage = skills.S2 + Random.Range(1, skills.S2 / 3f) - player.otherPlayer.DEF;
            if (Damage <= 0)
            {
                Damage = Random.Range(0, 8000);
            }
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }
        yield return new WaitForSeconds(0.5f);
        if (player != null)
        {
            Damage = skills.S2 + Random.Range(1, skills.S2 / 2f) - player.otherPlayer.DEF;
            if (Damage <= 0)
            {
                Damage = Random.Range(0, 8000);
            }
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }
        yield return new WaitForSeconds(0.5f);
        if (player != null)
        {
            Damage = skills.S2 + Random.Range(1f, skills.S2) - player.otherPlayer.DEF;
            if (Damage <= 0)
            {
                Damage = Random.Range(0, 8000);
            }
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }
        if (player != null)
        {
            player.Doing = "Idle";
        }
        yield return new WaitForSeconds(0.5f);
        IsDone = true;
    }
    /// <summary>
    /// One hit after 3.3 seconds with a bonus of up to twice S3, so damage runs from S3 + 1 − DEF
    /// to 3 × S3 − DEF before the fallback; IsDone at 3.8 seconds.
    /// </summary>
    IEnumerator S3()
    {
        GameObject EffectPrefabe = (GameObject)Resources.Load("Characters/RoronoaZoro/Skills/Prefabes/S3");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(this.transform, false);
        yield return new WaitForSeconds(3.3f);
        if (player != null)
        {
            Damage = skills.S3 + Random.Range(1, skills.S3 * 2f) - player.otherPlayer.DEF;
            if (Damage <= 0)
            {
                Damage = Random.Range(0, 8000);
            }
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }
        if (player != null)
        {
            player.Doing = "Idle";
        }
        yield return new WaitForSeconds(0.5f);
        IsDone = true;
    }
}
