/*
 * Mirrors another networked player from the shared server roster. Every GC.SyncTimer seconds, Data
 * reads entry i of ServerData through GC.bring into stats, state, target name and target pose.
 * Each frame, Update eases the transform toward that pose, resolves the target by name and toggles
 * sounds by proximity. SetDoing then turns the remote Doing string into either a skill or an
 * animation. STATE reacts to Alive, Away and Dead. DestroyMe ends the mirror by removing its
 * animator, sounds and this component after five seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OtherPlayer : MonoBehaviour
{
	public string Name;
	public string State;
	public string Doing = "Idle";
	public string Party;
	public string PlayCharacter;
	public string TargetName;

	public float FullHP;
	public float HP;

	public float DEF;
	public float ATK;

	public float S0;
	public float S1;
	public float S2;
	public float S3;

	public int i;

	public bool PlayerInCollider;
	public bool IsDead;
	public bool IsDeaded;
	public bool LookAtTarget;

	public GameObject[] Players;

	public GameObject Target;

	Vector3 NewPosition;
	Quaternion NewRotation;

	/// <summary>
	/// Raw pose values from the last sync, combined into NewPosition and NewRotation.
	/// </summary>
	float py,px,pz,ry,rz,rx;

	private GameController GC;
	private Servers servers;
	private PlayerData playerData;
	private InGame inGame;
	private ServerData serverData;
	private PlayerSounds playerSounds;

	public Animator anim;
	public Skills skills;
	public PlayerCanvas playerCanvas;

	private float syncTimer;
	public bool Busy;
	public bool SKilling;
	public string oldDoing = "null";

	public float oldDoingTimer;
	/// <summary>
	/// Cooldown timers start at 99, so a skill seen on the first sync can fire at once.
	/// </summary>
	public float S0Timer = 99f;
	public float S1Timer = 99f;
	public float S2Timer = 99f;
	public float S3Timer = 99f;
	public bool Away;

	private void Start()
	{
		GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
		servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
		playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
		inGame = GameObject.FindGameObjectWithTag("InGame").GetComponent<InGame>();
		serverData = GameObject.FindGameObjectWithTag("InGame").GetComponent<ServerData>();
		anim = GetComponent<Animator>();

		Transform[] child = GetComponentsInChildren<Transform>();
		foreach (Transform ThisChild in child)
		{
			if (ThisChild.gameObject.name == "Camera")
			{
				Destroy(ThisChild.gameObject);
				break;
			}
		}

		GameObject playerSoundsPrefabe = Resources.Load<GameObject>("InGame/Player/PlayerSounds");
		GameObject playerSounds = Instantiate(playerSoundsPrefabe, playerSoundsPrefabe.transform.position, playerSoundsPrefabe.transform.rotation);
		playerSounds.transform.SetParent(transform, false);

		this.playerSounds = playerSounds.GetComponent<PlayerSounds>();
	}

	private void Update()
	{
		if (!IsDead)
		{
			syncTimer += Time.deltaTime;

			if (syncTimer >= GC.SyncTimer) { syncTimer = 0; Sync(); }

			SetDoing();

			if (PlayerInCollider)
				playerSounds.gameObject.SetActive(true);
			else
				playerSounds.gameObject.SetActive(false);

			// Target is looked up again by name each frame among the environment's players. It
			// keeps its old value if no child matches.
			Transform[] childs = inGame.inGameEnv.players.GetComponentsInChildren<Transform>();
			foreach (Transform child in childs)
			{
				if (child.gameObject.name == TargetName)
				{
					Target = child.gameObject;
					break;
				}
			}

			// Slerp at 0.1 per frame eases the rotation toward the synced one. When LookAtTarget
			// is set, the body faces Target instead, so Target must be assigned.
			if (!LookAtTarget)
			transform.rotation = Quaternion.Slerp(transform.rotation, NewRotation, .1f);
			else
			{
			var rotation = Quaternion.LookRotation(Target.transform.position - transform.position);
			transform.rotation = Quaternion.Lerp(transform.rotation, rotation, .5f);
			}

			if (Doing.Contains("Idle"))
			{
				// Idle moves halfway toward the synced position each frame, while Run moves only 1
				// percent per frame, so a running player glides between syncs. Any other Doing
				// leaves the position unchanged.
				transform.position = Vector3.Slerp(transform.position, NewPosition, .5f);
				playerSounds.Run.gameObject.SetActive(false);
			}
			else if (Doing.Contains("Run"))
			{
				transform.position = Vector3.Slerp(transform.position, NewPosition, .01f);
				playerSounds.Run.gameObject.SetActive(true);
			}

			//Reset Animation after 3 secs
			if (oldDoing != "null" && serverData.Available && oldDoingTimer < 3)
				oldDoingTimer += Time.deltaTime;
			// Clearing oldDoing after 3 seconds lets the same skill string trigger again.
			if (oldDoing != "null" && serverData.Available && oldDoingTimer >= 3)
			{
				oldDoingTimer = 0;
				oldDoing = "null";
			}

			//Charge Timer Game
			if (S0Timer < 3.5)
				S0Timer += Time.deltaTime;
			// Each timer stops just above its threshold in SetDoing (3, 10, 15 and 30), so it
			// stays ready without growing further.
			if (S1Timer < 10.5)
				S1Timer += Time.deltaTime;
			if (S2Timer < 15.5)
				S2Timer += Time.deltaTime;
			if (S3Timer < 30.5)
				S3Timer += Time.deltaTime;
		}
		else if (!IsDeaded)
		{
			// Covers an IsDead set outside STATE. IsDeaded ensures DestroyMe is started only once
			// from here.
			IsDeaded = true;
			StartCoroutine(DestroyMe());
		}
	}

	private void Sync()
	{
		Data();
	}

	private void Data()
	{
		playerCanvas.Name.text = Name;

		if (gameObject.name != Name)
			gameObject.name = Name;

		TargetName = GC.bring(serverData.list[i], "Target:");

		// STATE runs as soon as State is read, before the remaining fields are parsed.
		State = GC.bring(serverData.list[i], "State:");
		STATE();

		Doing = GC.bring(serverData.list[i], "Doing:");

		PlayCharacter = GC.bring(serverData.list[i], "PlayCharacter:");

		Party = GC.bring(serverData.list[i], "Party:");

		ATK = float.Parse(GC.bring(serverData.list[i], "ATK:"));
		DEF = float.Parse(GC.bring(serverData.list[i], "DEF:"));

		S0 = float.Parse(GC.bring(serverData.list[i], "S0:"));
		S1 = float.Parse(GC.bring(serverData.list[i], "S1:"));
		S2 = float.Parse(GC.bring(serverData.list[i], "S2:"));
		S3 = float.Parse(GC.bring(serverData.list[i], "S3:"));

		// FullHP is latched from the first sync, and later HP values are measured against it.
		if (FullHP == 0)
			FullHP = float.Parse(GC.bring(serverData.list[i], "HP:"));

		HP = float.Parse(GC.bring(serverData.list[i], "HP:"));

		ry = float.Parse(GC.bring(serverData.list[i], "ry:"));
		rx = float.Parse(GC.bring(serverData.list[i], "rx:"));
		rz = float.Parse(GC.bring(serverData.list[i], "rz:"));
		// Quaternion.Euler takes x, y and z in that order, so ry, although read first, is passed
		// second.
		NewRotation = Quaternion.Euler(rx, ry, rz);

		py = float.Parse(GC.bring(serverData.list[i], "py:"));
		px = float.Parse(GC.bring(serverData.list[i], "px:"));
		pz = float.Parse(GC.bring(serverData.list[i], "pz:"));
		NewPosition = new Vector3(px, py, pz);
	}

	private void SetDoing()
	{
		// Nothing is triggered while Busy is set. A fired skill sets Busy here, and BackAlive
		// clears it.
		if (State == "Alive" && !Busy && !IsDead)
		{
			// A skill fires only when Doing names it, differs from the last fired action and its
			// cooldown is ready. For example, a Doing containing S1 while S1Timer is 8 falls
			// through and plays Doing as an animation state.
			if (Doing.Contains("S0") && oldDoing != Doing && S0Timer >= 3)
			{
				oldDoingTimer = 0;
				S0Timer = 0;
				oldDoing = Doing;
				skills.skill = oldDoing;
				print("to skills from otherPlayer");
				Busy = true;
			}
			else if (Doing.Contains("S1") && oldDoing != Doing && S1Timer >= 10)
			{
				oldDoingTimer = 0;
				S1Timer = 0;
				oldDoing = Doing;
				skills.skill = oldDoing;
				print("to skills from otherPlayer");
				Busy = true;
			}
			else if (Doing.Contains("S2") && oldDoing != Doing && S2Timer >= 15)
			{
				oldDoingTimer = 0;
				S2Timer = 0;
				oldDoing = Doing;
				skills.skill = oldDoing;
				print("to skills from otherPlayer");
				Busy = true;
			}
			else if (Doing.Contains("S3") && oldDoing != Doing && S3Timer >= 30)
			{
				oldDoingTimer = 0;
				S3Timer = 0;
				oldDoing = Doing;
				skills.skill = oldDoing;
				print("to skills from otherPlayer");
				Busy = true;
			}
			else
			{
				anim.Play(Doing);
			}
		}
	}

	private void STATE()
	{
		if (State == "Alive")
		{
			if (Away)
			{
				StartCoroutine(BackAlive());
			}
		}
		else if (State == "Away")
		{
			Away = true;
			anim.Play("Away");
		}
		else if (State == "Dead")
		{
			// IsDeaded is set first, so Update's death branch does not start DestroyMe a second
			// time.
			IsDeaded = true;
			StartCoroutine(DestroyMe());
		}
	}

	private IEnumerator BackAlive()
	{
		anim.Play("Alive");
		yield return new WaitForSeconds(.7f);
		Away = false;
		Busy = false;
	}

	private IEnumerator DestroyMe()
	{
		// IsDead is set before the wait, which stops Update's syncing and movement at once.
		IsDead = true;
		Busy = true;
		HP = 0;
		anim.Play("Dead");
		yield return new WaitForSeconds(5f);
		// Only the animator, the sounds and this component are destroyed; the body object remains.
		Destroy(anim); Destroy(playerSounds.gameObject); Destroy(this);
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "PlayerSounds")
			PlayerInCollider = true;
	}
	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "PlayerSounds")
			PlayerInCollider = false;
	}


}
