/*
 * Runs skills S0 to S3 for a PlayerOffline against its bot. Update starts a skill when the UI has
 * a pending skill name and the player is free, alive and targeting a living bot. AfterSkill marks
 * the player busy and starts the coroutine with that name, and the coroutine spawns an effect and
 * deals timed hits through MinusHP. When the coroutine sets IsDone, the next Update frees the
 * player and resets animation and camera. Damage is reduced by the DEF stored in PlayerData on the
 * GameController object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class YoRHaOffline : MonoBehaviour
{
    public string skill;
    private float Damage;
    private GameController GC;
    private Servers servers;
    private PlayerData playerData;

    private OfflineModeController offlineModeController;

    private SkillsOffline skills;
    private PlayerOffline player;
    public bool IsDone;

    public void Start()
    {
        // Each of these lookups needs an object with the given tag, with the component on it, to
        // exist when Start runs.
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
        offlineModeController = GameObject.FindGameObjectWithTag("OfflineModeController").GetComponent<OfflineModeController>();
        skills = GetComponent<SkillsOffline>();
        player = GetComponent<PlayerOffline>();
    }
    private void Update()
    {
        // All five conditions must hold. Busy stays true from AfterSkill until the IsDone reset,
        // so a second skill cannot start mid-cast.
        if (!player.Busy)
        {
            if (!player.IsDead)
            {
                if(player.playerUI.skill != "null")
                {
                    if(player.Target != null)
                    {
                        if (!player.bot.IsDead)
                        {
                            skill = player.playerUI.skill;
                            AfterSkill();
                        }
                    }
                }
            }
        }
        // Shared end-of-skill reset. It runs one frame after a coroutine, MinusHP or a respawn
        // sets IsDone.
        if (IsDone)
        {
            IsDone = false;
            player.Busy = false;
            player.LookAtTarget = false;
            player.anim.Play("Idle");
            player.MyCamera.transform.localPosition = new Vector3(0, 3.45f, -3.45f);
            player.MyCamera.transform.localRotation = Quaternion.Euler(25, 0, 0);
        }
        // Runs after the reset above, so a player dying in the same frame is still reset before
        // this component removes itself.
        if(player.IsDead)
        {
            StopAllCoroutines();
            Destroy(this);
        }
        // Respawn only raises IsDone. The reset itself runs on the following frame, because the
        // IsDone check comes earlier in Update.
        if (player.playerUI.Respownbool)
        {
            player.playerUI.Respownbool = false;
            IsDone = true;
        }
    }
    void AfterSkill()
    {
        // Clearing the UI request first, and setting Busy, keeps the Update gate from starting
        // this skill again next frame.
        player.playerUI.skill = "null";
        player.Busy = true;
        player.anim.Play(skill);
        player.LookAtTarget = true;
        // Started by name, so the UI skill string must exactly match S0, S1, S2 or S3.
        StartCoroutine(skill);
    }
    IEnumerator S0()
    {
        print("S0");
        GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/YoRHa/Skills/Prefabes/S0");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        yield return new WaitForSeconds(1f);

        // Each hit is the base value plus a random bonus, minus PlayerData's DEF. With S0 = 100,
        // DEF = 30, the first bonus is about 1 to 20. The divisor falls 5, 4, 3, 2, 1, so later
        // hits can add up to 100.
        Damage = skills.S0 + Random.Range(1, skills.S0 / 5) - playerData.DEF;
        if (Damage <= 0)
        {
            // A non-positive result is replaced by the int Random.Range, which returns 0 to 7999.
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
        // Hits land at 1.0 to 3.0 s in 0.5 s steps, and the reset comes at 3.5 s.
        IsDone = true;
    }
    IEnumerator S1()
    {
        GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/YoRHa/Skills/Prefabes/S1");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);

        // Unlike the other effects, this one is given the player's current target through its
        // Target component.
        Effectobj.GetComponent<Target>().target = player.Target;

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
    IEnumerator S2()
    {
        GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/YoRHa/Skills/Prefabes/S2");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        yield return new WaitForSeconds(1.6f);

        // Four hits 1.6 s apart, with the bonus divisor falling 4, 3, 2, 1. IsDone follows 0.5 s
        // after the last hit.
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

        // The opening hit comes at 4.7 s with a bonus of up to twice S3, then five hits at 6.6,
        // 7.0, 7.4, 7.8 and 8.2 s.
        Damage = skills.S3 + Random.Range(1, skills.S3 * 2) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();

        yield return new WaitForSeconds(1.9f);
        Damage = skills.S3 + Random.Range(1, skills.S3 / 5) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.4f);
        Damage = skills.S3 + Random.Range(1, skills.S3 / 4) - playerData.DEF;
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

    /// <summary>
    /// Applies the current Damage to the bot's SkillsOffline HP and shows it as "-" plus the number
    /// on the bot's canvas. The callers must set Damage first.
    /// </summary>
    void MinusHP()
    {
        if (player.bot!=null)
        {
            player.bot.GetComponent<SkillsOffline>().HP -= Damage;
            GameObject DMGText = Resources.Load<GameObject>("InGame/Player/DMG Text");
            GameObject _DMGText = Instantiate(DMGText, DMGText.transform.position, DMGText.transform.rotation);
            // worldPositionStays false places the text at the prefab's own offset inside the bot's
            // canvas.
            _DMGText.transform.SetParent(player.bot.playerCanvas.gameObject.transform, false);
            _DMGText.GetComponent<UnityEngine.UI.Text>().text = "-" + Damage;
        }
        else
        {
            // With no bot, the running skill is stopped and IsDone still triggers Update's reset,
            // so the player is not left Busy.
            StopAllCoroutines();
            IsDone = true;
        }
    }
}
