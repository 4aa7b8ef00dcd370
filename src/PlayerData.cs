/*
 * Holds the local player's account data and keeps it in step with the game server. While GC.state
 * is Waiting or Playing, Update ticks every SyncTime seconds. Until a state write succeeds, each
 * tick posts changeState through ChangeState; after that, each tick polls GetData. GetData parses
 * the reply with GC.bring and derives level, VIP tier and combat stats, and its first successful
 * reply marks the session online with this run's StartID. Crystal or gold past a limit starts the
 * Hack report once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerData : MonoBehaviour
{
	public string Name = "null";
	public string StartID = "null";
	public string ID;

	public string PlayCharacter;

	public string State;
	public string Party;

	public int CharacterLvl;
	public int Lvl;
	/// <summary>
	/// Experience target per level, filled in Start as level times 1000, so indices 0 to 255 hold 0
	/// to 255000.
	/// </summary>
	public float[] LevelsExp = new float[256];
	public float EXP;
	public float AllExp;

	public int Crystal;
	public int Gold;

	public int ChargeCount;
	public int Victory;
	public int Loss;
	public int Killed;
	public int Power;
	public int VIP;

	public float ATK;
	public float HP;
	public float DEF;

	public float S0;
	public float S1;
	public float S2;
	public float S3;

	public float[] VipLevels;

	private float timer;
	public float SyncTime = 0.5f;
	public bool Get = true;
	public string dataState = "waiting";
	public string changeState = "null";
	private bool changedState;

	public GameController GC;
	public Servers servers;

	private bool HackBool;
	private bool FirstLoginBool;

	private void Start()
	{
		GC = GetComponent<GameController>();
		servers = GetComponent<Servers>();
		// A fresh random ID for each run, sent inside the online state written by the first
		// successful GetData.
		StartID = GC.RandomID();

		for (int i = 0; i <= LevelsExp.Length - 1; i++)
		{
			LevelsExp[i] = i * 1000;
		}
	}

	private void Update()
	{
		timer += Time.deltaTime;

		// timer is reset only when a request is sent, so outside Waiting and Playing the next
		// eligible frame fires at once.
		if (timer > SyncTime)
		{
			if (GC.state == "Waiting" || GC.state == "Playing")
			{
				timer = 0f;
				if (!changedState)
				{
					StartCoroutine(ChangeState());
				}
				else
				{
					StartCoroutine(GetData());
				}

			}
		}
		if (Crystal > 1299999 || Gold > 1299999)
		{
			if (!HackBool)
			{
				HackBool = true;
				StartCoroutine("Hack");
			}
		}
	}

	private IEnumerator GetData()
	{
		// The poll interval widens from 0.5 to 1 second once data is requested.
		SyncTime = 1;
		if (dataState == "waiting")
		{
			GC.LoadingScreen.SetActive(true);
		}
		WWWForm form = new WWWForm();
		form.AddField("serverPassword", "****");
		form.AddField("Name", Name);
		form.AddField("ID", "null");

		WWW www = new WWW(servers.server+"/games/OtakuOnline/game/Sys/PlayerData.php", form);
		yield return www;

		// Replies without the data marker are ignored, unless they report a missing player, which
		// logs out.
		if (www.text.Contains("data is : "))
		{
			ID = GC.bring(www.text, "ID:");
			Name = GC.bring(www.text, "Name:");
			PlayCharacter = GC.bring(www.text, "PlayCharacter:");
			State = GC.bring(www.text, "State:");
			Party = GC.bring(www.text, "Party:");
			GC.SID = GC.bring(www.text, "SID:");

			int.TryParse(GC.bring(www.text, "CharacterLvl:"), out CharacterLvl);
			 int.TryParse(GC.bring(www.text, "Lvl:"), out Lvl);

			EXP = float.Parse(GC.bring(www.text, "EXP:"));
			// AllExp is the next level's target. For example, Lvl 4 gives LevelsExp[5] = 5000,
			// while level 255 keeps its own target because there is no index 256.
			if (Lvl < 255)
			 AllExp = LevelsExp[(Lvl + 1)];
			else
			 AllExp = LevelsExp[Lvl];

			S0 = float.Parse(GC.bring(www.text, "S0:"));
			S1 = float.Parse(GC.bring(www.text, "S1:"));
			S2 = float.Parse(GC.bring(www.text, "S2:"));
			S3 = float.Parse(GC.bring(www.text, "S3:"));

			int.TryParse(GC.bring(www.text, "Crystal:"), out Crystal);
			int.TryParse(GC.bring(www.text, "Gold:"), out Gold);

			int.TryParse(GC.bring(www.text, "ChargeCount:"), out ChargeCount);

		// VipLevels needs at least ten entries. VIP is the highest index from 1 to 9 whose
		// threshold ChargeCount reaches; for example, thresholds 10 and 50 at indices 1 and 2 give
		// VIP 1 for 20 charges.
		if (ChargeCount < VipLevels[1])
		 VIP = 0;
		else if (ChargeCount < VipLevels[2])
		 VIP = 1;
		else if (ChargeCount < VipLevels[3])
		 VIP = 2;
		else if (ChargeCount < VipLevels[4])
		 VIP = 3;
		else if (ChargeCount < VipLevels[5])
		 VIP = 4;
		else if (ChargeCount < VipLevels[6])
		 VIP = 5;
		else if (ChargeCount < VipLevels[7])
		 VIP = 6;
		else if (ChargeCount < VipLevels[8])
		 VIP = 7;
		else if (ChargeCount < VipLevels[9])
		 VIP = 8;
		else if (ChargeCount >= VipLevels[9])
		 VIP = 9;

		   int.TryParse(GC.bring(www.text, "Victory:"), out Victory);
			int.TryParse(GC.bring(www.text, "Loss:"), out Loss);
			int.TryParse(GC.bring(www.text, "Killed:"), out Killed);

			// Example: Lvl 10, Victory 5, Killed 3 and CharacterLvl 4 give Power 34, ATK 2872, DEF
			// about 957.3 and HP 57440.
			Power = ((Lvl + Victory + Killed) + (CharacterLvl * CharacterLvl));

			ATK = ((Power) + 2838);
			DEF = ATK/3;
			HP = (ATK * 20);

			// On the first successful reply, this switches to sync mode, opens the out-of-game
			// view and writes the online state.
			if (dataState == "waiting")
			{
				dataState = "sync";
				GC.OutGameVoid();
				changeState = "Online " + StartID;
				StartCoroutine(ChangeState());
			}
			else
			{
				// After that, a server state other than the one this session wrote shows the
				// other-login alert and freezes the game by setting timeScale to 0.
				if (State != changeState && State != "null" && Get)
				{
					GC.AlertOtherLoggedScreen.SetActive(true);
					Time.timeScale = 0f;
				}
			}

			if (GC.bring(www.text, "FirstLogin:") == "YES" && !FirstLoginBool){
					FirstLoginBool = true;
					StartCoroutine(ChangeFirstLogin());
				}
		}
		else
		{
			if (www.text == "Player Not Exist")
			{
				GC.LogOut();
			}
		}
	}

	private IEnumerator ChangeState()
	{
		WWWForm form = new WWWForm();
		form.AddField("serverPassword", "****");
		form.AddField("Name", Name);
		form.AddField("State", changeState);

		WWW www = new WWW(servers.server + "/games/OtakuOnline/game/OutGame/LoginSystem/Player/State.php", form);
		yield return www;
		if (www.error != null)
		{
			// On error changedState stays false, so Update retries ChangeState instead of polling.
			changedState = false;
			print(www.error);
		}
		else
		{
			changedState = true;
		}
	}
	
	private IEnumerator ChangeFirstLogin()
	{
		WWWForm form = new WWWForm();
		form.AddField("serverPassword", "****");
		form.AddField("Name", Name);

		WWW www = new WWW(servers.server + "/games/OtakuOnline/game/OutGame/LoginSystem/Player/FirstLogin.php", form);
		yield return www;
		if (www.text.Contains("done"))
		{
				GC.LoginRewardCharacterName = "YoRHa";
				GC.LoginRewardCharacter();
		}
		else
		{
			print(www.error);
			yield return new WaitForSeconds(1);
			// Retries every second until the server answers done, then grants the login reward.
			StartCoroutine(ChangeFirstLogin());
		}
	}
	
	
	private IEnumerator Hack()
	{
		WWWForm form = new WWWForm();
		form.AddField("serverPassword", "****");
		form.AddField("ID", ID);

		WWW www = new WWW(servers.server + "/games/OtakuOnline/game/Sys/Hack.php", form);
		yield return www;
		if (www.text.Contains("done"))
		{
			GC.LogOut();
		}
		else
		{
		print(www.error);
		yield return new WaitForSeconds(1);
		// Same retry loop as ChangeFirstLogin; a done reply logs the player out.
		StartCoroutine(Hack());
		}
	}
}
