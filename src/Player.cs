/*
 * Drives the online player character from joystick, mouse-drag and server data. Start must run
 * first: it finds the scene controllers by tag, attaches a sound object and finds the child
 * camera. Each FixedUpdate then copies HP, skill values and State from the server record at index
 * i. Each Update turns input into rotation, movement and animation, and HP at or below zero or a
 * "Dead" State starts the death coroutine. Trigger callbacks pick otherPlayer as the target.
 * playerUI is not assigned in this class, so it must be set from outside before Update runs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Player : MonoBehaviour {
	public string Name;
	public string Doing = "Idle";
	public string NewDoing;
	public string State;
	/// <summary>
	/// Index into serverData.list that selects this player's record; every value in Data is read
	/// from that one entry.
	/// </summary>
	public int i;

	public int Blood = 5;
	public float HP = 999;
	/// <summary>
	/// Filled only while it is still 0, so it keeps the first HP read. Example: a first record with
	/// HP:120 gives FullHP 120, which stays while HP falls.
	/// </summary>
	public float FullHP;
	public float S0, S1, S2, S3;

    public bool LookAtTarget;
	public bool IsDead;
    
	public CharacterController controller;
	public Skills skills;

	public GameObject MyCamera;
    public Transform CameraPosition;
    Vector3 mouseOrigin;	// Position of cursor when mouse dragging starts
    public bool isRotating;	// Is the camera being rotated?

	public Animator anim;
	public bool Busy;

	public GameController GC;
	public Servers servers;
    public PlayerData playerData;
	public InGame inGame;
	public ServerData serverData;
	public PlayerUI playerUI;
    public PlayerSounds playerSounds;
    public PlayerCanvas playerCanvas;

    /// <summary>
    /// One-shot flag so the bloom component is added to the camera at most once.
    /// </summary>
    bool SetCameraQuality;
	Vector3 moveDirection = Vector3.zero;
    public GameObject Target;

	public OtherPlayer otherPlayer;

	void Start () {
		GC = GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag ("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
		inGame = GameObject.FindGameObjectWithTag ("InGame").GetComponent<InGame> ();
		serverData = GameObject.FindGameObjectWithTag ("InGame").GetComponent<ServerData> ();

		controller = GetComponent<CharacterController> ();
		anim = GetComponent<Animator> ();

        // The prefab is loaded from Resources and parented with worldPositionStays false, so it
        // keeps its prefab offsets relative to the player; Move switches its Run source on and
        // off.
        GameObject PlayerSoundsPrefab = Resources.Load<GameObject>("InGame/Player/PlayerSounds");
        GameObject PlayerSoundsPrefabGO = Instantiate(PlayerSoundsPrefab, PlayerSoundsPrefab.transform.position, PlayerSoundsPrefab.transform.rotation);
        PlayerSoundsPrefabGO.transform.SetParent(transform, false);
        playerSounds = PlayerSoundsPrefabGO.GetComponent<PlayerSounds>();
        
		// The array also holds this object's own transform. The loop stops at the first child
		// named "Camera" and copies its local pose into CameraPosition, which must already be
		// assigned.
		Transform[] allChildren = GetComponentsInChildren<Transform>(); 
		foreach (Transform child in allChildren) {
            if(child.gameObject.name == "Camera"){
                MyCamera = child.gameObject;
                CameraPosition.localPosition = MyCamera.transform.localPosition;
                CameraPosition.localRotation = MyCamera.transform.localRotation;
                break;
            }
        }
    }
	void Update () {
        if(!SetCameraQuality && MyCamera != null){
            SetCameraQuality = true;
            // PlayerPrefs.GetString returns its default when the key was never saved, and that
            // also counts as not "Low", so bloom is added.
            if(PlayerPrefs.GetString("Quality") != "Low") {
                MyCamera.AddComponent<Slashes_MobileBloom>();
                print("done 1");
            }
        }
        // HP is overwritten by Data every physics step, so a server value of 0 or less also
        // reaches this check.
        if(HP <= 0 && !IsDead) {
			StartCoroutine(Dead());
		}
		if(LookAtTarget) {
			var lookPos = Target.transform.position - transform.position;
			var rotation = Quaternion.LookRotation(lookPos);
			// A fixed factor of 0.5 closes half the remaining angle each frame, so the turn speed
			// depends on frame rate. Example: 90° off becomes 45°, then 22.5°.
			transform.rotation = Quaternion.Lerp(transform.rotation, rotation, 0.5f);
		}
		// Horizontal joystick input both yaws the body by 5° per frame at full tilt and, in Move,
		// strafes it.
		transform.Rotate(0f, playerUI.joystick.Horizontal * 5, 0f);
        // A drag only starts when the joystick is centred, so touching the stick does not also
        // start a camera drag.
        if(playerUI.joystick.Horizontal == 0 && playerUI.joystick.Vertical == 0 && Input.GetMouseButtonDown(0)) {
            mouseOrigin = Input.mousePosition;
            isRotating = true;
        }
        // If we let go of the left mouse button, end rotation
        if(!Input.GetMouseButton(0)){
            isRotating = false;
        }
        // If the camera is rotating, rotate the camera based on the intial mouse
        // position and the current mouse position
        if(isRotating)
        {
            // mouseOrigin is not moved during the drag, so the body keeps turning every frame
            // while the pointer stays away from where it started. Example: an offset of 0.1 of the
            // screen width turns the body 0.1 × 150 = 15° per frame.
            Vector3 pos = Camera.main.ScreenToViewportPoint(Input.mousePosition - mouseOrigin);
            transform.RotateAround(transform.position, Vector3.up, pos.x * 5 * 30);
        }
		Move();
        playerUI.LastPlayerState = State;
	}

    /// <summary>
    /// Server values are refreshed at the physics rate, independent of frame rate.
    /// </summary>
    void FixedUpdate () {
        Data ();
    }

    public void Data () {
        if(gameObject.name != Name) {
            gameObject.name = Name;
        }
        // float.Parse throws if a field's text is not a number, and it uses the current culture's
        // number format.
        NewDoing = GC.bring (serverData.list [i], "Doing:");
        if(FullHP == 0)
            FullHP = float.Parse (GC.bring (serverData.list [i], "HP:"));
        HP = float.Parse(GC.bring (serverData.list [i], "HP:"));
        S0 = float.Parse (GC.bring (serverData.list [i], "S0:"));
        S1 = float.Parse (GC.bring (serverData.list [i], "S1:"));
        S2 = float.Parse (GC.bring (serverData.list [i], "S2:"));
        S3 = float.Parse (GC.bring (serverData.list [i], "S3:"));
        State = GC.bring (serverData.list [i], "State:");
        // Data runs on every FixedUpdate; Dead sets IsDead at once, so the death sequence starts once.
        if(State == "Dead" && !IsDead) {
            StartCoroutine(Dead());
        }
    }

	public void Move () {
        // Direction is rebuilt only on the ground; in the air the last horizontal velocity is kept
        // while gravity builds up. The rebuilt vector has y = 0, which resets the fall.
        if(controller.isGrounded) {
			moveDirection = new Vector3(playerUI.joystick.Horizontal, 0, playerUI.joystick.Vertical);
			moveDirection = transform.TransformDirection(moveDirection);
			moveDirection *= 1f;
		}
		// Gravity adds 50 units/s² each frame. Example: after 0.5 s in the air the vertical speed
		// is −25.
		moveDirection.y -= 50 * Time.deltaTime;
		controller.Move(moveDirection * Time.deltaTime);
		// Busy stops this from choosing a clip, so the "Dead" clip is not replaced.
		if(!Busy) {
			if (playerUI.joystick.Vertical == 0 && playerUI.joystick.Horizontal == 0) {
				Doing = "Idle";
				anim.Play (Doing);
            }else if(playerUI.joystick.Vertical < 0 && playerUI.joystick.Horizontal > 0.8f) {
				Doing = "RunRight";
				anim.Play (Doing);
			}else if(playerUI.joystick.Vertical < 0 && playerUI.joystick.Horizontal < -0.8f) {
                Doing = "RunLeft";
                anim.Play(Doing);

            }else if(playerUI.joystick.Vertical < 0 ) {
                Doing = "RunBack";
                anim.Play(Doing);
            }else if(playerUI.joystick.Vertical > 0 ) {
                Doing = "RunForward";
                anim.Play(Doing);
            }
        }
        // This also runs while Busy, so the run sound follows whatever Doing last held.
        if(Doing.Contains("Run")){
            playerSounds.Run.gameObject.SetActive(true);
        }else{
            playerSounds.Run.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Deletes the children whose names contain S0–S3 and blocks further input and animation
    /// changes. After one second it shows game over, then removes the sound object and this
    /// component only; the GameObject itself stays.
    /// </summary>
    public IEnumerator Dead () {
        Transform[] allChildren = GetComponentsInChildren<Transform>();
        foreach (Transform child in allChildren){
            if (child.gameObject.name.Contains ("S0") || child.gameObject.name.Contains ("S1") || child.gameObject.name.Contains ("S2") || child.gameObject.name.Contains ("S3")){
                Destroy(child.gameObject);
            }
        }
        // Set before the first yield, so it is true as soon as StartCoroutine returns.
        IsDead = true;
        Busy = true;
        anim.Play("Dead");
        yield return new WaitForSeconds(1.0f);
        playerUI.GameOver();
        Destroy(playerSounds.gameObject);
        Destroy(this);
    }

	void OnTriggerStay(Collider other) {
        if (other.tag == "RespawnArea"){
            // Random.Range with ints excludes the upper bound, so the index is 0–18;
            // playerPositions needs at least 19 entries.
            random = Random.Range(0, 19);
            gameObject.transform.position = inGame.inGameEnv.playerPositions[random].transform.position;
        }

        // Only living other players become targets, and only while not Busy. With a party set
        // (anything but the text "null"), members of the same party are skipped.
        if(other.GetComponent<OtherPlayer>() != null && other.GetComponent<OtherPlayer>().IsDead == false && Busy == false) {
			if(playerData.Party != "null"){
				if(other.GetComponent<OtherPlayer>().Party != playerData.Party){
					otherPlayer = other.GetComponent<OtherPlayer>();
					playerUI.TargetActive = true;
				}
			}else{
				otherPlayer = other.GetComponent<OtherPlayer>();
                if (playerUI != null) {
					playerUI.TargetActive = true;
				}
			}

        }
	}
    void OnTriggerExit(Collider other) {
        // Leaving any living player clears the target, even if it was not the current otherPlayer.
        if (other.GetComponent<OtherPlayer>() != null && other.GetComponent<OtherPlayer>().IsDead == false && Busy == false) {
            otherPlayer = null;
            if (playerUI != null) {
                playerUI.TargetActive = false;
            }
        }
    }
    int random;
}
