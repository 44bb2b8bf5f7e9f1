/*
 * Runs a local lobby by polling the start buttons of controllers 0 to 8. Each new controller
 * becomes a player with a side and a colour and gets a menu avatar at its spawn point. Colours
 * come from two four-entry lists filled by GenerateRandom, and ids from the second list are offset
 * by 4 so the two ranges don't overlap. StartGame hands the roster to the persistent GameData and
 * loads "game" after a countdown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Lobby : MonoBehaviour {
	
	GameInfo gameInfo;
	
	int playersRed;
	int playersBlue;
	
	public GameObject player;
	public Level level;
	public Text counter;
	
	List<PlayerInfo> players = new List<PlayerInfo>();
	
	List <int> colorsTeam1 = new List<int>();
	List <int> colorsTeam2 = new List<int>();
	
	void Start() {
		
		gameInfo = GameObject.Find("GameData").GetComponent<GameInfo>();
		
		colorsTeam1 = MySuper.MySuperClass.GenerateRandom(colorsTeam1, 4);
		colorsTeam2 = MySuper.MySuperClass.GenerateRandom(colorsTeam2, 4);
		
	}
	
	void Update() {

		if(Input.GetButtonDown("Controls_0_Start"))
			AddPlayer(0);
			
		if(Input.GetButtonDown("Controls_1_Start"))
			AddPlayer(1);
		
		if(Input.GetButtonDown("Controls_2_Start"))
			AddPlayer(2);
			
		if(Input.GetButtonDown("Controls_3_Start"))
			AddPlayer(3);
			
		if(Input.GetButtonDown("Controls_4_Start"))
			AddPlayer(4);
			
		if(Input.GetButtonDown("Controls_5_Start"))
			AddPlayer(5);
			
		if(Input.GetButtonDown("Controls_6_Start"))
			AddPlayer(6);
			
		if(Input.GetButtonDown("Controls_7_Start"))
			AddPlayer(7);
			
		if(Input.GetButtonDown("Controls_8_Start"))
			AddPlayer(8);
		
	}
	
	void AddPlayer(int cid) {
		
		// Stops at eight players, and a controller that already has a player is ignored.
		if(playersRed + playersBlue == 8)
			return;
		
		for(int i = 0; i < players.Count; i++) {
			if(cid == players[i].controllerId)
				return;
		}
		
		int teamID = 0;
		int colID = 0;
		
		// Players alternate sides. When the counts are equal the next player goes to the first
		// side. For example, with counts of 2 and 1, the next player gets colorsTeam2[1] + 4. The
		// team id is set only in team mode and is 0 otherwise.
		if(gameInfo.TeamMode()) {
			if(playersRed == playersBlue) {
				colID = colorsTeam1[playersRed];
				playersRed++;
				teamID = 1;
			} else {
				colID = colorsTeam2[playersBlue] + 4;
				playersBlue++;
				teamID = 2;
			}
		} else {
			if(playersRed == playersBlue) {
				colID = colorsTeam1[playersRed];
				playersRed++;
			} else {
				colID = colorsTeam2[playersBlue] + 4;
				playersBlue++;
			}
		}
		
		// Ids start at 1 and are also used as the spawnPoints index.
		int pid = players.Count + 1;
		
		players.Add(new PlayerInfo(pid, cid, teamID, colID, Network.player));
		SpawnPlayer(pid, teamID, cid, colID);
		
	}
	
	public void StartGame(GameObject btn_start) {
		// The game needs at least two players.
		if((playersRed + playersBlue) > 1) {
			btn_start.active = false;
			gameInfo.SetPlayerList(players);
			// GameData survives the scene load so that the game scene can read the roster.
			DontDestroyOnLoad(GameObject.Find("GameData"));
			StartCoroutine("StartTimer");
		}
	}
	
	IEnumerator StartTimer() {
		int sec = 10;
		while(sec > 0) {
			counter.text = "Game starts in... " + sec;
			yield return new WaitForSeconds(1f);
			sec--;
		}
		Application.LoadLevel("game");
	}
	
	void SpawnPlayer(int playerId, int teamId, int controllerId, int playerColor) {
		GameObject go = Instantiate(player, level.spawnPoints[playerId].GetPosition(), player.transform.rotation);
		
		if(playerId == -1)
			playerId = players.Count + 1;
		
		PlayerMenu playerScript = go.GetComponent<PlayerMenu>();
		playerScript.CreatePlayer(playerId, teamId, controllerId, playerColor);
		
	}
	
}
