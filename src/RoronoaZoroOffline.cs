/*
 * Runs the same four skills in offline mode for a PlayerOffline fighting a bot. Update starts a
 * skill when the player UI holds a request and the player, target and bot are ready; AfterSkill
 * then marks the player busy and starts the coroutine named by the request. Each coroutine spawns
 * its effect, rolls damage against PlayerData.DEF at fixed delays and applies it to the bot
 * through MinusHP. It then raises IsDone, which Update turns back into an idle, free player with
 * the camera reset. No cooldown is kept here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoronoaZoroOffline : MonoBehaviour
{
    public string skill;
    public bool IsDone;
    private float Damage;
    GameController GC;
    Servers servers;
    PlayerData playerData;
    OfflineModeController offlineModeController;
    SkillsOffline skills;
    PlayerOffline player;
    // Use this for initialization  
    public void Start()
    {
        // Start needs objects tagged GameController and OfflineModeController in the scene;
        // FindGameObjectWithTag returns null otherwise and the GetComponent call throws.
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
        offlineModeController = GameObject.FindGameObjectWithTag("OfflineModeController").GetComponent<OfflineModeController>();
        skills = GetComponent<SkillsOffline>();
        player = GetComponent<PlayerOffline>();
    }

    // Update is called once per frame
    private void Update()
    {
        // Busy stops a second skill from starting while one runs; AfterSkill sets it and only the
        // IsDone block clears it.
        if (!player.Busy && !player.IsDead && player.playerUI.skill != "null" && player.Target != null && !player.bot.IsDead)
        {
            skill = player.playerUI.skill;
            AfterSkill();
        }
        if (IsDone)
        {
            IsDone = false;
            player.Busy = false;
            player.LookAtTarget = false;
            player.anim.Play("Idle");
            player.MyCamera.transform.localPosition = new Vector3(0, 3.45f, -3.45f);
            player.MyCamera.transform.localRotation = Quaternion.Euler(25f, 0, 0);
        }
        if (player.IsDead)
        {
            StopAllCoroutines();
            Destroy(this);
        }
        // A respawn only raises IsDone, so Busy, facing, animation and camera are reset in the
        // next frame's Update. Skill coroutines already running are not stopped on this path.
        if (player.playerUI.Respownbool)
        {
            player.playerUI.Respownbool = false;
            IsDone = true;
        }
    }

    /// <summary>
    /// Clearing the UI request first makes each request start one skill; StartCoroutine(string)
    /// needs the name to be S0, S1, S2 or S3.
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
    /// Same timing and damage rolls as the online S0, without cooldown or root-motion freezing:
    /// hits at 1, 1.5, 2, 2.5 and 3 seconds, IsDone at 3.5 seconds.
    /// </summary>
    IEnumerator S0()
    {
        GameObject EffectPrefabe = (GameObject)Resources.Load("Characters/RoronoaZoro/Skills/Prefabes/S0");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(this.transform, false);
        yield return new WaitForSeconds(1f);
        // Example: S0 = 100 and DEF = 120 give 100 + [1, 20] − 120, which is at most 0, so the
        // roll is replaced by a random integer from 0 to 7999.
        Damage = skills.S0 + Random.Range(1, skills.S0 / 5f) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        Damage = skills.S0 + Random.Range(1, skills.S0 / 4f) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        Damage = skills.S0 + Random.Range(1, skills.S0 / 3f) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        Damage = skills.S0 + Random.Range(1, skills.S0 / 2f) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        Damage = skills.S0 + Random.Range(1, skills.S0 / 1f) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        IsDone = true;
    }
    /// <summary>
    /// One hit at 2.5 seconds with a bonus of up to 1.5 × S1; IsDone at 3 seconds.
    /// </summary>
    IEnumerator S1()
    {
        GameObject EffectPrefabe = (GameObject)Resources.Load("Characters/RoronoaZoro/Skills/Prefabes/S1");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(this.transform, false);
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
    /// <summary>
    /// Four hits at 0.5-second steps with caps S2/4, S2/3, S2/2 and S2; IsDone at 2.5 seconds.
    /// </summary>
    IEnumerator S2()
    {
        GameObject EffectPrefabe = (GameObject)Resources.Load("Characters/RoronoaZoro/Skills/Prefabes/S2");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(this.transform, false);
        yield return new WaitForSeconds(0.5f);
        Damage = skills.S2 + Random.Range(1, skills.S2 / 4f) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        Damage = skills.S2 + Random.Range(1, skills.S2 / 3f) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        Damage = skills.S2 + Random.Range(1, skills.S2 / 2f) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        Damage = skills.S2 + Random.Range(1f, skills.S2) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);
        IsDone = true;
    }
    /// <summary>
    /// One hit at 3.3 seconds with a bonus of up to 2 × S3; IsDone at 3.8 seconds.
    /// </summary>
    IEnumerator S3()
    {
        GameObject EffectPrefabe = (GameObject)Resources.Load("Characters/RoronoaZoro/Skills/Prefabes/S3");
        GameObject Effectobj = Instantiate(EffectPrefabe, EffectPrefabe.transform.position, EffectPrefabe.transform.rotation);
        Effectobj.transform.SetParent(this.transform, false);
        yield return new WaitForSeconds(3.3f);
        Damage = skills.S3 + Random.Range(1, skills.S3 * 2f) - playerData.DEF;
        if (Damage <= 0)
        {
            Damage = Random.Range(0, 8000);
        }
        MinusHP();
        yield return new WaitForSeconds(0.5f);

        IsDone = true;
    }
    /// <summary>
    /// Subtracts Damage from the bot's SkillsOffline HP and shows it as text under the bot's
    /// canvas, for example "-71.5". If the bot is gone, the whole skill is cut off: coroutines
    /// stop, and IsDone frees the player next frame.
    /// </summary>
    void MinusHP()
    {
        if (player.bot != null)
        {
            player.bot.GetComponent<SkillsOffline>().HP -= Damage;
            GameObject DMGText = (GameObject)Resources.Load("InGame/Player/DMG Text");
            GameObject _DMGText = Instantiate(DMGText, DMGText.transform.position, DMGText.transform.rotation);
            _DMGText.transform.SetParent(player.bot.playerCanvas.gameObject.transform, false);
            _DMGText.GetComponent<UnityEngine.UI.Text>().text = "-" + Damage;
        }
        else
        {
            StopAllCoroutines();
            IsDone = true;
        }

    }
}
