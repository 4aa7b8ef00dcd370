/*
 * Keeps a world-space canvas turned toward the player's camera. It finds the Player-tagged object
 * and its child camera the first frames they are missing, assigns that camera to the Canvas, then
 * points the transform at it every frame.
 */
using UnityEngine;
using UnityEngine.UI;


public class PlayerCanvas : MonoBehaviour {
    public GameObject PLAYER;
    public Camera camera;
    public Text Name;

	void Start () {
		
	}
	
    void Update () {
        if(PLAYER == null) {
            PLAYER = GameObject.FindGameObjectWithTag("Player");
        }
        
        if(camera == null){
            // There is no break, so if several children are named "Camera", the last one wins.
            Transform[] allChildren = PLAYER.GetComponentsInChildren<Transform>(); 
            foreach (Transform child in allChildren) {
                if(child.gameObject.name == "Camera") {
                    camera = child.GetComponent<Camera>();
                }
            }
        }
        if(GetComponent<Canvas>().worldCamera == null) {
            GetComponent<Canvas>().worldCamera = camera;
        }
        transform.LookAt (GetComponent<Canvas>().worldCamera.gameObject.transform);
	}

}
