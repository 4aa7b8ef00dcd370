/*
 * Shows one chat message with its sender, avatar and VIP icon, and five seconds after creation
 * removes itself if another MSG object holds the same sender and text at a higher list index;
 * clicking opens the sender's player info.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessegeInfo : MonoBehaviour 
{

    public string MyName;
    public string Messege;
    public string Sender;
    public string PlayCharacter;
    public int VIP;
    public int i;

    public Text MessegeText;
    public Image Avatar;
    public GameObject VIPICon;
    public OutGame outGame;

    GameObject[] allMsg;

    float timer = 0;

    bool checkDestroy;

    void Start () 
    {
        // Own messages read "sender : text" and others read "text : sender".
        if(Sender == MyName)
        {
            MessegeText.text = Sender + " : " + Messege;
        }
        else
        {
            MessegeText.text = Messege + " : " + Sender;
        }
        Avatar.sprite = Resources.Load<Sprite>("Characters/" + PlayCharacter + "/" + PlayCharacter);
        if (VIP > 0)
        {
            VIPICon.SetActive(true);
        }
        else
        {
            VIPICon.SetActive(false);
        }
	}

    void Update()
    {
        if(checkDestroy == false)
        {
            // The check runs once, so copies spawned later are never compared again by this
            // object.
            if(timer > 5)
            {
                checkDestroy = true;
                allMsg = GameObject.FindGameObjectsWithTag("MSG");

                for(int i = 0; i <= allMsg.Length - 1; i ++)
                {
                    // The null test skips MSG-tagged objects without this component; with copies
                    // at indices 2 and 5, the one at 2 is destroyed and 5 stays.
                    if(allMsg[i].GetComponent<MessegeInfo>() != null && allMsg[i].GetComponent<MessegeInfo>().Messege == Messege && allMsg[i].GetComponent<MessegeInfo>().Sender == Sender && allMsg[i].GetComponent<MessegeInfo>().i > this.i)
                    {
                        Destroy(this.gameObject);
                    }
                }
            }
            else
            {
                timer += Time.deltaTime;
            }
        }
    }

    public void GetPlayerInfo()
    {
        outGame.GC.Click.Play();
        outGame.GetComponent<PlayerInfo>().TargetName = Sender;
        // Lookup is by name only; the string "null" is passed as the ID.
        outGame.GetComponent<PlayerInfo>().TargetID = "null";
        outGame.GetComponent<PlayerInfo>().Set();
    }
}
