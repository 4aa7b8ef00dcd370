/*
 * Attaches the character-specific skill component to a player object and sends damage reports to
 * the server. Update either derives the skill values for the local Player or takes the character
 * name from an OtherPlayer. It then adds, once, the component whose type name equals that
 * character name. MinusHP posts Damage against the local player's opponent and retries every
 * second until the server replies with "done".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Skills : MonoBehaviour
{
    //For All
    public string CS;
    public bool IsDone;
    public float S0;
    public float S1;
    public float S2;
    public float S3;
    public float Damage;
    public string LastKilledName = "null";

    //Private
    private GameController GC;
    private Servers servers;
    private PlayerData playerData;
    public Player player;
    public OtherPlayer otherPlayer;

    //Skills
    public string skill = "null";

    private void Start()
    {
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
    }

    private void Update()
    {
        // Everything below repeats each frame until the character component is added, so the S
        // values stop changing after that.
        if (!IsDone)
        {
            if (player != null)
            {
                CS = playerData.PlayCharacter;
                //New Skills
                S0 = playerData.ATK + (playerData.CharacterLvl * player.S0 * 5);
                // Example: ATK 100, CharacterLvl 3 and player.S1 of 2 give S1 = 100 + 3 * 2 * 7 =
                // 142.
                S1 = playerData.ATK + (playerData.CharacterLvl* player.S1 * 7);
                S2 = playerData.ATK + (playerData.CharacterLvl* player.S2 * 8);
                S3 = playerData.ATK + (playerData.CharacterLvl* player.S3 * 10);
            }
            if (otherPlayer != null)
            {
                CS = otherPlayer.PlayCharacter;
            }

            // The literal "null", an empty string and null all mean no character yet.
            if (CS != "null" && CS != string.Empty && CS != null)
            {
                gameObject.AddComponent(System.Type.GetType(CS));
                IsDone = true;
            }
        }
    }

    public IEnumerator MinusHP()
    {
        WWWForm form = new WWWForm();
        form.AddField("serverPassword", "****");
        form.AddField("SID", GC.SID);
        form.AddField("Name", playerData.Name);
        // Requires both player and player.otherPlayer to be set when this runs.
        form.AddField("Target", player.otherPlayer.Name);
        form.AddField("ATK", Damage + "");
        WWW www = new WWW(servers.server + "/games/OtakuOnline/game/InGame/MinusHP.php", form);
        yield return www;

        if (www.text.Contains("done"))
        {

            //DMG Text
            if (player != null)
            {
                GameObject DMGText = Resources.Load<GameObject>("InGame/Player/DMG Text");
                GameObject _DMGText = Instantiate(DMGText, DMGText.transform.position, DMGText.transform.rotation);
                _DMGText.transform.SetParent(player.otherPlayer.playerCanvas.gameObject.transform, false);
                _DMGText.GetComponent<Text>().text = "-" + Damage;
            }

            //Killed
            if (www.text.Contains("Killed") && LastKilledName != GC.bring(www.text, "Name:"))
            {
                LastKilledName = GC.bring(www.text, "Name:");
                player.playerUI.Killed++;
                if (otherPlayer != null)
                {
                    otherPlayer.IsDead = true;
                }
            }
        }
        else
        {
            // If False
            if (player != null)
            {
                player.playerUI.RespownButton.SetActive(true);
            }
            // On any other reply, a new MinusHP starts after one second and resends the Damage
            // value current at that time.
            yield return new WaitForSeconds(1);
            StartCoroutine(MinusHP());
        }
    }
}
