/*
 * Drives Luffy's four skills for whichever of Player or OtherPlayer sits on the same object.
 * Update takes each request from Skills.skill, clears it and passes it to anim, which plays the
 * animation and starts the coroutine of the same name; a request for the skill just used goes
 * through RestSkill first. Each skill coroutine spawns an effect aimed at Target and, on the
 * Player side only, applies timed hits through Skills, then sets IsDone. Update resets the owner
 * when it sees IsDone. Every frame it also copies the LookAtTarget and Freezing flags onto
 * whichever owners exist.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class Luffy : MonoBehaviour
{

    public string skill;
    /// <summary>
    /// Raised by a skill coroutine when it ends; Update resets the owner's busy, target and camera
    /// state and clears this flag in the same frame.
    /// </summary>
    private bool IsDone;
    private bool LookAtTarget;
    /// <summary>
    /// While true, root motion is switched off on the owner's animator; only S0 sets it.
    /// </summary>
    private bool Freezing;
    /// <summary>
    /// Set when a skill finishes and consumed later in the same Update, which plays the Idle
    /// animation once.
    /// </summary>
    private bool Idle;
    /// <summary>
    /// S0 cooldown flag. S0Timer only counts while this flag is false and sets it after 5 seconds;
    /// since S0Timer starts at 0, S0 is unavailable for the first 5 seconds.
    /// </summary>
    private bool S0Bool;
    private float Damage;
    private float S0Timer;
    /// <summary>
    /// Copied from the owner's Target each frame when that is set; it keeps its last value when
    /// both sources are null.
    /// </summary>
    public GameObject Target;
    /// <summary>
    /// Name of the skill last started. anim compares new requests against it, and only RestSkill
    /// resets it to "empty".
    /// </summary>
    public string LastSkill = "empty";

    private Skills skills;
    private Player player;
    private OtherPlayer OtherPlayer;

    void Start()
    {
        skills = GetComponent<Skills>();
        player = GetComponent<Player>();
        OtherPlayer = GetComponent<OtherPlayer>();
    }
    void Update()
    {
        if (player != null)
        {
            // Destroy takes effect at the end of the frame, so the rest of this Update still runs
            // once after death.
            if (player.State == "Dead")
            {
                StopAllCoroutines();
                Destroy(this);
            }
        }

        if (!S0Bool)
        {
            S0Timer += Time.deltaTime;
        }
        if (S0Timer >= 5)
        {
            S0Bool = true;
        }

        // A respawn cancels any running skill and frees the owner; clearing RespawnBool makes this
        // block run once per respawn.
        if (player != null)
        {
            if (player.playerUI.RespawnBool)
            {
                StopAllCoroutines();
                player.Busy = false;
                Freezing = false;
                LookAtTarget = false;
                player.playerUI.RespawnBool = false;
            }
        }

        // The request is cleared right away so each one is handled once. It is acted on whether or
        // not the owner is currently busy.
        if (skills.skill != "null")
        {
            skill = skills.skill;
            skills.skill = "null";
            print("Use Skill : " + skill);
            anim();
        }

        // Resets only the owners that exist. Player loses its busy flag, target and otherPlayer
        // and has its camera put back at its default offset; OtherPlayer loses its busy and
        // skilling flags.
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
                // The camera's default sits 3.45 units up and back, pitched 25 degrees down.
                player.MyCamera.transform.localPosition = new Vector3(0, 3.45f, -3.45f);
                player.MyCamera.transform.localRotation = Quaternion.Euler(25, 0, 0);
            }
            if (OtherPlayer != null)
            {
                OtherPlayer.SKilling = false;
            }
            print("Doneeee");
        }

        // Mirrored every frame, so LookAtTarget on the owners follows this component's flag rather
        // than being set once.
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

        // Freezing stops the animation from moving the character during S0; otherwise root motion
        // is on.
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

        if (player != null)
        {
            if (player.Target != null)
            {
                Target = player.Target;
            }
        }
        // When both owners are present, OtherPlayer's target wins because it is copied last.
        if (OtherPlayer != null)
        {
            if (OtherPlayer.Target != null)
            {
                Target = OtherPlayer.Target;
            }
        }

        // When the owner dies with a target set, running skills stop. Every child whose name
        // contains S0, S1, S2 or S3 is then destroyed, which catches spawned effects such as an
        // "S1(Clone)".
        if (Target != null)
        {
            if (player != null)
            {
                if (player.IsDead)
                {
                    StopAllCoroutines();
                    Transform[] childrens = gameObject.GetComponentsInChildren<Transform>();
                    foreach (Transform item in childrens)
                    {
                        if (item.gameObject.name.Contains("S0") || item.gameObject.name.Contains("S1") || item.gameObject.name.Contains("S2") || item.gameObject.name.Contains("S3"))
                        {
                            Destroy(item.gameObject);
                        }
                    }

                }
            }
            if (OtherPlayer != null)
            {
                if (OtherPlayer.IsDead)
                {
                    StopAllCoroutines();
                    Transform[] childrens = gameObject.GetComponentsInChildren<Transform>();
                    foreach (Transform item in childrens)
                    {
                        if (item.gameObject.name.Contains("S0") || item.gameObject.name.Contains("S1") || item.gameObject.name.Contains("S2") || item.gameObject.name.Contains("S3"))
                        {
                            Destroy(item.gameObject);
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Starting the same skill twice in a row is delayed. With LastSkill "S1" and a new S1 request,
    /// RestSkill waits 0.5 seconds, resets LastSkill and calls back here, and the second call then
    /// starts S1 normally.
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
            // StartCoroutine by string means each skill name must match one of the coroutines
            // below exactly.
            StartCoroutine(skill);
        }
        else
        {
            print("Rest skill");
            StartCoroutine(RestSkill());
        }
    }

    /// <summary>
    /// LastSkill is not cleared when a skill finishes, so this half-second delay applies whenever
    /// the same skill is requested twice in a row, however long after.
    /// </summary>
    IEnumerator RestSkill()
    {
        print("In Rest skill");
        yield return new WaitForSeconds(0.5f);
        LastSkill = "empty";
        anim();
    }

    IEnumerator S0()
    {
        // When S0 is still cooling down, anim has already started the animation, but no effect or
        // damage happens. IsDone is set straight away, and because a coroutine runs up to its
        // first yield inside StartCoroutine, Update handles it in the same frame and plays Idle.
        if (S0Bool)
        {
            // The cooldown restarts here, at the start of the cast.
            S0Timer = 0;
            S0Bool = false;
            Freezing = true;
            GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/Luffy/Skills/Prefabes/S0");
            GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
            Effectobj.transform.SetParent(transform, false);
            Effectobj.GetComponent<Target>().target = Target;

            yield return new WaitForSeconds(0.4f);
            // Damage is only computed on the Player side; an OtherPlayer instance plays the same
            // animation and effect but applies no hits. Each hit is handed over through
            // skills.Damage, so that field is written before MinusHP is started.
            if (player != null)
            {
                // Five hits land at 0.4, 0.9, 1.45, 2.25 and 2.95 seconds, with the bonus divisor
                // going 5, 4, 3, 2, 1. For S0 = 1000 and DEF = 1200, 1000 plus at most about 200
                // minus 1200 is never positive, so the fallback integer from 0 to 7999 is used.
                Damage = skills.S0 + Random.Range(1, skills.S0 / 5) - player.otherPlayer.DEF;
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
                Damage = skills.S0 + Random.Range(1, skills.S0 / 4) - player.otherPlayer.DEF;
                if (Damage <= 0)
                {
                    Damage = Random.Range(0, 8000);
                }
                skills.Damage = Damage;
                skills.StartCoroutine("MinusHP");
            }

            yield return new WaitForSeconds(0.55f);
            if (player != null)
            {
                Damage = skills.S0 + Random.Range(1, skills.S0 / 3) - player.otherPlayer.DEF;
                if (Damage <= 0)
                {
                    Damage = Random.Range(0, 8000);
                }
                skills.Damage = Damage;
                skills.StartCoroutine("MinusHP");
            }

            yield return new WaitForSeconds(0.8f);
            if (player != null)
            {
                Damage = skills.S0 + Random.Range(1, skills.S0 / 2) - player.otherPlayer.DEF;
                if (Damage <= 0)
                {
                    Damage = Random.Range(0, 8000);
                }
                skills.Damage = Damage;
                skills.StartCoroutine("MinusHP");
            }

            yield return new WaitForSeconds(0.7f);
            if (player != null)
            {
                Damage = skills.S0 + Random.Range(1, skills.S0 / 1) - player.otherPlayer.DEF;
                if (Damage <= 0)
                {
                    Damage = Random.Range(0, 8000);
                }
                skills.Damage = Damage;
                skills.StartCoroutine("MinusHP");
            }

            if (player != null)
            {
                // S0 is the only skill that also starts the Sync coroutine on the server data
                // after resetting Doing.
                player.Doing = "Idle";
                player.playerUI.serverData.StartCoroutine("Sync");
            }

            // The full cast lasts 3.45 seconds.
            yield return new WaitForSeconds(0.5f);
            IsDone = true;
        }
        else
        {
            print("Out S0");
            IsDone = true;
        }
    }

    IEnumerator S1()
    {
        GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/Luffy/Skills/Prefabes/S1");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        Effectobj.GetComponent<Target>().target = Target;

        yield return new WaitForSeconds(2f);
        if (player != null)
        {
            // The float overload of Random.Range is used here, so the bonus can reach 1.5 times
            // S1. With S1 = 1000 and DEF = 300, the hit falls between 701 and 2200.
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
            // Doing goes back to Idle before the closing half-second wait, so it changes earlier
            // than IsDone.
            player.Doing = "Idle";
        }

        yield return new WaitForSeconds(0.5f);
        IsDone = true;
    }

    IEnumerator S2()
    {
        GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/Luffy/Skills/Prefabes/S2");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        Effectobj.GetComponent<Target>().target = Target;

        yield return new WaitForSeconds(1.3f);
        if (player != null)
        {
            // Four hits land at 1.3, 2.3, 3.3 and 4.3 seconds, with bonus divisors 4, 3, 2 and
            // then the full S2.
            Damage = skills.S2 + Random.Range(1, skills.S2 / 4) - player.otherPlayer.DEF;
            if (Damage <= 0)
            {
                Damage = Random.Range(0, 8000);
            }
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }

        yield return new WaitForSeconds(1f);
        if (player != null)
        {
            Damage = skills.S2 + Random.Range(1, skills.S2 / 3) - player.otherPlayer.DEF;
            if (Damage <= 0)
            {
                Damage = Random.Range(0, 8000);
            }
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }

        yield return new WaitForSeconds(1f);
        if (player != null)
        {
            Damage = skills.S2 + Random.Range(1, skills.S2 / 2) - player.otherPlayer.DEF;
            if (Damage <= 0)
            {
                Damage = Random.Range(0, 8000);
            }
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }

        yield return new WaitForSeconds(1f);
        if (player != null)
        {
            Damage = skills.S2 + Random.Range(1, skills.S2) - player.otherPlayer.DEF;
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

    IEnumerator S3()
    {
        GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/Luffy/Skills/Prefabes/S3");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        Effectobj.GetComponent<Target>().target = Target;

        yield return new WaitForSeconds(5f);
        if (player != null)
        {
            // Six hits land at 5, 6, 7, 8, 9 and 9.5 seconds. The divisor holds at 2 for the third
            // to fifth hits, and only the last hit uses the full S3 range.
            Damage = skills.S3 + Random.Range(1, skills.S3 / 4) - player.otherPlayer.DEF;
            if (Damage <= 0)
            {
                Damage = Random.Range(0, 8000);
            }
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }

        yield return new WaitForSeconds(1f);
        if (player != null)
        {
            Damage = skills.S3 + Random.Range(1, skills.S3 / 3) - player.otherPlayer.DEF;
            if (Damage <= 0)
            {
                Damage = Random.Range(0, 8000);
            }
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }

        yield return new WaitForSeconds(1f);
        if (player != null)
        {
            Damage = skills.S3 + Random.Range(1, skills.S3 / 2) - player.otherPlayer.DEF;
            if (Damage <= 0)
            {
                Damage = Random.Range(0, 8000);
            }
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }

        yield return new WaitForSeconds(1f);
        if (player != null)
        {
            Damage = skills.S3 + Random.Range(1, skills.S3 / 2) - player.otherPlayer.DEF;
            if (Damage <= 0)
            {
                Damage = Random.Range(0, 8000);
            }
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }

        yield return new WaitForSeconds(1f);
        if (player != null)
        {
            Damage = skills.S3 + Random.Range(1, skills.S3 / 2) - player.otherPlayer.DEF;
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
            Damage = skills.S3 + Random.Range(1, skills.S3) - player.otherPlayer.DEF;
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
        // IsDone is set 10 seconds after the cast began.
        IsDone = true;
    }
}
