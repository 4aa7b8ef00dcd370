using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offline version of Player. It uses the same joystick, drag, movement and animation logic, with
/// weaker gravity. Targets come from Bot triggers, and death runs once when another component sets
/// IsDead. Start takes playerUI from OfflineModeController and makes the map follow this object, so
/// that controller must exist with the "OfflineModeController" tag.
/// </summary>
public class PlayerOffline : MonoBehaviour {
    public string Doing;
    public string PlayCharacter;

    public bool Busy;
    public bool LookAtTarget;
	public bool IsDead;
    /// <summary>
    /// One-shot guard so Dead runs only once after IsDead turns true.
    /// </summary>
    public bool IsDeadDone;

    public GameObject Target;

    bool SetCameraQuality;
    public GameObject MyCamera;
    public Transform CameraPosition;
    Vector3 mouseOrigin;	// Position of cursor when mouse dragging starts
    public bool isRotating;	// Is the camera being rotated?

    GameController GC;
    Servers servers;
    PlayerData playerData;
    OfflineModeController offlineModeController;
    public PlayerUIOffline playerUI;
    PlayerSounds playerSounds;
    public PlayerCanvas playerCanvas;
    public Bot bot;
    public Animator anim;
    public CharacterController controller;
    Vector3 moveDirection = Vector3.zero;
    
	void Start () {
		GC = GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameController>();
        servers = GameObject.FindGameObjectWithTag ("GameController").GetComponent<Servers>();
        playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
        offlineModeController = GameObject.FindGameObjectWithTag("OfflineModeController").GetComponent<OfflineModeController>();
        // Replaces any value set on the public field with the controller's UI.
        playerUI = offlineModeController.playerUI;
		controller = GetComponent<CharacterController> ();
		anim = GetComponent<Animator> ();
        
        GameObject PlayerSoundsPrefab = Resources.Load<GameObject>("InGame/Player/PlayerSounds");
        GameObject PlayerSoundsPrefabGO = Instantiate(PlayerSoundsPrefab, PlayerSoundsPrefab.transform.position, PlayerSoundsPrefab.transform.rotation);
        PlayerSoundsPrefabGO.transform.SetParent(transform, false);
        playerSounds = PlayerSoundsPrefabGO.GetComponent<PlayerSounds>();

        // Points the map's follow target at this player object.
        offlineModeController.inGameEnv.map.m_Target = gameObject;

		Transform[] allChildren = GetComponentsInChildren<Transform>();
		foreach (Transform child in allChildren) {
		    if(child.gameObject.name == "Camera") {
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
            if(PlayerPrefs.GetString("Quality") != "Low") {
                MyCamera.AddComponent<Slashes_MobileBloom>();
                print("done 1");
            }
        }
        // Refreshed only while a target exists, so after the target is cleared bot still holds the
        // last Bot.
        if(Target != null) {
            bot = Target.GetComponent<Bot>();
        }
        // Unlike Player, this checks Target so it does not dereference a missing target.
        if(LookAtTarget && Target != null) {
            var lookPos = Target.transform.position - transform.position;
            var rotation = Quaternion.LookRotation(lookPos);
            transform.rotation = Quaternion.Lerp(transform.rotation, rotation, 0.5f);
        }
        transform.Rotate(0f, playerUI.joystick.Horizontal * 5, 0f);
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
            Vector3 pos = Camera.main.ScreenToViewportPoint(Input.mousePosition - mouseOrigin);
            transform.RotateAround(transform.position, Vector3.up, pos.x * 5 * 30);
        }
        Move();

        // IsDead is never set in this class. The check runs after Move, so the last frame's
        // movement and animation happen before the "Dead" clip plays.
        if (IsDead && !IsDeadDone){
            IsDeadDone = true;
            Dead();
        } 
	}

	void Move () {
        if(controller.isGrounded) {
			moveDirection = new Vector3(playerUI.joystick.Horizontal, 0, playerUI.joystick.Vertical);
			moveDirection = transform.TransformDirection(moveDirection);
		}
		// Gravity here is 20 units/s². Example: after 0.5 s in the air the vertical speed is −10.
		moveDirection.y -= 20 * Time.deltaTime;
		controller.Move(moveDirection * Time.deltaTime);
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
        if(Doing.Contains("Run")){
            playerSounds.Run.gameObject.SetActive(true);
        }else{
            playerSounds.Run.gameObject.SetActive(false);
        }
    }
    int random;

    void OnTriggerStay(Collider other) {
        // Any overlapping living Bot becomes the target. When several overlap, the last callback
        // in the physics step decides which one.
        if (other.tag == "Bot"){
            if(other.GetComponent<Bot>() != null && other.GetComponent<Bot>().IsDead == false) {
                Target = other.gameObject;
            }
        }
        if (other.tag == "RespawnArea"){
            // The int overload excludes 19, so the index is 0–18 and playerPositions needs at
            // least 19 entries.
            random = Random.Range(0, 19);
            gameObject.transform.position = offlineModeController.inGameEnv.playerPositions[random].transform.position;
        }

    }
    void OnTriggerExit(Collider other) {
        // Leaving any Bot clears the target, even when another Bot is still overlapping.
        if (other.tag == "Bot"){
            Target = null;
        }
    }
    /// <summary>
    /// Runs at once, with no delay or game-over call. It removes SkillsOffline and the S0–S3
    /// children, then this component. Destroy takes effect at the end of the frame, so the current
    /// Update finishes.
    /// </summary>
    void Dead() {
        Busy = true;
        LookAtTarget = false;
        anim.Play("Dead");
        Destroy(GetComponent<SkillsOffline>());
        Transform[] allChildren = GetComponentsInChildren<Transform>();
        foreach (Transform child in allChildren){
            if (child.gameObject.name.Contains ("S0") || child.gameObject.name.Contains ("S1") || child.gameObject.name.Contains ("S2") || child.gameObject.name.Contains ("S3")){
                Destroy(child.gameObject);
            }
        }
        Destroy(this);
    }
}
