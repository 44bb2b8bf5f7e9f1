/*
 * Runs a match from the host: it starts the chosen mode, counts down the clock, hands out bullets
 * at intervals, keeps team scores and the number of players alive, and then ends the match or
 * starts a new round. Every change is broadcast through this object's NetworkView to RPC methods
 * such as HudController's SetTimer and SetRound, so all peers show the same state. The gameEnd
 * flag, set through GameHasEnd, blocks score changes between rounds and after the match.
 * StartGameMode must run first, because it stores the PlayerController and mode that the later
 * calls rely on.
 */
using UnityEngine;
using System.Collections;
using System.Timers;

public class GameController : MonoBehaviour {
    
    private PlayerController playerController;

    public int maxBullets=5;
    public int numberBullets=3;
    private int bulletRespawnTime=5;

    public int timeLeft=120;

    private string gameMode;

    public bool gameEnd=false;

    /// <summary>
    /// Indexed by teamId-1, so team ids 1 and 2 use slots 0 and 1.
    /// </summary>
    private int[] teamScore=new int[2];
    private Color[] teamColor=new Color[2];

    private int round=1;
    private int maxround=15;

    private int playersAlive;

    void Start(){
        // Channels are written on a 0–255 scale and divided by 255 because Color takes floats from
        // 0 to 1; for example, 84/255 is about 0.33.
        teamColor[0]=new Color(255f/255f,84f/255f,44f/255f);
        teamColor[1]=new Color(46f/255f,156f/255f,255f/255f);
    }

    [RPC]
    public void StartGameMode(string gm, PlayerController pc){
        gameMode=gm;
        playerController=pc;
        playersAlive=pc.NumberOfPlayers();

        // OthersBuffered keeps the mode in the RPC buffer so peers that connect later still
        // receive it; the host set its own copy above.
        GetComponent<NetworkView>().RPC("SetGameMode",RPCMode.OthersBuffered,gameMode);
        GetComponent<NetworkView>().RPC("SetTimer",RPCMode.All,timeLeft);

        // Timed modes start the one-second countdown, while Last Man Standing has no clock and
        // shows the round number in the timer text instead.
        switch (gameMode){
            case "Deathmatch":
                StartCoroutine("Timer");
                break;
            case "Team Deathmatch":
                StartCoroutine("Timer");
                break;
            case "Capture the flag":
                StartCoroutine("Timer");
                break;
            case "Last Man Standing":
                GetComponent<NetworkView>().RPC("SetRound",RPCMode.All,round);
                break;
        }
        GetComponent<NetworkView>().RPC("SetPlayersBullet",RPCMode.All,numberBullets);
        StartCoroutine("RespawnBullet");
    }

    [RPC]
    private void SetGameMode(string gm){
        gameMode=gm;
    }

    private void GameEnd(){
        StopCoroutine("RespawnBullet");
        GetComponent<NetworkView>().RPC("GameHasEnd",RPCMode.All,true);
        
        Bullet[] bullets=FindObjectsOfType<Bullet>();

        for(int i=0;i<bullets.Length;i++){
            // Clearing each bullet's buffered RPCs before destroying it stops them from being
            // replayed to peers that connect later.
            Network.RemoveRPCs(bullets[i].GetComponent<NetworkView>().viewID);
            Network.Destroy(bullets[i].gameObject);
        }

        GetComponent<NetworkView>().RPC("HideTimer",RPCMode.All);
        GetComponent<NetworkView>().RPC("HideScoreBoard",RPCMode.All);

        playerController.GenerateScoreList();

        GetComponent<NetworkView>().RPC("SetHeadScorelist",RPCMode.All,gameMode,teamScore[0],teamScore[1]);

        if(GameObject.Find("GameData").GetComponent<GameInfo>().IsMultiplayer()){
            GetComponent<NetworkView>().RPC("StartShowMenuButtons",RPCMode.All);
        } else {
            GetComponent<HudController>().StartCoroutine("ShowMenuButtons");
        }
    }

