/*
 * A networked lobby shared by host and clients. A client pressing start on a local controller asks
 * the server by RPC to add a player. Only the server picks ids, sides and colours, then tells the
 * owning peer to network-instantiate its avatar. The server tracks free slots in
 * Network.maxConnections and republishes the count to the master server after each change. On
 * start it counts down over RPC before every peer loads "game", and a disconnect returns to "menu"
 * with an error panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MultiplayerLobby : MonoBehaviour {
	
	GameInfo gameInfo;
	
	public GameObject levelObject;
	public GameObject buttonStartGame;
	public GameObject buttonExitServer;
	
	int playersRed;
	int playersBlue;
	
	public GameObject player;
	public Level level;
	public Text counter;
	
	List<PlayerInfo> players = new List<PlayerInfo>();
	List<int> playersLocalControllers = new List<int>();
	
	List <int> colorsTeam1 = new List<int>();
	List <int> colorsTeam2 = new List<int>();
	
	/// <summary>
	/// Clients lose the start button and move the exit button, as in Start.
	/// </summary>
	void OnConnectedToServer() {
		if(Network.isClient) {
			buttonStartGame.SetActive(false);
			buttonExitServer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -60f);
		}
	}
	
	void Start() {
		
		gameInfo = GameObject.Find("GameData").GetComponent<GameInfo>();
		
		colorsTeam1 = MySuper.MySuperClass.GenerateRandom(colorsTeam1, 4);
		colorsTeam2 = MySuper.MySuperClass.GenerateRandom(colorsTeam2, 4);
		
		if(Network.isClient) {
			buttonStartGame.SetActive(false);
			buttonExitServer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -60f);
		} else if(Network.isServer) {
            SetupServer();
		}
		
	}
	
	void Update() {
		
		if(Input.GetButtonDown("Controls_0_Start"))
			CallAddPlayer(0);
			
		if(Input.GetButtonDown("Controls_1_Start"))
			CallAddPlayer(1);
		
		if(Input.GetButtonDown("Controls_2_Start"))
			CallAddPlayer(2);
			
		if(Input.GetButtonDown("Controls_3_Start"))
			CallAddPlayer(3);
			
		if(Input.GetButtonDown("Controls_4_Start"))
			CallAddPlayer(4);
			
		if(Input.GetButtonDown("Controls_5_Start"))
			CallAddPlayer(5);
			
		if(Input.GetButtonDown("Controls_6_Start"))
			CallAddPlayer(6);
			
		if(Input.GetButtonDown("Controls_7_Start"))
			CallAddPlayer(7);
			
		if(Input.GetButtonDown("Controls_8_Start"))
			CallAddPlayer(8);

	}
    
	void SetupServer() {
        
        // Drops the RPCs buffered by this view's owner before players are spawned again.
        Network.RemoveRPCs(GetComponent<NetworkView>().owner);
		
        // Holds the roster from an earlier round, and is empty on a fresh server.
        players = gameInfo.GetPlayerList();
        // Every player except the host needs a connection slot.
        Network.maxConnections = gameInfo.GetServerPlayers() - 1;
        
        if(players.Count != 0) {
            // Extra local players on a peer use up slots. For example, maxConnections 5 with 4
            // players over 2 connections gives 5 - (4 - 2 - 1) = 4.
            Network.maxConnections -= (players.Count - Network.connections.Length - 1);

            foreach(PlayerInfo pi in players) {
                pi.Reset();
                // Colour ids below 4 belong to the first list, and the rest map to the second list
                // minus 4. Each reused colour moves into the next taken position, so AddPlayer
                // hands out only colours that are still unused.
                if(pi.playerColor < 4) {
                    colorsTeam1.Remove(pi.playerColor);
                    colorsTeam1.Insert(playersRed++, pi.playerColor);
                } else {
                    colorsTeam2.Remove(pi.playerColor - 4);
                    colorsTeam2.Insert(playersBlue++, pi.playerColor - 4);
                }
                // A NetworkPlayer of "0" is the server itself. A remote owner gets an RPC so that
                // it instantiates its own avatar.
                if(pi.networkPlayer.ToString() != "0") {
                    GetComponent<NetworkView>().RPC("SpawnPlayer", pi.networkPlayer, pi.playerId, pi.teamId, pi.controllerId, pi.playerColor);
                } else {
                    SpawnPlayer(pi.playerId, pi.teamId, pi.controllerId, pi.playerColor);  
                }
            }
        }

        ReRegisterMasterServer();
        
	}
	
	void CallAddPlayer(int cid) {
		// Controllers that already have an avatar on this peer are skipped. The count that is
		// passed tells the server how many players this peer already has.
		bool skip = false;
		for(int i = 0; i < playersLocalControllers.Count; i++) {
			if(cid == playersLocalControllers[i])
				skip = true;
		}
		if(!skip) {
			if(Network.isClient) {
				GetComponent<NetworkView>().RPC("AddPlayer", RPCMode.Server, cid, Network.player, playersLocalControllers.Count);
			} else {
				AddPlayer(cid, Network.player, playersLocalControllers.Count);
			}
		}
	}
	
	[RPC]
	void AddPlayer(int cid, NetworkPlayer owner, int playerCount) {
		
		// A peer's first player rides on its connection. Each extra player needs a free slot and
		// uses one up. For example, with maxConnections 3 and 3 connections, a second local player
		// is refused.
		if(Network.maxConnections - Network.connections.Length <= 0 && playerCount > 0)
			return;
			
		if(playersRed + playersBlue == 8)
			return;
			
		if(playerCount > 0)
			Network.maxConnections--;
		
		ReRegisterMasterServer();
			
		int teamID = 0;
		int colID = 0;
		
		if(gameInfo.TeamMode()) {
			// The side with fewer players, or the first side on a tie, gets the next player, which
			// keeps the sides even after removals.
			if(playersRed <= playersBlue) {
				colID = colorsTeam1[playersRed];
				playersRed++;
				teamID = 1;
			} else {
				colID = colorsTeam2[playersBlue] + 4;
				playersBlue++;
				teamID = 2;
			}
		} else {
			if(playersRed <= playersBlue) {
				colID = colorsTeam1[playersRed];
				playersRed++;
			} else {
				colID = colorsTeam2[playersBlue] + 4;
				playersBlue++;
			}
		}
		
		// Takes the lowest free id from 1 upward, so ids freed by leavers are reused. Taken ids
		// {1,3} give 2.
		int pid = 1;
		while(players.Exists(p => p.playerId == pid))
			pid++;
		
		players.Add(new PlayerInfo(pid, cid, teamID, colID, owner));
        if(owner.ToString() != "0") {
            GetComponent<NetworkView>().RPC("SpawnPlayer", owner, pid, teamID, cid, colID);
        } else {
            SpawnPlayer(pid, teamID, cid, colID);    
        }
		
	}
	
	public void StartGame() {
		if(players.Count > 1) {
			gameInfo.SetPlayerList(players);
			MasterServer.UnregisterHost();
			GetComponent<NetworkView>().RPC("HideButtons", RPCMode.All);
			StartCoroutine("StartTimer");
		}
	}
	
	[RPC]
	void HideButtons() {
		buttonStartGame.active = false;
		buttonExitServer.active = false;
	}
	
	[RPC]
	void UpdateCounter(int sec) {
		counter.text = "Game starts in... " + sec;
	}
	
	IEnumerator StartTimer() {
		Network.maxConnections = -1;
		int sec = 5;
		while(sec > 0) {
			GetComponent<NetworkView>().RPC("UpdateCounter", RPCMode.All, sec);
			yield return new WaitForSeconds(1f);
			sec--;
		}
		GetComponent<NetworkView>().RPC("LoadLevel", RPCMode.All);
	}
	
	[RPC]
	void LoadLevel() {
		Application.LoadLevel("game");
	}
	
	[RPC]
	void SpawnPlayer(int playerId, int teamId, int controllerId, int playerColor) {
		// The avatar is owned by this peer. CreatePlayer is sent buffered, so peers that join
		// later also set it up.
		GameObject go = Network.Instantiate(player, level.spawnPoints[playerId].GetPosition(), player.transform.rotation, 0) as GameObject;
		playersLocalControllers.Add(controllerId);
		
		if(playerId == -1)
			playerId = players.Count + 1;
		
		PlayerMenu playerScript = go.GetComponent<PlayerMenu>();
		playerScript.GetComponent<NetworkView>().RPC("CreatePlayer", RPCMode.AllBuffered, playerId, teamId, controllerId, playerColor);
	}
	
	public void ExitServer() {
		Destroy(GameObject.Find("GameData"));
		if(Network.isServer)
			MasterServer.UnregisterHost();
		Network.Disconnect();
	}
	
	void OnPlayerDisconnected(NetworkPlayer player) {
		Debug.Log("Server destroying player");
		RemovePlayers(player);
		Network.RemoveRPCs(player, 0);
		Network.DestroyPlayerObjects(player);
		ReRegisterMasterServer();
	}
	
	void OnDisconnectedFromServer(NetworkDisconnection info) {
		
		Destroy(GameObject.Find("GameData"));
		
		if (info == NetworkDisconnection.LostConnection) {
			GameObject go = Instantiate(Resources.Load("ErrorMessages/ServerLostConnectionMessage", typeof(GameObject))) as GameObject;
			DontDestroyOnLoad(go);
		}
		
		else if (info == NetworkDisconnection.Disconnected) {
			GameObject go = Instantiate(Resources.Load("ErrorMessages/ServerDisconnectMessage", typeof(GameObject))) as GameObject;
			DontDestroyOnLoad(go);
		}
		
		Application.LoadLevel("menu");
		
	}

	void OnFailedToConnect(NetworkConnectionError error) {
		Debug.Log("Could not connect to server: " + error);
		if(GameObject.Find("GameData") != null) {
			Destroy(GameObject.Find("GameData"));
		}
		GameObject go = Instantiate(Resources.Load("ErrorMessages/ConnectionFailedMessage", typeof(GameObject))) as GameObject;
		DontDestroyOnLoad(go);
		go.GetComponent<ErrorMessage>().SetError(error);
		Application.LoadLevel("menu");
	}
	
	void RemovePlayers(NetworkPlayer np) {
		int amount = 0;
		for(int i = 0; i < players.Count; i++) {
			// Each player of the leaving peer returns its colour just after the taken part of its
			// list and lowers that side's count, so the colour is handed out next.
			if(players[i].networkPlayer == np) {
				int c = players[i].playerColor;
				if(c < 4) {
					colorsTeam1.Remove(c);
					colorsTeam1.Insert(--playersRed, c);
				} else {
					colorsTeam2.Remove(c - 4);
					colorsTeam2.Insert(--playersBlue, c - 4);
				}
				players.RemoveAt(i);
				// Steps back because RemoveAt shifted the next entry into index i.
				i--;
				amount++;
			}
		}
		// One removed player held the connection itself. The others give back the slots AddPlayer
		// took, so removing 3 players adds 2.
		if(amount > 0)
			amount--;
		Network.maxConnections += amount;
		
		ReRegisterMasterServer();
	}
	
	void ReRegisterMasterServer() {
        
        if(gameInfo == null) {
            gameInfo = GameObject.Find("GameData").GetComponent<GameInfo>();
        }
        
		// With no free slots, the host is registered as "Full" and then unregistered, which leaves
		// it off the master server list.
		if(Network.maxConnections - Network.connections.Length <= 0) {
			MasterServer.RegisterHost("Butsbal", gameInfo.GetServerName(), "Full");
			MasterServer.UnregisterHost();
		} else {
			// The comment text reads, for example, "Deathmatch - Open spots: 2".
			string gamemodeplayers = gameInfo.GetGameMode() + " - Open spots: " + (Network.maxConnections - Network.connections.Length);
			MasterServer.RegisterHost("Butsbal", gameInfo.GetServerName(), gamemodeplayers);
		}
		
	}
}
