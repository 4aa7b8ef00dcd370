/*
 * Offline counterpart of Skills, used for both the human player and bots. Set must be called first
 * to fetch GameController, Servers, PlayerData and the OfflineModeController. Update then derives
 * stats once and adds the component named by PlayCharacter plus an Offline or OfflineBot suffix.
 * In Bot mode it also picks a random skill each frame and handles death.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillsOffline : MonoBehaviour
{
    //For All
    public string CS;
    public string PlayCharacter;
    public bool IsDone;
    public float ATK;
    public float HP;
    public float FullHP;
    public float DEF;
    public float S0;
    public float S1;
    public float S2;
    public float S3;
    public bool Updatekilled;
    public int S0Lvl;
    public int S1Lvl;
    public int S2Lvl;
    public int S3Lvl;
    public int CharacterLvl;
    public int randomSkill;
    public int power;

    //Private
    private GameController GC;
    private Servers servers;
    private PlayerData playerData;
    private OfflineModeController offlineModeController;

    //Skills
    public string skill = "null";
    /// <summary>
    /// Any non-empty value other than "Player", including this initial "null", takes the bot branch
    /// in Update.
    /// </summary>
    public string Mode = "null";

    public void Set()
    {
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
        offlineModeController = GameObject.FindGameObjectWithTag("OfflineModeController").GetComponent<OfflineModeController>();
    }

    private void Update()
    {
        if (!IsDone)
        {
            if (Mode != string.Empty)
            {
                if (Mode == "Player")
                {
                    PlayCharacter = GetComponent<PlayerOffline>().PlayCharacter;
                    CS = PlayCharacter + "Offline";
                    //New Stats
                    S0 = playerData.ATK + (playerData.CharacterLvl * playerData.S0 * 5);
                    S1 = playerData.ATK + (playerData.CharacterLvl* playerData.S1 * 7);
                    S2 = playerData.ATK + (playerData.CharacterLvl* playerData.S2 * 8);
                    S3 = playerData.ATK + (playerData.CharacterLvl* playerData.S3 * 10);
                }
                else
                {
                    PlayCharacter = GetComponent<Bot>().PlayCharacter;
                    CS = PlayCharacter + "OfflineBot";
                    //Random Stats
                    if (offlineModeController.Difficulty == "Easy")
                    {
                        // The integer Range excludes the maximum. Easy gives levels 1–9, power
                        // 1–49 and skill levels 1–2; Medium gives 10–49, 50–999 and 3–6; Hard
                        // gives 50–254, 1000–11999 and 7–9.
                        CharacterLvl = UnityEngine.Random.Range(1, 10);
                        power = UnityEngine.Random.Range(1, 50);
                        S0Lvl = UnityEngine.Random.Range(1, 3);
                        S1Lvl = UnityEngine.Random.Range(1, 3);
                        S2Lvl = UnityEngine.Random.Range(1, 3);
                        S3Lvl = UnityEngine.Random.Range(1, 3);
                    }
                    else
                    if (offlineModeController.Difficulty == "Medium")
                    {
                        CharacterLvl = UnityEngine.Random.Range(10, 50);
                        power = UnityEngine.Random.Range(50, 1000);
                        S0Lvl = UnityEngine.Random.Range(3, 7);
                        S1Lvl = UnityEngine.Random.Range(3, 7);
                        S2Lvl = UnityEngine.Random.Range(3, 7);
                        S3Lvl = UnityEngine.Random.Range(3, 7);
                    }
                    else
                    if (offlineModeController.Difficulty == "Hard")
                    {
                        CharacterLvl = UnityEngine.Random.Range(50, 255);
                        power = UnityEngine.Random.Range(1000, 12000);
                        S0Lvl = UnityEngine.Random.Range(7, 10);
                        S1Lvl = UnityEngine.Random.Range(7, 10);
                        S2Lvl = UnityEngine.Random.Range(7, 10);
                        S3Lvl = UnityEngine.Random.Range(7, 10);
                    }
                    // An unrecognized Difficulty leaves the rolls at their previous values, zero
                    // at first, giving ATK 2838.
                    ATK = power + 2838;
                    DEF = ATK / 3;
                    HP = ATK * 20;
                    FullHP = HP;
                    //New Skills
                    S0 = ATK + (CharacterLvl* S0Lvl * 5);
                    S1 = ATK + (CharacterLvl * S1Lvl * 7);
                    S2 = ATK + (CharacterLvl* S2Lvl * 8);
                    S3 = ATK + (CharacterLvl * S3Lvl * 10);
                }
            }

            // Both branches add a suffix, so CS is never empty here; stats are computed once, and
            // the component is added in the same frame.
            if (CS != "null" && CS != string.Empty && CS != null)
            {
                gameObject.AddComponent(System.Type.GetType(CS));
                IsDone = true;
            }
        }

        if (Mode == "Bot")
        {
            // A new skill, S0 to S3, is chosen every frame.
            randomSkill = UnityEngine.Random.Range(0, 4);
            skill = "S" + randomSkill;

            // Killed
            if (HP <= 0)
            {
                // Updatekilled makes the kill counter rise once per bot, while IsDead is set again
                // every frame that HP stays at or below zero.
                if (!Updatekilled)
                {
                    Updatekilled = true;
                    offlineModeController.playerUI.Killed++;
                }
                GetComponent<Bot>().IsDead = true;
            }
        }
    }
}
