/*
 * Polls the server about once a second for the members of the player's party and keeps the reply,
 * split on semicolons, in list.
 */
using System.Collections;
using UnityEngine;

public class Party : MonoBehaviour
{
    public string[] list = new string[0];

    private Servers servers;
    private PlayerData playerData;

    private float syncTimer = 1;

    private void Start()
    {
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
    }

    private void Update()
    {
        syncTimer += Time.deltaTime;
        // "null" means no party; syncTimer starts at 1, so polling begins on the first frame with
        // a party.
        if (syncTimer > 1 && playerData.Party != "null")
        {
            syncTimer = 0;
            StartCoroutine(Sync());
        }
    }

    IEnumerator Sync()
    {
        WWWForm form = new WWWForm();
        form.AddField("serverPassword", "****");
        form.AddField("ID", playerData.Party);

        WWW www = new WWW(servers.server + "/game/OutGame/Party/Members.php", form);
        yield return www;

        // A failed request keeps the old list.
        if (www.error == null)
        {
            list = www.text.Split(';');
        }
    }
}
