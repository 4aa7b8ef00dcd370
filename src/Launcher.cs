/*
 * Logs the player in under a name: Login saves it to PlayerPrefs and PlayerData, sets
 * GameController's state to Waiting and destroys this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class Launcher : MonoBehaviour
{
    public InputField NameField;

    private GameController GC;
    private PlayerData playerData;

    private void Start()
    {
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        playerData = GC.GetComponent<PlayerData>();

        // A saved name fills the field and logs in at once.
        if (PlayerPrefs.GetString("Name").Length > 0)
        {
            NameField.text = PlayerPrefs.GetString("Name");
            Login();
        }
    }

    public void Login()
    {
        if (NameField.text != "")
        {
            PlayerPrefs.SetString("Name", NameField.text);
            playerData.Name = NameField.text;
            GC.state = "Waiting";
            Destroy(gameObject);
        }
    }
}
