/*
 * Builds the in-game party list. Set scans the server roster held in ServerData and picks each
 * entry whose Party field is not the string "null", matches the local player's party and names
 * someone else. For each, it clones the Prefabe row next to it and stores that roster index in the
 * row. Start must run before Set, because it fills every reference Set reads.
 */
using UnityEngine;

public class InGameParty : MonoBehaviour {

	public string Name;

	public GameObject Prefabe;
	
	public GameController GC;
	public Servers servers;
	public PlayerData playerData;
	public InGame inGame;
	public ServerData serverData;
	
	private void Start()
	{
		GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
		servers = GameObject.FindGameObjectWithTag("GameController").GetComponent<Servers>();
		playerData = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerData>();
		inGame = GameObject.FindGameObjectWithTag("InGame").GetComponent<InGame>();
		serverData = GameObject.FindGameObjectWithTag("InGame").GetComponent<ServerData>();

	}
	
	public void Set()
	{
		for (int i = 0; i <= serverData.list.Length - 2; i++)
		{
			if (GC.bring(serverData.list[i], "Party:") != "null" && GC.bring(serverData.list[i], "Party:") == playerData.Party && GC.bring(serverData.list[i], "Name:") != playerData.Name)
			{
				GameObject member = Instantiate(Prefabe, Prefabe.transform.position, Prefabe.transform.rotation);
				// Passing false keeps the template's local layout under the same parent.
				member.transform.SetParent(Prefabe.transform.parent, false);
				member.SetActive(true);
				
				member.GetComponent<InGamePartyInfo>().i = i;
				
			}
		}
	}
	
}
