/*
 * Spawns each match's players, hands out spawn positions, relays bullet and respawn commands, and
 * keeps the server's per-player scores. The server calls SetSpawnPoints first, then SpawnPlayers,
 * which stores the PlayerInfo list and starts SpawnPlayer for every player, either by RPC to the
 * owning machine or directly. Each machine keeps the Player components it instantiated in players.
 * Score changes flow into UpdatePlayerInfo, which only the server applies, and GenerateScoreList
 * ranks those infos for every machine. The network callbacks at the end prune player data or
 * return to the lobby or menu when connections end.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using MySuper;

public class PlayerController : MonoBehaviour
{
	private GameController gameController;
	public GameObject player;									// Playerprefab
	public GameObject playerIcon;								// Playericon on ui
	public GameObject scoreListPlayer;							// Score list item

	private List<Spawnpoint> spawnPointsTeam1;					// Spawnpoints team 1
	private List<Spawnpoint> spawnPointsTeam2;					// Spawnpoints team 2

	/// <summary>
	/// Array copy of the list passed to SpawnPlayers; the score lookups search it by playerId, and
	/// RemovePlayers replaces it with a filtered copy.
	/// </summary>
	private PlayerInfo[] playerInfo;							// Array met player infos
	private int numberOfPlayers;								// Number of players

	/// <summary>
	/// Holds only the Players instantiated by SpawnPlayer on this machine, so the bullet, respawn
	/// and last-man methods reach just these.
	/// </summary>
	private List<Player> players = new List<Player>();          // List of current player

	void Start()
	{
		gameController = GetComponent<GameController>();
	}

	public void SpawnPlayers(List<PlayerInfo> pi)
	{
		numberOfPlayers = pi.Count;
		playerInfo = pi.ToArray();

		if(gameController == null)
		{
			// Start order across components is not fixed, and ServerLogic's Start calls
			// SpawnPlayers, so the lookup is repeated here when this Start has not run yet.
			gameController = GetComponent<GameController>();
		}

		// Copies leave the stored lists whole. Each spawned player takes the last remaining point
		// of its team, so with three team-1 points the first team-1 player gets index 2 and the
		// next gets index 1. Each team needs at least as many points as players, or Count-1
		// becomes -1 and the list access throws.
		List<Spawnpoint> team1 = new List<Spawnpoint>(spawnPointsTeam1);
		List<Spawnpoint> team2 = new List<Spawnpoint>(spawnPointsTeam2);

		foreach(PlayerInfo p in pi)
		{
			// Team 2 uses its own points; every other teamId falls through to team 1.
			if(p.teamId == 2)
			{
				// A networkPlayer whose string form is "0" spawns on this machine. Any other is
				// sent the SpawnPlayer RPC alone, so Network.Instantiate runs there and the Player
				// is recorded in that machine's list.
				if(p.networkPlayer.ToString() != "0")
				{
					GetComponent<NetworkView>().RPC("SpawnPlayer", p.networkPlayer, p.playerId, p.teamId, p.controllerId, team2[team2.Count-1].GetPosition(),
                        p.playerColor, p.networkPlayer);
				}
				else{
					SpawnPlayer(p.playerId, p.teamId, p.controllerId, team2[team2.Count-1].GetPosition(),
                        p.playerColor, p.networkPlayer);
				}
				team2.RemoveAt(team2.Count-1);

			}
			else
			{
				if(p.networkPlayer.ToString() != "0")
				{
					GetComponent<NetworkView>().RPC("SpawnPlayer", p.networkPlayer, p.playerId, p.teamId, p.controllerId, team1[team1.Count-1].GetPosition(),
                        p.playerColor, p.networkPlayer);
				}
				else{
					SpawnPlayer(p.playerId, p.teamId, p.controllerId, team1[team1.Count-1].GetPosition(),
                        p.playerColor, p.networkPlayer);
				}
				team1.RemoveAt(team1.Count-1);

			}
		}
	}

	[RPC]
	public void RespawnPlayers()
	{
		foreach(Player p in players)
		{
			// Both RPCs use RPCMode.All on each player's own NetworkView; the bullet count comes
			// from GameController.numberBullets.
			p.gameObject.GetComponent<NetworkView>().RPC("StartRespawn", RPCMode.All);
			p.gameObject.GetComponent<NetworkView>().RPC("SetBullets", RPCMode.All, gameController.numberBullets);
			p.UpdatePlayerIcon();
		}
	}

	[RPC]
	private void SpawnPlayer(int playerId, int teamId, int controllerId, Vector3 spawnpointPosition, int playerColor, NetworkPlayer np)
	{
		// Spawn player
		GameObject playerObject = Network.Instantiate(player, spawnpointPosition, player.transform.rotation, 0) as GameObject;

		// -1 means no id was given, so the next number after the local list's size is used: with 2
		// players already here the new id is 3.
		if(playerId == -1) {playerId = players.Count + 1;}

		Player newPlayer = playerObject.GetComponent<Player>();
       	// AllBuffered keeps CreatePlayer in the buffer, so machines that connect later also run
       	// it.
       	newPlayer.GetComponent<NetworkView>().RPC("CreatePlayer", RPCMode.AllBuffered, playerId, teamId, controllerId, playerColor, np);
        players.Add(newPlayer);
	}

	private void GetPlayerSpawnpoint(int teamId)
	{

	}

	[RPC]
	private void SetPlayerNetworkId(int pid, NetworkViewID nid)
	{
		// Get PlayerInfo from playerId
		PlayerInfo pInfo = Array.Find(playerInfo, item => item.playerId == pid);
	}

	/// <summary>
	/// Stores the caller's lists themselves, not copies, so GetSpawnPoint shuffles those same
	/// lists. This must run before SpawnPlayers.
	/// </summary>
	public void SetSpawnPoints(List<Spawnpoint> team1, List<Spawnpoint> team2)
	{
		// Setting spawnpoints for player spawning
		spawnPointsTeam1 = team1;
		spawnPointsTeam2 = team2;
	}

	/// <summary>
	/// Shuffles the team's stored list and takes the first point not marked used. GetPosition then
	/// marks that point used for two seconds, so another request in that window gets a different
	/// point. If every point is in use, the result stays Vector3.zero. The answer goes back to the
	/// requester by RPC, or by a direct call when its string form is "0".
	/// </summary>
	[RPC]
	public void GetSpawnPoint(int teamId, int pid, NetworkPlayer np)
	{
		List<Spawnpoint> points;
		Vector3 result = Vector3.zero;

		if(teamId == 2)
		{
			points = spawnPointsTeam2;
			points.Shuffle();
			foreach(Spawnpoint p in points)
			{
				if(!p.IsUsed())
				{
					result = p.GetPosition();
					break;
				}
			}
		}
		else
		{
			points = spawnPointsTeam1;
			points.Shuffle();
			foreach(Spawnpoint p in points)
			{
				if(!p.IsUsed())
				{
					result = p.GetPosition();
					break;
				}
			}
		}

		if(np.ToString() != "0")
		{
			GetComponent<NetworkView>().RPC("SentSpawnPoint", np, pid, result);
		}
		else
		{
			SentSpawnPoint(pid, result);
		}
	}

	[RPC]
	private void SentSpawnPoint(int pid, Vector3 point)
	{
		// Only the first local Player with a matching id receives the point; if none matches,
		// nothing happens.
		foreach(Player p in players)
		{
			if(p.playerId == pid)
			{
				p.ReceiveSpawnpoint(point);
				break;
			}
		}
	}

	public int NumberOfPlayers()
	{
		return numberOfPlayers;
	}

	[RPC]
	public void GivePlayersBullet(int value)
	{
		foreach(Player p in players)
		{
			// Changes each local player directly with no RPC, unlike SetPlayersBullet, which
			// broadcasts SetBullets to all machines.
			p.AddBullet(value);
		}
	}

	[RPC]
	public void SetPlayersBullet(int value)
	{
		foreach(Player p in players)
		{
			p.gameObject.GetComponent<NetworkView>().RPC("SetBullets", RPCMode.All, value);
		}
	}

	public void GenerateScoreList()
	{
		// Higher score ranks first, then more kills, then fewer deaths, then fewer suicides. For
		// example, two players on score 5 with 3 and 2 kills rank the 3-kill player first; with
		// equal kills, fewer deaths goes first.
		List<PlayerInfo> scoreList = playerInfo.OrderByDescending(x => x.score)
												.ThenByDescending(x => x.kills)
												.ThenBy(x => x.deaths)
												.ThenBy(x => x.suicides)
												.ToList();

		// Every machine sets up the list before the items arrive, and each item carries its
		// 0-based rank i.
		GetComponent<NetworkView>().RPC("GenerateScorelist", RPCMode.All);

		for(int i = 0; i < scoreList.Count; i++)
		{
			GetComponent<NetworkView>().RPC("GenerateScoreListItem", RPCMode.All, scoreList[i].playerColor, i, scoreList[i].score,
				scoreList[i].kills, scoreList[i].deaths, scoreList[i].suicides);
		}
	}

	[RPC]
	public void AwardLastManStanding()
	{
		foreach(Player p in players)
		{
			// Each local player still alive gets one point. UpdatePlayerInfo returns at once on a
			// client, so a client sends the change to the server by RPC, while the server applies
			// it directly.
			if(p.IsAlive())
			{
				if(Network.isClient)
				{
					gameController.gameObject.GetComponent<NetworkView>().RPC("UpdatePlayerInfo", RPCMode.Server, 1, p.playerId,
                        "score");
				}
				else
				{
					gameController.gameObject.GetComponent<PlayerController>().UpdatePlayerInfo(1, p.playerId, "score");
				}
			}
		}
	}

	[RPC]
	public void UpdatePlayerInfo(int value, int pid, string str)
	{
		// Only the server changes scores.
		if(Network.isClient) { return; }

		// Get PlayerInfo from playerId
		PlayerInfo pInfo = Array.Find(playerInfo, item => item.playerId == pid);

		// pid must match an entry, because Array.Find returns null when none does. An unknown str
		// changes no counter, but the HUD is still refreshed below.
		switch(str)
		{
			case "score":
				pInfo.score += value;
				break;
			case "kills":
				pInfo.kills += value;
				break;
			case "deaths":
				pInfo.deaths += value;
				Debug.Log(str + pid);
				break;
			case "suicides":
				pInfo.suicides += value;
				break;
			case "teamkills":
				pInfo.teamkills += value;
				break;
		}

		GetComponent<HudController>().UpdatePlayerScore(pid);
	}

	public string GetPlayerScoreText(int playerId)
	{
		// Scores are kept on the server, where UpdatePlayerInfo writes them, so a client gets an
		// empty string.
		if(Network.isClient) { return string.Empty; }

		// Get PlayerInfo from playerId
        PlayerInfo pInfo = Array.Find(playerInfo, item => item.playerId == playerId);

		return pInfo.GetScoreText();
	}

	public int GetPlayerScore(int playerId)
	{
		// A client gets -1, since scores live on the server.
		if(Network.isClient) { return -1; }

		// Get PlayerInfo from playerId
        PlayerInfo pInfo = Array.Find(playerInfo, item => item.playerId == playerId);

		return pInfo.score;
	}

	/// <summary>
	/// Runs on the server when a client leaves. Its PlayerInfo is dropped, then its buffered RPCs
	/// and network-instantiated objects are removed, so machines joining later do not recreate its
	/// player.
	/// </summary>
	void OnPlayerDisconnected(NetworkPlayer player)
	{
		Debug.Log("Server destroying player");
		RemovePlayers(player);
		Network.RemoveRPCs(player, 0);
		Network.DestroyPlayerObjects(player);

		// Low on players -> back to lobby
		if(playerInfo.Length <= 1)
		{
			// The count is taken after the removal above. The message object is kept across the
			// load so it still shows in the Lobby scene.
			GameObject disconnected = Instantiate(Resources.Load("ErrorMessages/NoEnoughPlayersMessage", typeof(GameObject))) as GameObject;
			DontDestroyOnLoad(disconnected);
			Application.LoadLevel("Lobby");
		}
	}

	void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		// Runs on a client when its link to the server ends. Each known reason shows its own
		// message, kept alive across the load, and every case ends in the menu scene.
		if(info == NetworkDisconnection.LostConnection)
		{
			Debug.Log("Lost connection to the server");

			GameObject disconnected = Instantiate(Resources.Load("ErrorMessages/ServerLostConnectionMessage", typeof(GameObject))) as GameObject;
			DontDestroyOnLoad(disconnected);
		}
		else if (info == NetworkDisconnection.Disconnected)
		{
			Debug.Log("Server disconnected");

			GameObject disconnected = Instantiate(Resources.Load("ErrorMessages/ServerDisconnectMessage", typeof(GameObject))) as GameObject;
			DontDestroyOnLoad(disconnected);
		}
		else
		{
			Debug.Log("Disconnected from server: " + info);
		}

		Application.LoadLevel("menu");
	}

	void OnFailedToConnect(NetworkConnectionError error)
	{
		Debug.Log("Could not connect to server: " + error);

		// Destroys the GameData object, if present, before returning to the menu.
		if(GameObject.Find("GameData") != null)
		{
			Destroy(GameObject.Find("GameData"));
		}

		GameObject disconnected = Instantiate(Resources.Load("ErrorMessages/ConnectionFailedMessage", typeof(GameObject))) as GameObject;
		DontDestroyOnLoad(disconnected);
		disconnected.GetComponent<ErrorMessage>().SetError(error);

		Application.LoadLevel("menu");
	}

	private void RemovePlayers(NetworkPlayer np)
	{
		// Keeps every PlayerInfo whose networkPlayer differs, then gives the shortened list to
		// GameInfo so both hold the same players; a GameData object must exist.
		playerInfo = playerInfo.Where(val => val.networkPlayer != np).ToArray();
		GameObject.Find("GameData").GetComponent<GameInfo>().SetPlayerList(playerInfo.ToList());
	}
}
