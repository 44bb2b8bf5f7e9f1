/*
 * Stores the session settings: the game mode, the player list and, after SetServerInfo, the
 * multiplayer flag with the server name and player count.
 */
using System.Net.Sockets;

using UnityEngine;

using System.Collections.Generic;

public class GameInfo : MonoBehaviour {
    private bool multiplayer;
    private string gameMode;
    private List<PlayerInfo> players=new List<PlayerInfo>();

    private string serverName=string.Empty;
    private int serverPlayers=4;

    void Start () {
    }

    public void SetGameMode(string gm){
    	gameMode=gm;
    }

    public void SetServerInfo(string name, int p){
        // This is the only place that sets multiplayer; otherwise the session stays single-player
        // with a default of 4 players.
        multiplayer=true;
        serverName=name;
        serverPlayers=p;
    }

    public string GetGameMode(){
    	return gameMode;
    }

    public string GetServerName(){
        return serverName;
    }

    public int GetServerPlayers(){
        return serverPlayers;
    }

    public bool IsMultiplayer(){
    	return multiplayer;
    }

    public void SetPlayerList(List<PlayerInfo> p){
        players=p;
    }

    public List<PlayerInfo> GetPlayerList(){
        return players;
    }

    public bool TeamMode(){
        // Only these two modes count as team modes; any other value, including null, returns
        // false.
        if(gameMode=="Team Deathmatch" || gameMode=="Capture the flag"){
            return true;
        }
        return false;
    }
}
