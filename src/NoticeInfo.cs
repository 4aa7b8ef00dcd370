/*
 * Destroys its own object DestroyTime seconds after it starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoticeInfo : MonoBehaviour
{
    public float DestroyTime;
    public Text text;

    private void Start()
    {
        Destroy(gameObject, DestroyTime);
    }
}
