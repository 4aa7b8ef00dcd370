/*
 * Moves the assigned player to this object's starting position on each enable, or to a fixed point
 * while child renderers are briefly disabled.
 */
using UnityEngine;

public class Teleport : MonoBehaviour {
	public GameObject player;
	private Vector3 startPos;
	
	// Use this for initialization
	void Awake () {
		// Awake runs before OnEnable, so this position is already set the first time the object is
		// enabled.
		startPos = transform.position;
	}
	
	void OnEnable () {
		player.transform.position = startPos;
	}
	public void CustomTeleport(){
		Renderer[] list = GetComponentsInChildren<Renderer>();
		foreach(Renderer component in list){
			component.enabled = false;
		}
		player.transform.position = new Vector3(0.0f,0.0f,12.5f);
		foreach(Renderer component in list){
			component.enabled = true;
		}
	}
}
