/*
 * Runs the same four skills for an offline match against a bot, without the Skills component or
 * server sync. Update starts a skill when the player is free, alive, has a target and has a
 * pending request from playerUI, and marks the player Busy. The coroutine named after the skill
 * spawns the effect, applies timed hits straight to the bot's HP through MinusHP and sets IsDone.
 * The next Update turns IsDone back into an idle, unbusy player with the default camera. Damage is
 * reduced by the DEF held in PlayerData on the GameController object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GokuBlackRoseOffline : MonoBehaviour {

	GameController GC;
	Servers servers;
	PlayerData playerData;
	OfflineModeController offlineModeController;
    public string skill;
    private float Damage;
    SkillsOffline skills;
    PlayerOffline player;

    public bool IsDone;

    /// <summary>
    /// Needs objects tagged GameController and OfflineModeController to exist when this starts;
    /// FindGameObjectWithTag returns null otherwise and the GetComponent call then throws.
    /// </summary>
    public void Start () {
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
        offlineModeController = GameObject.FindGameObjectWithTag("OfflineModeController").GetComponent<OfflineModeController>();
        skills = this.GetComponent<SkillsOffline>();
        player = this.GetComponent<PlayerOffline>();


	}
	void Update () {


        // All five conditions must hold; while AfterSkill keeps Busy set, new requests wait in
        // playerUI.skill until the current skill finishes.
        if (!player.Busy && player.IsDead == false && player.playerUI.skill != "null" && player.Target != null && player.bot.IsDead == false)
        {
            skill = player.playerUI.skill;
            AfterSkill();
        }

        // Releases the player, plays Idle and restores the default camera placement behind and
        // above the character.
        if (IsDone)
        {
            IsDone = false;
            player.Busy = false;
            player.LookAtTarget = false;
           
            player.anim.Play("Idle");
            player.MyCamera.transform.localPosition = new Vector3(0, 3.45f, -3.45f);
            player.MyCamera.transform.localRotation = Quaternion.Euler(25, 0, 0);
        }

        // Destroy takes effect at the end of the frame; stopping coroutines first prevents further
        // hits on the bot.
        if (player.IsDead)
        {
            StopAllCoroutines();
            Destroy(this);
        }

        // A respawn is routed through IsDone; since this check runs after the IsDone block, the
        // reset happens on the following frame.
        if(player.playerUI.Respownbool)
        {
            player.playerUI.Respownbool = false;
            IsDone = true;
        }
    }

    /// <summary>
    /// Consumes the request and locks the player before starting the coroutine by name, so skill
    /// must be one of S0 to S3, which also name the animation states.
    /// </summary>
    void AfterSkill()
    {
        player.playerUI.skill = "null";
        player.Busy = true;

        player.anim.Play(skill);
        player.LookAtTarget = true;

        StartCoroutine(skill);
    }



    /// <summary>
    /// Same five hits 0.7 seconds apart as the online S0, with the bonus bound widening from S0/5
    /// to S0/1, but with no cooldown check.
    /// </summary>
    IEnumerator S0()
    {
            GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/GokuBlackRose/Skills/Prefabes/S0");
            GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
            Effectobj.transform.SetParent(transform, false);
            Effectobj.GetComponent<Target>().target = player.Target;
            yield return new WaitForSeconds(0.7f);
            // A result of zero or less is replaced by a random whole number from 0 to 7999 before
            // MinusHP applies it.
            Damage = skills.S0 + Random.Range(1, skills.S0 / 5) - playerData.DEF;
            if (Damage <= 0)
                Damage = Random.Range(0, 8000);
            MinusHP();
            yield return new WaitForSeconds(0.7f);
            Damage = skills.S0 + Random.Range(1, skills.S0 / 4) - playerData.DEF;
            if (Damage <= 0)
                Damage = Random.Range(0, 8000);
            MinusHP();
            yield return new WaitForSeconds(0.7f);
            Damage = skills.S0 + Random.Range(1, skills.S0 / 3) - playerData.DEF;
            if (Damage <= 0)
                Damage = Random.Range(0, 8000);
            MinusHP();
            yield return new WaitForSeconds(0.7f);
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

    /// <summary>
    /// One hit after 4.5 seconds with a bonus up to the full S1 value.
    /// </summary>
    IEnumerator S1()
    {
            GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/GokuBlackRose/Skills/Prefabes/S1/S1");
            GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
            Effectobj.transform.SetParent(transform, false);
            Effectobj.GetComponent<Target>().target = player.Target;

            yield return new WaitForSeconds(4.5f);
            Damage = skills.S1 + Random.Range(1, skills.S1) - playerData.DEF;
            if (Damage <= 0)
                Damage = Random.Range(0, 8000);
            MinusHP(); 
            yield return new WaitForSeconds(0.5f);
            IsDone = true;
    }

    /// <summary>
    /// Four hits at 2.5, 6, 9.5 and 13 seconds; the bonus bound widens from S2/4 to S2/1, so for S2
    /// at 100 and DEF at 30 the first hit gives 71 to about 95 and the last 71 to about 170.
    /// </summary>
    IEnumerator S2()
    {
            GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/GokuBlackRose/Skills/Prefabes/S2");
            GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
            Effectobj.transform.SetParent(transform, false);
            Effectobj.GetComponent<Target>().target = player.Target;

            yield return new WaitForSeconds(2.5f);
            Damage = skills.S2 + Random.Range(1, skills.S2 / 4) - playerData.DEF;
            if (Damage <= 0)
                Damage = Random.Range(0, 8000);
            MinusHP();

            yield return new WaitForSeconds(3.5f);
            Damage = skills.S2 + Random.Range(1, skills.S2 / 3) - playerData.DEF;
            if (Damage <= 0)
                Damage = Random.Range(0, 8000);
            MinusHP();

            yield return new WaitForSeconds(3.5f);
            Damage = skills.S2 + Random.Range(1, skills.S2 / 2) - playerData.DEF;
            if (Damage <= 0)
                Damage = Random.Range(0, 8000);
            MinusHP();

            yield return new WaitForSeconds(3.5f);
            Damage = skills.S2 + Random.Range(1, skills.S2 / 1) - playerData.DEF;
            if (Damage <= 0)
                Damage = Random.Range(0, 8000);
            MinusHP();


            yield return new WaitForSeconds(0.5f);
            IsDone = true;


    }

    /// <summary>
    /// One hit after 7 seconds with a bonus up to twice S3.
    /// </summary>
    IEnumerator S3()
    {
            GameObject EffectPrefabe = Resources.Load<GameObject>("Characters/GokuBlackRose/Skills/Prefabes/S3/S3");
            GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
            Effectobj.transform.SetParent(transform, false);
            Effectobj.GetComponent<Target>().target = player.Target;

            yield return new WaitForSeconds(7f);
            Damage = skills.S3 + Random.Range(1, skills.S3 * 2) - playerData.DEF;
            if (Damage <= 0)
                Damage = Random.Range(0, 8000);
            MinusHP();
            yield return new WaitForSeconds(0.5f);
            IsDone = true;
    }






    /// <summary>
    /// Subtracts Damage from the bot's SkillsOffline HP and shows it as a "-" text under the bot's
    /// canvas. With no bot, StopAllCoroutines also stops the skill coroutine that called this, so
    /// it does not resume after its next yield, and IsDone ends the skill.
    /// </summary>
    void MinusHP()
    {
        if(player.bot != null)
        {
            player.bot.GetComponent<SkillsOffline>().HP -= Damage;
            GameObject DMGText = Resources.Load<GameObject>("InGame/Player/DMG Text");
            GameObject _DMGText = Instantiate(DMGText, DMGText.transform.position, DMGText.transform.rotation);
            _DMGText.transform.SetParent(player.bot.playerCanvas.gameObject.transform, false);
            _DMGText.GetComponent<Text>().text = "-" + Damage;
        }
        else
        {
            StopAllCoroutines();
            IsDone = true;
        }
    }


}
