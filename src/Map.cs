/*
 * Drives the leave-match confirmation panel: ToSureOut shows it, NoTSureOut hides it, and SureOut
 * ends the match. SureOut works through PlayerUI when an InGame-tagged object exists, or through
 * the offline controller's PlayerUI when that controller is present.
 */
using UnityEngine;

public class Map : MonoBehaviour
{
    public GameController GC;
    public Servers servers;
    public PlayerData playerData;
    public InGame inGame;
    public PlayerUI playerUI;
    public OfflineModeController offlineModeController;

    public GameObject sureOut;

    private void Start()
    {
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
        inGame = GameObject.FindGameObjectWithTag("InGame").GetComponent<InGame>();
    }

    public void ToSureOut()
    {
        sureOut.SetActive(true);
    }

    public void SureOut()
    {
        // The lookups repeat on every call and overwrite the fields only when found, so otherwise
        // a reference from an earlier call is kept.
        if (GameObject.FindGameObjectWithTag("InGame") != null)
        {
            playerUI = GameObject.FindGameObjectWithTag("InGame").GetComponent<PlayerUI>();
        }
        if (GameObject.FindGameObjectWithTag("OfflineModeController") != null)
        {
            offlineModeController = GameObject.FindGameObjectWithTag("OfflineModeController").GetComponent<OfflineModeController>();
        }
        if (playerUI != null)
        {
            playerUI.Out();
        }
        // If both objects exist, both branches run; only this offline path closes the panel.
        if (offlineModeController != null)
        {
            offlineModeController.playerUI.GameOverVoid();
            NoTSureOut();
        }
    }

    public void NoTSureOut()
    {
        sureOut.SetActive(false);
    }
}
