/*
 * Lets the player pick a place and difficulty for offline play and then starts it. Options fills
 * the choice arrays and resets both indices to 0, and the Next and Back methods step the indices
 * within the array bounds. Update shows the current choice in the language stored under the
 * Language key, and PlayOffline spawns an OfflineModeController with the chosen keys.
 */
using UnityEngine;
using UnityEngine.UI;

public class OfflineMode : MonoBehaviour
{
    public GameObject OptionUI;

    private int CurrentPlace;
    private int CurrentDifficulty;
    public  Text PlaceText;
    public  Text DifficultyText;

    /// <summary>
    /// One place and three difficulties; the arrays hold nulls until Options runs, so Update
    /// matches nothing before that.
    /// </summary>
    private string[] places = new string[1];
    private string[] difficulty = new string[3];

    private GameController GC;
    private Servers servers;
    private PlayerData playerData;

    private OfflineModeController controller;

    private void Start()
    {
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
    }

    public void Options()
    {
        Place();
        Difficulty();
        OptionUI.SetActive(true);
    }

    public void CloseOptions()
    {
        OptionUI.SetActive(false);
    }

    private void Place()
    {
        CurrentPlace = 0;
        places[0] = "Floating Island";
    }

    public void NextPlace()
    {
        // With a single place, the index stays at 0.
        if (CurrentPlace < places.Length - 1)
        {
            CurrentPlace++;
        }
    }

    public void BackPlace()
    {
        if (CurrentPlace > 0)
        {
            CurrentPlace--;
        }
    }

    private void Difficulty()
    {
        CurrentDifficulty = 0;
        difficulty[0] = "Easy";
        difficulty[1] = "Medium";
        difficulty[2] = "Hard";
    }

    public void NextDifficulty()
    {
        // The index is clamped to 0..2, so from Hard, Next does nothing.
        if (CurrentDifficulty < difficulty.Length - 1)
        {
            CurrentDifficulty++;
        }
    }

    public void BackDifficulty()
    {
        if (CurrentDifficulty > 0)
        {
            CurrentDifficulty--;
        }
    }

    private void Update()
    {
        //Place
        if (places[CurrentPlace] == "Floating Island")
        {
            // Only the EG and US values set the label; any other language leaves the previous
            // text.
            if (PlayerPrefs.GetString("Language") == "EG")
            {
                PlaceText.text = "الجزيرة العائمة";
            }
            else
            if (PlayerPrefs.GetString("Language") == "US")
            {
                PlaceText.text = "Floating Island";
            }
        }

        //Difficulty
        if (difficulty[CurrentDifficulty] == "Hard")
        {
            if (PlayerPrefs.GetString("Language") == "EG")
            {
                DifficultyText.text = "صعب";
            }
            else
            if (PlayerPrefs.GetString("Language") == "US")
            {
                DifficultyText.text = "Hard";
            }
        }
        else
        if (difficulty[CurrentDifficulty] == "Medium")
        {
            if (PlayerPrefs.GetString("Language") == "EG")
            {
                DifficultyText.text = "متوسط";
            }
            else
            if (PlayerPrefs.GetString("Language") == "US")
            {
                DifficultyText.text = "Medium";
            }
        }

        // Easy uses a separate if rather than continuing the else chain; each key still matches at
        // most one branch.
        if (difficulty[CurrentDifficulty] == "Easy")
        {
            if (PlayerPrefs.GetString("Language") == "EG")
            {
                DifficultyText.text = "سهل";
            }
            else
            if (PlayerPrefs.GetString("Language") == "US")
            {
                DifficultyText.text = "Easy";
            }
        }
    }
    
    public void PlayOffline()
    {
        GC.LoadingScreen.SetActive(true);
        // Shows the loading screen first; the spawned controller is parented under GC.UIP with its
        // local values kept.
        GameObject OfflineMode = Resources.Load<GameObject>("InGame/OfflineMode/OfflineModeController");
        GameObject _OfflineMode = Instantiate(OfflineMode, OfflineMode.transform.position, OfflineMode.transform.rotation);
        _OfflineMode.transform.SetParent(GC.UIP, false);
        controller = _OfflineMode.GetComponent<OfflineModeController>();
        // The English keys stored in the arrays are passed, not the displayed translation, and Set
        // is called only after both are assigned.
        controller.Place = places[CurrentPlace];
        controller.Difficulty = difficulty[CurrentDifficulty];
        controller.Set();
    }
}
