/*
 * Fetches a player's profile by TargetName and TargetID when Set is called and shows it in
 * PlayerInfoUI. Set caches GameController, Servers and PlayerData on first use, then starts
 * GetData, which reads each value from the reply by its label through GameController.bring.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfo : MonoBehaviour
{
    public string TargetName;
    public string TargetID;

    public GameObject PlayerInfoUI;
    public Image Avatar;
    public Text NameText;
    public Text LevelText;
    public Text VIPText;
    public Text VictoryText;
    public Text LossText;
    public Text KilledText;

    private GameController GC;
    private Servers servers;
    private PlayerData playerData;

    public void Set()
    {
        if (GC == null)
        {
            GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
            servers = GC.GetComponent<Servers>();
            playerData = GC.GetComponent<PlayerData>();
        }
        StartCoroutine(GetData());
    }

    IEnumerator GetData()
    {
        WWWForm form = new WWWForm();
        form.AddField("serverPassword", "****");
        form.AddField("Name", TargetName);
        form.AddField("ID", TargetID);

        WWW www = new WWW(servers.server + "/game/Sys/PlayerData.php", form);
        yield return www;

        // Any other reply is printed, and the panel is left hidden or as it was.
        if (www.text.Contains("data is : "))
        {
            string playCharacter = GC.bring(www.text, "PlayCharacter:");
            int chargeCount;
            int.TryParse(GC.bring(www.text, "ChargeCount:"), out chargeCount);
            // vip climbs while chargeCount reaches VipLevels[vip + 1], stopping at the first unmet
            // threshold or at 9, so VipLevels needs ten entries; with 10, 50 and 100 at indexes 1
            // to 3, 60 charges gives VIP 2.
            int vip = 0;
            while (vip < 9 && chargeCount >= playerData.VipLevels[vip + 1])
            {
                vip++;
            }

            NameText.text = GC.bring(www.text, "Name:");
            LevelText.text = GC.bring(www.text, "Lvl:");
            Avatar.sprite = Resources.Load<Sprite>("Characters/" + playCharacter + "/" + playCharacter);
            VIPText.text = "VIP " + vip;
            VictoryText.text = GC.bring(www.text, "Victory:");
            LossText.text = GC.bring(www.text, "Loss:");
            KilledText.text = GC.bring(www.text, "Killed:");
            PlayerInfoUI.SetActive(true);
        }
        else
        {
            print(www.text);
        }
    }

    public void Close()
    {
        PlayerInfoUI.SetActive(false);
    }
}
