/*
 * Drives an offline-mode bot. The trigger callbacks pick a live player as Target. Update turns
 * toward that target when LookAtTarget is set and caches its PlayerOffline. A one-shot Dead
 * sequence runs once IsDead is set from outside. Start resolves the shared controllers by tag and
 * removes the first child named Camera from the character prefab.
 */
using UnityEngine;

public class Bot : MonoBehaviour
{
	int random;
	
	public string Doing;
	public string PlayCharacter;
	
	public bool Busy;
	public bool LookAtTarget;
	public bool IsDead;
	public bool IsDeadDone;
	
	public GameObject Target;
	
	private GameController GC;
	private Servers servers;
	private PlayerData playerData;
	private PlayerSounds playerSounds;
	public PlayerCanvas playerCanvas;
	
	private OfflineModeController offlineModeController;
	public PlayerOffline player;
	public Animator anim;
	public CharacterController controller;

	private void Start()
	{
		GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
		servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
		playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
		offlineModeController = GameObject.FindGameObjectWithTag("OfflineModeController").GetComponent<OfflineModeController>();

		controller = GetComponent<CharacterController>();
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
	}

	private void Update()
	{
		if (LookAtTarget && Target != null)
		{
			var rotation = Quaternion.LookRotation(Target.transform.position - transform.position);
			// A Lerp factor of 0.5 closes half the remaining angle each frame, so the turn settles
			// within a few frames.
			transform.rotation = Quaternion.Lerp(transform.rotation, rotation, .5f);
		}
		if (Target != null)
		{
			player = Target.GetComponent<PlayerOffline>();
		}

		// IsDeadDone latches the death, so Dead runs only once even though IsDead stays true.
		if (IsDead && !IsDeadDone)
		{
			IsDeadDone = true;
			Dead();
		}
	}

	private void OnTriggerStay(Collider other)
	{
		if (other.tag == "Player" && !other.GetComponent<PlayerOffline>().IsDead)
		{
			Target = other.gameObject;
		}

		if (other.tag == "RespawnArea")
		{
			// Random.Range with int arguments excludes the upper bound, so the bot moves to one of
			// spawn points 0 to 18.
			random = Random.Range(0, 19);
			gameObject.transform.position = offlineModeController.inGameEnv.playerPositions[random].transform.position;
		}
	}
	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			Target = null;
		}
	}

	private void Dead()
	{
		Busy = true;
		LookAtTarget = false;
		anim.Play("Dead");
		// Dead removes the skills component, the S0 to S3 children and the BotMap marker that
		// OfflineModeController names. It then removes this component, leaving the body to play
		// the Dead animation.
		Destroy(GetComponent<SkillsOffline>());
		
		Transform[] child = GetComponentsInChildren<Transform>();
		foreach (Transform ThisChild in child)
		{
			if (ThisChild.gameObject.name.Contains("S0") || ThisChild.gameObject.name.Contains("S1") || ThisChild.gameObject.name.Contains("S2") || ThisChild.gameObject.name.Contains("S3") || ThisChild.gameObject.name.Contains("BotMap"))
			{
				Destroy(ThisChild.gameObject);
			}
		}
		Destroy(this);
	} 

}
