/*
 * Runs a character's four skills, S0 to S3, for whichever of Player or OtherPlayer is on the same
 * object. Each frame Update takes a skill name requested through the Skills component, anim()
 * plays the matching animation and starts the coroutine with that same name, and the coroutine
 * spawns an effect prefab, schedules timed damage hits and finally sets IsDone. The next Update
 * sees IsDone and resets busy, look-at, camera and animation state. Update also copies the
 * LookAtTarget, Freezing and Idle fields to the attached components every frame, and a five-second
 * timer gates S0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class YoRHa : MonoBehaviour
{
    public string skill;
    /// <summary>
    /// Name of the last skill started by anim(). A request for the same name again goes through
    /// RestSkill instead; "empty" matches no skill, so the next request always starts at once.
    /// </summary>
    public string LastSkill = "empty";
    /// <summary>
    /// Set by each skill coroutine when it ends. Update turns it into a one-frame reset and then
    /// clears it.
    /// </summary>
    bool IsDone = false;
    private bool LookAtTarget;
    private bool Freezing;
    private bool Idle;
    private float Damage;
    public GameObject Target;

    private Skills skills;
    private Player player;
    private OtherPlayer OtherPlayer;

    /// <summary>
    /// Cooldown for S0: true once S0Timer reaches 5 seconds. S0 clears it and zeroes the timer when
    /// it fires.
    /// </summary>
    private bool S0Bool;
    private float S0Timer;
    void Start()
    {
        skills = GetComponent<Skills>();
        player = GetComponent<Player>();
        OtherPlayer = GetComponent<OtherPlayer>();
    }
    private void Update()
    {
        if(player != null)
        {
            // A dead Player removes this component entirely, and StopAllCoroutines first ends any
            // skill still running.
            if (player.State == "Dead")
            {
                StopAllCoroutines();
                Destroy(this);
            }
        }
        // The timer only advances while S0 is on cooldown, so it stops near 5 and cannot grow
        // without bound.
        if(S0Bool == false)
        {
            S0Timer += Time.deltaTime;
        }
        if (S0Timer >= 5)
        {
            S0Bool = true;
        }
        if (player != null)
        {
            // Respawn cancels any running skill and frees the player. RespawnBool is cleared here
            // so this runs once per respawn.
            if (player.playerUI.RespawnBool)
            {
                StopAllCoroutines();
                player.Busy = false;
                LookAtTarget = false;
                player.playerUI.RespawnBool = false;
            }
        }

        // skills.skill works as a one-shot request slot. Writing "null" back consumes it, so
        // anim() runs once per request and not every frame.
        if (skills.skill != "null")
        {
            skill = skills.skill;
            skills.skill = "null";
            print("Use Skill : " + skill);
            anim();
        }
        // Reset after a skill ends. Idle is only raised here and takes effect further down in this
        // same Update, which plays the Idle animation once.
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
            if(OtherPlayer != null)
            {
                OtherPlayer.Busy = false;
            }
            Freezing = false;
            LookAtTarget = false;
            IsDone = false;
            if(player != null)
            {
                // Puts the camera back at its default offset behind and above the player, pitched
                // 25 degrees down.
                player.MyCamera.transform.localPosition = new Vector3(0, 3.45f, -3.45f);
                player.MyCamera.transform.localRotation = Quaternion.Euler(25, 0, 0);
            }
            if(OtherPlayer != null)
            {
                OtherPlayer.SKilling = false;
            }
            print("Doneeee");
        }
        // The flag is pushed to both components every frame, so setting it false anywhere also
        // turns off facing on the next frame.
        if (LookAtTarget)
        {
            if (player != null)
            {
                player.LookAtTarget = true;
            }
            if(OtherPlayer != null)
            {
                OtherPlayer.LookAtTarget = true;
            }
            
        }
        else
        {
            if(player != null)
            {
                player.LookAtTarget = false;
            }
            if(OtherPlayer != null)
            {
                OtherPlayer.LookAtTarget = false;
            }
            
        }
        // Freezing true turns root motion off, so the animation no longer moves the character;
        // otherwise root motion stays on.
        if(Freezing == true)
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
        if(Idle == true)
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
        // OtherPlayer is checked after player, so its Target wins when both components are present
        // and both have one.
        if(player != null)
        {
            if(player.Target != null)
            {
                Target = player.Target;
            }
        }
        if(OtherPlayer != null)
        {
            if(OtherPlayer.Target != null)
            {
                Target = OtherPlayer.Target;
            }
        }
        if(Target != null)
        {
            if(player != null)
            {
                // When the Player dies while a Target exists, running skills stop and the spawned
                // effects are removed. Effects are parented to this transform, and their instance
                // names contain S0 to S3.
                if (player.IsDead)
                {
                    //Reset Anys
                    StopAllCoroutines();
                    Transform[] transforms = GetComponentsInChildren<Transform>();
                    foreach (Transform currentChild in transforms)
                    {
                        // Plain substring matching, so any child whose name merely contains one of
                        // these tags is destroyed as well.
                        if (currentChild.gameObject.name.Contains("S0") || currentChild.gameObject.name.Contains("S1") || currentChild.gameObject.name.Contains("S2") || currentChild.gameObject.name.Contains("S3"))
                        {
                            Destroy(currentChild.gameObject);
                        }
                    }
                }
            }
            if(OtherPlayer != null)
            {
                if (OtherPlayer.IsDead)
                {
                    //Reset Anys
                    StopAllCoroutines();
                    Transform[] transforms = GetComponentsInChildren<Transform>();
                    foreach (Transform currentChild in transforms)
                    {
                        if (currentChild.gameObject.name.Contains("S0") || currentChild.gameObject.name.Contains("S1") || currentChild.gameObject.name.Contains("S2") || currentChild.gameObject.name.Contains("S3"))
                        {
                            Destroy(currentChild.gameObject);
                        }
                    }
                }
            }

        }
        

    }
    void anim()
    {
        // Example: S1 then S1. The second request fails this test and goes to RestSkill. After 0.5
        // s LastSkill is "empty", so anim() runs again and S1 starts. LastSkill is not cleared
        // when a skill ends, so repeating a skill always costs this delay.
        if (LastSkill != skill)
        {
            if(player != null)
            {
                player.anim.Play(skill);
            }
            if(OtherPlayer != null)
            {
                print("USEEEEEEEEEEEEEEEEEE");
                OtherPlayer.anim.Play(skill);
            }
            LookAtTarget = true;
            LastSkill = skill;
            print("To skill");
            if(OtherPlayer != null)
            {
                OtherPlayer.SKilling = true;
            }
            // Started by name, so skill must exactly match one of the coroutine names S0 to S3.
            StartCoroutine(skill);
        }
        else
        {
            print("Rest skill");
            StartCoroutine(RestSkill());
        }
    }
    /// <summary>
    /// Delays a repeated skill by 0.5 s. Resetting LastSkill before calling anim() again makes that
    /// call take the start branch rather than loop back here.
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
        // On cooldown (under 5 s since the last S0), no effect or damage is produced. IsDone is
        // still set, so Update resets the state the animation started.
        if (S0Bool)
        {
            print("In S0");
            S0Timer = 0;
            S0Bool = false;
            // Loaded from Resources and parented with worldPositionStays false, so the prefab's
            // own position and rotation become offsets from this character.
            GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/YoRHa/Skills/Prefabes/S0");
            GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
            Effectobj.transform.SetParent(transform, false);
            yield return new WaitForSeconds(1f);
            if (player != null)
            {
                // Each hit is the base S0 value plus a random bonus, minus the opponent's DEF.
                // With S0 = 100, DEF = 30: this hit adds about 1 to 20 (100/5), and the divisor
                // falls 5, 4, 3, 2, 1 over the five hits, so the last hit's bonus can reach about
                // 100.
                Damage = skills.S0 + Random.Range(1, skills.S0 / 5) - player.otherPlayer.DEF;
                // A non-positive result (DEF at or above the roll) is replaced by the int
                // Random.Range, which returns 0 to 7999.
                if (Damage <= 0)
                {
                    Damage = Random.Range(0, 8000);
                }
                skills.Damage = Damage;
                // The value reaches Skills only through its Damage field, so it must be set before
                // MinusHP starts. Damage is only dealt when a Player component is attached.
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
            yield return new WaitForSeconds(0.5f);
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
            yield return new WaitForSeconds(0.5f);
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
            yield return new WaitForSeconds(0.5f);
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
                // Hits land at 1.0, 1.5, 2.0, 2.5 and 3.0 s. The Idle state is then sent to the
                // server data before IsDone fires at 3.5 s.
                player.Doing = "Idle";
                player.playerUI.serverData.StartCoroutine("Sync");
            }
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
        GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/YoRHa/Skills/Prefabes/S1");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        if(player != null)
        {
            // The effect's Target component is pointed at this character's own object.
            Effectobj.GetComponent<Target>().target = player.gameObject;
        }
        else if(OtherPlayer != null)
        {
            Effectobj.GetComponent<Target>().target = OtherPlayer.gameObject;
        }
        yield return new WaitForSeconds(2.5f);
        if (player != null)
        {
            // Single hit at 2.5 s, with a bonus of up to 1.5 times S1. IsDone follows at 3.0 s.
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
    IEnumerator S2()
    {
        GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/YoRHa/Skills/Prefabes/S2");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        yield return new WaitForSeconds(1.6f);
        if (player != null)
        {
            // Four hits 1.6 s apart, at 1.6, 3.2, 4.8 and 6.4 s. The bonus divisor falls 4, 3, 2,
            // 1, and IsDone comes at 6.9 s.
            Damage = skills.S2 + Random.Range(1, skills.S2 / 4) - player.otherPlayer.DEF;
            if (Damage <= 0)
            {
                Damage = Random.Range(0, 8000);
            }
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }
        yield return new WaitForSeconds(1.6f);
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
        yield return new WaitForSeconds(1.6f);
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
        yield return new WaitForSeconds(1.6f);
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
        GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/YoRHa/Skills/Prefabes/S3/S3");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        yield return new WaitForSeconds(4.7f);
        if (player != null)
        {
            // The opening hit comes at 4.7 s with a bonus of up to twice S3. The five follow-up
            // hits land at 6.6, 7.0, 7.4, 7.8 and 8.2 s.
            Damage = skills.S3 + Random.Range(1, skills.S3 * 2) - player.otherPlayer.DEF;
            if (Damage <= 0)
            {
                Damage = Random.Range(0, 8000);
            }
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }
        yield return new WaitForSeconds(1.9f);
        if (player != null)
        {
            // The follow-up hits scale the bonus cap from S3/5 up to S3/1, like S0.
            Damage = skills.S3 + Random.Range(1, skills.S3 / 5) - player.otherPlayer.DEF;
            if (Damage <= 0)
            {
                Damage = Random.Range(0, 8000);
            }
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }
        yield return new WaitForSeconds(0.4f);
        if (player != null)
        {
            Damage = skills.S3 + Random.Range(1, skills.S3 / 4) - player.otherPlayer.DEF;
            if (Damage <= 0)
            {
                Damage = Random.Range(0, 8000);
            }
            skills.Damage = Damage;
            skills.StartCoroutine("MinusHP");
        }
        yield return new WaitForSeconds(0.4f);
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
        yield return new WaitForSeconds(0.4f);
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
        yield return new WaitForSeconds(0.4f);
        if (player != null)
        {
            Damage = skills.S3 + Random.Range(1, skills.S3 / 1) - player.otherPlayer.DEF;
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
        // IsDone at 8.7 s hands control back to Update's reset.
        IsDone = true;
    }
}
