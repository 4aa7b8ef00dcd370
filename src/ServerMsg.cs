/*
 * Formats one server chat line, putting the sender first for the player's own messages and last
 * for everyone else's.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerMsg : MonoBehaviour 
{
    public string MyName;
    public string Messege;
    public string Sender;
    public Text MessegeText;

    void Start()
    {
        if (Sender == MyName)
        {
            MessegeText.text = Sender + " : " + Messege;
        }
        else
        {
            MessegeText.text = Messege + " : " + Sender;
        }
    }
}
