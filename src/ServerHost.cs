/*
 * A host-setup menu that cycles through game modes and keeps the player count within 2 to 8.
 * StartServer stores the mode, name and count in GameData, sets the optional password, starts a
 * server on port 25002 and lists it on the master server. Once the server is up, the persistent
 * GameData carries the settings into the "Lobby" scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerHost : MonoBehaviour {
	
	int gameModeId;
	
	public GameObject showMenu;
	public Text serverNameText;
	public Text passwordText;
	public Text gamemodeText;
	public Text playerCountText;
	
	string[] gameModes = new string[4];
	int playerCount = 4;
	
	void Start() {
		gameModes[0] = "Deathmatch";
		gameModes[1] = "Team Deathmatch";
		gameModes[2] = "Capture the flag";
		gameModes[3] = "Last Man Standing";
	}
	
	public void ChangeMode(int dir) {
		if(dir == -1) {
			gameModeId--;
			if(gameModeId < 0)
				gameModeId = gameModes.Length - 1;
		} else {
			gameModeId++;
			if(gameModeId == gameModes.Length)
				gameModeId = 0;
		}
		gamemodeText.text = gameModes[gameModeId].ToUpper();
	}
	
	public void ChangePlayerCount(int dir) {
		if(dir == -1) {
			if(playerCount > 2)
				playerCount--;
		} else {
			if(playerCount < 8)
				playerCount++;
		}
		playerCountText.text = playerCount.ToString();
	}
	
	public void StartServer() {
		
		// An empty server name stops the start.
		if(serverNameText.text == string.Empty)
			return;
		
		GameInfo gameInfo = GameObject.Find("GameData").GetComponent<GameInfo>();
		gameInfo.SetGameMode(gameModes[gameModeId]);
		gameInfo.SetServerInfo(serverNameText.text, playerCount);
		
		if(passwordText.text != string.Empty)
			Network.incomingPassword = passwordText.text;
		Network.InitializeServer(playerCount, 25002, !Network.HavePublicAddress());
		// The host counts as one player, so 4 players allow 3 connections.
		Network.maxConnections = playerCount - 1;
		
		string gamemodeplayers = gameModes[gameModeId] + " - Open spots: " + (Network.maxConnections - Network.connections.Length);
		
		MasterServer.RegisterHost("Butsbal", serverNameText.text, gamemodeplayers);
		
	}
	
	void OnServerInitialized() {
		// GameData is kept alive because the lobby reads its settings and roster.
		DontDestroyOnLoad(GameObject.Find("GameData"));
		Application.LoadLevel("Lobby");
	}
	
}