    /// <summary>
    /// While gameEnd is true during the 3-second pause, no score changes; the survivor count is
    /// read again only after the respawn.
    /// </summary>
    IEnumerator NewRound(){
        StopCoroutine("RespawnBullet");
        GetComponent<NetworkView>().RPC("GameHasEnd",RPCMode.All,true);

        Bullet[] bullets=FindObjectsOfType<Bullet>();
        for(int i=0;i<bullets.Length;i++){
            Network.RemoveRPCs(bullets[i].GetComponent<NetworkView>().viewID);
            Network.Destroy(bullets[i].gameObject);
        }

        round++;
        GetComponent<NetworkView>().RPC("SetRound",RPCMode.All,round);
        GetComponent<NetworkView>().RPC("RespawnPlayers",RPCMode.All);
        yield return new WaitForSeconds(3);
        playersAlive=playerController.NumberOfPlayers();
        GetComponent<NetworkView>().RPC("GameHasEnd",RPCMode.All,false);
        StartCoroutine("RespawnBullet");
    }

    [RPC]
    private void GameHasEnd(bool b){
        gameEnd=b;
    }

    /// <summary>
    /// Reschedules itself once a second; starting from 120, GameEnd runs on the 120th tick, when
    /// timeLeft reaches exactly 0.
    /// </summary>
    IEnumerator Timer(){
        yield return new WaitForSeconds(1);
        timeLeft--;
        GetComponent<NetworkView>().RPC("SetTimer",RPCMode.All,timeLeft);
        if (timeLeft == 0){
            GameEnd();
        } else {
            StartCoroutine("Timer");
        }
    }

    IEnumerator RespawnBullet(){
        // In Last Man Standing timeLeft stays at its start value, so bullets keep coming until
        // StopCoroutine ends this.
        yield return new WaitForSeconds(bulletRespawnTime);
        if(timeLeft>0){
            GetComponent<NetworkView>().RPC("GivePlayersBullet",RPCMode.All,1);
            StartCoroutine("RespawnBullet");
        }
    }

    [RPC]
    public void ChangeScoreTeam(int teamId, int value){
        // Only the host changes the score; it then sends the new total to everyone.
        if(Network.isClient){
            return;
        }

        if(!gameEnd){
            teamScore[teamId-1]+=value;

            GetComponent<NetworkView>().RPC("UpdateTeamScore",RPCMode.All,teamId,teamScore[teamId-1]);
        }
    }

    [RPC]
    public void PlayerDied(){
        playersAlive--;
        // With 4 players, the third death leaves 1, which awards that player and then ends the
        // match once round reaches maxround (15) or starts the next round.
        if(playersAlive==1){
            GetComponent<NetworkView>().RPC("AwardLastManStanding",RPCMode.All);
            if(round>=maxround){
                GameEnd();
            } else {
                StartCoroutine("NewRound");
            }
        }
    }

    public bool CanRespawn(){
        // No individual respawn in Last Man Standing; players return only through RespawnPlayers
        // in NewRound.
        if(gameMode=="Last Man Standing"){
            return false;
        }
        return true;
    }

    public Color GetTeamColor(int teamId){
        return teamColor[teamId-1];
    }

    public string GetGameMode(){
        return gameMode;
    }

    public void Restart(bool multiplayer){
        if(multiplayer){
            GetComponent<NetworkView>().RPC("ToLobby",RPCMode.All);
        } else {
            // In single player, the current scene is reloaded; in multiplayer, every peer goes to
            // the Lobby scene.
            Application.LoadLevel(Application.loadedLevelName);
        }
    }

    [RPC]
    private void ToLobby(){
        Application.LoadLevel("Lobby");
    }

    public void BackToMenu(bool isClient){
        // Removes the GameData session object; the host also unregisters from the master server
        // before disconnecting.
        Destroy(GameObject.Find("GameData"));

            if(Network.isServer){
                MasterServer.UnregisterHost();
            }
        Network.Disconnect();
    }
}
