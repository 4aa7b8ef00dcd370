/*
 * On start, finds the tagged GameController and hides its loading screen.
 */
using UnityEngine;

public class OutGame : MonoBehaviour
{
    public GameObject Environment;
    public GameController GC;

    private void Start()
    {
        GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        GC.LoadingScreen.SetActive(false);
    }
}
