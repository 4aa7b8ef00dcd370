/*
 * Drives the player-controlled Luffy's four skills in offline play. Update watches the skill name
 * the UI places in player.playerUI.skill. When the player is free and has a live target, Update
 * hands that name to AfterSkill, which plays the animation of that name and starts the coroutine
 * of the same name. Each coroutine spawns the skill's effect prefab, then deals timed hits through
 * MinusHP, which lowers the bot's SkillsOffline.HP and shows a damage label. A coroutine ends by
 * setting IsDone, and the next Update then frees the player, returns to Idle and restores the
 * camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LuffyOffline : MonoBehaviour
{
    /// <summary>
    /// Name of the running skill. It must match both an animation state and one of the coroutine
    /// methods S0 to S3, because both are looked up by this string.
    /// </summary>
    public string skill;
    /// <summary>
    /// Value of the latest hit, written by a coroutine just before it calls MinusHP, which reads
    /// it.
    /// </summary>
    private float Damage;
    /// <summary>
    /// Set when a skill finishes or is cut short. Update clears it on its next run and resets the
    /// player.
    /// </summary>
    public bool IsDone;
    private GameController GC;
    private Servers servers;
    private PlayerData playerData;
    private OfflineModeController offlineModeController;
    private SkillsOffline skills;
    private PlayerOffline player;
    // Start is called before the first frame update
    public void Start()
    {
        // Scene objects are found by tag, so the scene needs objects tagged GameController and
        // OfflineModeController. playerData supplies the DEF subtracted from every hit.
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
        offlineModeController = GameObject.FindGameObjectWithTag("OfflineModeController").GetComponent<OfflineModeController>();

        // SkillsOffline and PlayerOffline must be on this same GameObject.
        skills = GetComponent<SkillsOffline>();
        player = GetComponent<PlayerOffline>();
    }

    // Update is called once per frame
    void Update()
    {
        // The literal string "null" means no skill is queued. A skill starts only when the player
        // is idle and alive, has a target, and that target's bot is alive.
        if (!player.Busy && !player.IsDead && player.playerUI.skill != "null" && player.Target != null && !player.bot.IsDead)
        {
            skill = player.playerUI.skill;
            AfterSkill();
        }

        // Frees the player for the next skill, stops facing the target and puts the camera back at
        // its local offset, 3.45 up and 3.45 behind and tilted 25 degrees down.
        if (IsDone)
        {
            IsDone = false;
            player.Busy = false;
            player.LookAtTarget = false;
            player.anim.Play("Idle");
            player.MyCamera.transform.localPosition = new Vector3(0f, 3.45f, -3.45f);
            player.MyCamera.transform.localRotation = Quaternion.Euler(25, 0, 0);
        }

        // On death the running skill coroutine is stopped and only this component is removed. The
        // rest of Update still runs this frame.
        if (player.IsDead)
        {
            StopAllCoroutines();
            Destroy(this);
        }

        // A respawn signal becomes IsDone. The IsDone check above has already run this frame, so
        // the reset happens on the next frame's Update.
        if(player.playerUI.Respownbool)
        {
            player.playerUI.Respownbool = false;
            IsDone = true;
        }
    }

    void AfterSkill()
    {
        // Putting the UI slot back to "null" makes each press start the skill only once.
        player.playerUI.skill = "null";
        player.Busy = true;
        player.anim.Play(skill);
        player.LookAtTarget = true;
        // Started by its string name, the same name as the animation played above.
        StartCoroutine(skill);
    }

    IEnumerator S0()
    {
        var EffectPrefabe = Resources.Load<GameObject>("Characters/Luffy/Skills/Prefabes/S0");
        // With SetParent(..., false), the prefab's own position and rotation become offsets from
        // this character. The effect's Target component is aimed at the current target.
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        Effectobj.GetComponent<Target>().target = player.Target;

        // Five hits land at 0.4, 0.9, 1.45, 2.25 and 2.95 s after the start, and the skill
        // finishes at 3.45 s.
        yield return new WaitForSeconds(0.4f);
        // Each hit is S0 plus a random bonus, minus DEF. The bonus ceiling grows from S0/5 to the
        // full S0 over the five hits. Example: S0 = 1000 and DEF = 300 give about 701 to 900 on
        // the first hit.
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
        Effectobj.GetComponent<Target>().target = player.Target;

        // One hit at 2 s. The float bonus range reaches 1.5 times S1 and includes both ends, so S1
        // = 1000 and DEF = 300 give a hit between 701 and 2200.
        yield return new WaitForSeconds(2f);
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
        Effectobj.GetComponent<Target>().target = player.Target;

        // Four hits land at 1.3, 2.3, 3.3 and 4.3 s with bonus ceilings S2/4, S2/3, S2/2 and S2,
        // and the skill is done at 4.8 s.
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
    /// Six hits, starting after a 5 s wind-up. All of them are computed from skills.S3.
    /// </summary>
    IEnumerator S3()
    {
        var EffectPrefabe = Resources.Load<GameObject>("Characters/Luffy/Skills/Prefabes/S3");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(transform, false);
        Effectobj.GetComponent<Target>().target = player.Target;

        // Hits land at 5, 6, 7, 8, 9 and 9.5 s. The bonus ceiling goes S3/4, S3/3, then S3/2 three
        // times, then S3, and the skill ends at 10 s.
        yield return new WaitForSeconds(5f);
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
        // With a bot present, the hit is taken from the bot's SkillsOffline.HP and a label such as
        // "-750" is spawned under the bot's canvas.
        if (player.bot != null)
        {
            player.bot.GetComponent<SkillsOffline>().HP -= Damage;
            GameObject DMGText = Resources.Load<GameObject>("InGame/Player/DMG Text");
            GameObject _DMGText = Instantiate(DMGText, DMGText.transform.position, DMGText.transform.rotation);
            _DMGText.transform.SetParent(player.bot.playerCanvas.gameObject.transform, false);
            _DMGText.GetComponent<Text>().text = "-" + Damage;
        }
        else
        {
            // Without a bot the whole skill is cut short: all coroutines stop, and IsDone lets
            // Update reset the player.
            StopAllCoroutines();
            IsDone = true;
        }
    }

}
