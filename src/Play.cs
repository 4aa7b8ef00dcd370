/*
 * Runs matchmaking for the out-of-game Play screen through form posts to the server's Play
 * endpoints. Join sends a solo or party join request. While GC.SID holds anything but the literal
 * "null", FixedUpdate shows the wait UI and starts a Sync poll about once a second. Sync updates
 * the player count, asks the server to start the match when it is full, and switches into the game
 * once the reply's State reads Playing. Out, also called when the app is paused, posts a leave
 * request.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Play : MonoBehaviour {

	/// <summary>
	/// Both timers grow each FixedUpdate. SyncTimer limits polling to once per second, and
	/// JoinTimer limits Join to one request every two seconds.
	/// </summary>
	private float SyncTimer;
	private float JoinTimer;
	public GameObject WaitUI;
	public GameObject PlayLoading;
	public Text PlayersCountText;
	/// <summary>
	/// int.TryParse writes 0 here when the reply's Players field is not a number.
	/// </summary>
	private int PlayersCount;
	public GameController GC;
	public Servers servers;
	public PlayerData playerData;
	public OutGame outGame;
	public Party party;
	void Start(){
		GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
		servers = GC.GetComponent<Servers>();
		playerData = GC.GetComponent<PlayerData>();
		outGame = GameObject.FindGameObjectWithTag("OutGame").GetComponent<OutGame>();
	}
	void FixedUpdate(){
		JoinTimer += Time.deltaTime;
		SyncTimer += Time.deltaTime;
		if(SyncTimer >= 1 && GC.SID != "null"){
			SyncTimer = 0;
			StartCoroutine(Sync());
		}
		if(GC.SID != "null"){
		WaitUI.SetActive(true);
		}else{
		WaitUI.SetActive(false);
		}
	}
	public void Join(){
		if(JoinTimer > 2 && GC.SID == "null"){
			JoinTimer = 0;
			StartCoroutine (JOIN());
		}
	}
	IEnumerator JOIN() {
		if(playerData.Party == "null"){
			WWWForm form = new WWWForm();
			form.AddField("serverPassword", "****");
			form.AddField("ID", playerData.ID);
			form.AddField("RandomSID", "s"+RandomSessionNumber(99999999));
			form.AddField("Place", GC.Place);
			WWW www = new WWW (servers.server + "/games/OtakuOnline/game/OutGame/Play/SoloJoin.php", form);
			yield return www;
		}else{
			WWWForm form = new WWWForm();
			form.AddField("serverPassword", "****");
			// Each slot posts as ID0, ID1 and so on, with "null" for empty slots, so field numbers
			// match party.list indices.
			for(int x=0;x<=party.list.Length-1;x++){
				if(party.list[x] != string.Empty){
					form.AddField("ID"+x, GC.bring(party.list[x],"PlayerID:"));
				}else{
					form.AddField("ID"+x, "null");
				}
			}
			form.AddField("RandomSID", "s"+RandomSessionNumber(99999999));
			form.AddField("Place", GC.Place);
			form.AddField("Party", playerData.Party);
			WWW www = new WWW (servers.server + "/games/OtakuOnline/game/OutGame/Play/PartyJoin.php", form);
			yield return www;
			if(www.text.Contains("The party is not ready")){
				// Languages other than EG or US leave NoticeMessege unchanged, yet Notices still
				// runs.
				if(PlayerPrefs.GetString("Language") == "EG"){
					GC.NoticeMessege = ("الفريق غير مستعد");
				}else if(PlayerPrefs.GetString("Language") == "US"){
					GC.NoticeMessege = ("The party is not ready");
				}
				GC.Notices();
			}
		}
		PlayLoading.SetActive(false);
	}
	IEnumerator Sync() {
		WaitUI.SetActive(true);
		WWWForm form = new WWWForm();
		form.AddField("serverPassword", "****");
		form.AddField("ID", GC.SID);
		WWW www = new WWW (servers.server + "/games/OtakuOnline/game/OutGame/Play/Sync.php", form);
		yield return www;
		if(www.text.Contains("data is : ")){
			int.TryParse(GC.bring(www.text, "Players:"), out PlayersCount);
			PlayersCountText.text = PlayersCount + "/" + GC.PlayersCount;
			//Start Game
			if (PlayersCount >= GC.PlayersCount){
				WWWForm form2 = new WWWForm();
				form2.AddField("serverPassword", "****");
				form2.AddField("SID", GC.SID);
				WWW www2 = new WWW (servers.server + "/games/OtakuOnline/game/OutGame/Play/Playing.php", form2);
				yield return www2;
			}
			if(GC.bring(www.text, "State:") == "Playing"){
				GC.InGameVoid();
			}
		}
	}
	public void Out(){
	StartCoroutine (OUT());
	}
	IEnumerator OUT() {
		WaitUI.SetActive(true);
		WWWForm form = new WWWForm();
		form.AddField("serverPassword", "****");
		form.AddField("SID", GC.SID);
		form.AddField("Name", playerData.Name);
		form.AddField("Party", playerData.Party);
		WWW www = new WWW(servers.server + "/games/OtakuOnline/game/OutGame/Play/Out.php", form);
		yield return www;
		
		PlayLoading.SetActive(false);
	}
	/// <summary>
	/// Rejection sampling removes modulo bias. For max=10, uint.MaxValue%10 is 5, so limit is
	/// 4294967290 and the six highest values are redrawn. Results fall in 0..max-1.
	/// </summary>
	private static int RandomSessionNumber(int max){
		byte[] bytes = new byte[4];
		uint limit = uint.MaxValue - (uint.MaxValue % (uint)max);
		uint value;
		using (RandomNumberGenerator rng = RandomNumberGenerator.Create()){
			do{
				rng.GetBytes(bytes);
				value = System.BitConverter.ToUInt32(bytes, 0);
			}while(value >= limit);
		}
		return (int)(value % (uint)max);
	}
	/// <summary>
	/// Pausing leaves the session. Resuming does nothing.
	/// </summary>
	void OnApplicationPause(bool pause){
		if(pause){
			Out ();
		}else{
			
		}
	}
}
