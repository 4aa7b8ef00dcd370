/*
 * Asks the server to raise the player's level and, on a reply containing done, has GameController
 * show a notice in the saved language; UPLEVEL records the level it saw and clears sending.
 */
using System.Collections;
using UnityEngine;

public class UpLevel : MonoBehaviour
{
    private GameController GC;
    private Servers servers;
    private PlayerData playerData;

    private bool sending;
    /// <summary>
    /// -1 matches no level, so the first call is never blocked.
    /// </summary>
    private int upgradedLvl = -1;

    private void Start()
    {
        GC = GetComponent<GameController>();
        servers = GetComponent<Servers>();
        playerData = GetComponent<PlayerData>();
    }

    public void To_WWW()
    {
        // One request at a time, and none again until PlayerData brings the new level.
        if (!sending && playerData.Lvl != upgradedLvl)
        {
            sending = true;
            StartCoroutine(UPLEVEL());
        }
    }

    IEnumerator UPLEVEL()
    {
        WWWForm form = new WWWForm();
        form.AddField("serverPassword", "****");
        form.AddField("ID", playerData.ID);

        WWW www = new WWW(servers.server + "/game/Sys/UpLevel.php", form);
        yield return www;

        if (www.text.Contains("done"))
        {
            upgradedLvl = playerData.Lvl;
            // With a Language other than EG or US, NoticeMessege keeps its previous value.
            if (PlayerPrefs.GetString("Language") == "EG")
            {
                GC.NoticeMessege = "تم رفع المستوى";
            }
            else if (PlayerPrefs.GetString("Language") == "US")
            {
                GC.NoticeMessege = "Level Up";
            }
            GC.UpLevelNotice();
        }
        else
        {
            print(www.error);
        }
        // sending is cleared whatever the reply, so a failed request can be retried.
        sending = false;
    }
}
