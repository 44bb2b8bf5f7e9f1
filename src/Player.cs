using UnityEngine;
using System.Collections;

public class Player : MonoBehaviour {

	GameController gameController;
	Transform body;

	// prefabs used in the player object
	public GameObject bullet;
	public PlayerMovement playerMovement;
	public PlayerAim playerAim;

	// used to check for the spawnprotection and to check if the player can interact with the flags
	public bool respawned;

	// track players team
	public int teamId;

	// track player
	public int playerId;

	// coloraId of player that is used by the colorpicker
	public int playerColor;

	// control id to check which controls to use to controll the player
	public int controllerId; // 0 is a mouse and keyboard

	// NetworkPlayer object for host and client control
	public NetworkPlayer networkPlayer;

	private bool alive = true;

	private Flag holdingFlag;

	[RPC]
	public void CreatePlayer(int pid, int tid, int cid, int pc, NetworkPlayer np) {
		if(gameController == null){
			gameController = GameObject.Find("Logic").GetComponent<GameController>();
		}

		playerId = pid;
		teamId = tid;
		controllerId = cid;
		playerColor = pc;
		networkPlayer = np;

		if (teamId == 0) {
			transform.Find("TeamColor").GetComponent<SpriteRenderer>().enabled = false;
		}else{
			transform.Find("TeamColor").GetComponent<SpriteRenderer>().color = GameObject.Find("Theme").GetComponent<Themes>().GetTeamColor(teamId);
		}
		
		transform.Find("Body").gameObject.GetComponent<SpriteRenderer>().color = GameObject.Find("Theme").GetComponent<Themes>().GetPlayerColor(playerColor);

		// The movement and aim scripts read the controller id from here, so input stays off until
		// this call.
		playerMovement.Init (this, controllerId);
		playerAim.Init (this, controllerId);
	}

	void Start () {
		body = transform.Find ("Body");

		if(gameController == null){
			gameController = GameObject.Find("Logic").GetComponent<GameController>();
		}

		// show the players bullets on the player icon
		gameController.GetComponent<NetworkView> ().RPC ("SetPlayerIconBullets", RPCMode.All, playerId, playerAim.bullets);

		// start spawn protection (spawn startup)
		StartCoroutine ("SpawnProtection");
	}

	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info){
		
	}

	// when a player gets hit with a bullet
	public void PlayerHit(bool suicide){
		// self image for scoreboard
		if (suicide) {
			// A suicide costs a point outside Last Man Standing and a team point in Team
			// Deathmatch, and deaths are counted for it as well.
			UpdatePlayerInfo(1, playerId, "suicides");
			
			if(gameController.GetGameMode() != "Last Man Standing")
				UpdatePlayerInfo(-1, playerId, "score");
			
			if(gameController.GetGameMode() == "Team Deathmatch")
				ChangeScoreTeam(teamId, -1);
			
			SetPlayerIconScore();
		}


		// remove health or respawn
		UpdatePlayerInfo(1, playerId, "deaths");

		// The death goes to all peers first, so every copy leaves the Player layer and stops
		// moving before the flag is dropped where the player fell.
		GetComponent<NetworkView>().RPC ("PlayerDied", RPCMode.All);

		if (holdingFlag != null) {
			holdingFlag.GetComponent<NetworkView>().RPC("FlagDropped", RPCMode.All, this.transform.position);
			holdingFlag = null;
		}
		
		// remove life or respawn if last man standing
		if (gameController.CanRespawn ()) {
			// respawn in a second
			GetComponent<NetworkView>().RPC ("StartRespawn", RPCMode.All);
		} else {
			// Without respawns, the death is reported to whoever holds GameController: the server
			// directly, a client by RPC.
			if(Network.isClient){
				// this is a client
				gameController.gameObject.GetComponent<NetworkView>().RPC("PlayerDied", RPCMode.Server);
			}else{
				gameController.PlayerDied();
			}
		}
	}

	[RPC]
	void PlayerDied(){
		alive = false;
		// remove velocity
		GetComponent<Rigidbody2D> ().velocity = Vector3.zero;
		
		// The protected layer stays until SpawnProtection puts the player back on the Player
		// layer.
		ChangePlayerLayer ("PlayerProtect");

		// trigger die animation
		GetComponent<Animator> ().SetTrigger ("Die");
	}

	public void PlayerHide(){
		// A z of -20 marks a hidden player; PlayerMovement snaps rather than lerps to or from it.
		transform.position = new Vector3 (0, 0, -20);
	}

	// player killed someone else or his team
	public void PlayerKill(int tid){
		// if there is no team or not in the same team, differend victim
		if (tid == 0 || tid != teamId) {
			UpdatePlayerInfo(1, playerId, "kills");
			
			if(gameController.GetGameMode() != "Last Man Standing"){
				UpdatePlayerInfo(1, playerId, "score");
				
				// A kill refills one bullet, but not in Last Man Standing.
				AddBullet(1);
			}
			
			if(gameController.GetGameMode() == "Team Deathmatch")
				ChangeScoreTeam(teamId, 1);
			
		} else {
			UpdatePlayerInfo(-1, playerId, "score");
			
			UpdatePlayerInfo(1, playerId, "teamkills");
			
			
			if(gameController.GetGameMode() == "Team Deathmatch")
				ChangeScoreTeam(teamId, -1);
		}
	}

	// add an amount of bullets to this player
	[RPC]
	public void AddBullet(int value){
		// Nothing is sent when the player is already full. With max 5 and 4 bullets, adding 3
		// gives 5.
		if (playerAim.bullets < gameController.maxBullets) {
			playerAim.bullets += value;
			if (playerAim.bullets > gameController.maxBullets) {
				playerAim.bullets = gameController.maxBullets;
			}

			gameController.GetComponent<NetworkView>().RPC("SetPlayerIconBullets", RPCMode.All, playerId, playerAim.bullets);
		}
	}

	[RPC]
	public void SetBullets(int value){
		playerAim.bullets = value;
		
		gameController.GetComponent<NetworkView>().RPC("SetPlayerIconBullets", RPCMode.All, playerId, playerAim.bullets);
	}

	[RPC]
	void StartRespawn() {
		StartCoroutine ("Respawn");
	}


	// drop the flag if holding one, then respawn on a spawn point after a few seconds
	public IEnumerator Respawn(){
		// The flag is dropped again here in case a respawn starts without PlayerHit.
		if (holdingFlag != null) {
			holdingFlag.GetComponent<NetworkView>().RPC("FlagDropped", RPCMode.All, this.transform.position);
			holdingFlag = null;
		}

		// Wait 3 seconds before coming back to life.
		yield return new WaitForSeconds (3);

		// trigger respawn animation
		gameObject.GetComponent<Animator> ().SetTrigger ("Respawn");

		alive = true;

		// assign random spawn point
		if (GetComponent<NetworkView> ().isMine) {
			// Network player "0" is the server, which calls the spawn point code directly and
			// skips the RPC.
			if(networkPlayer.ToString() != "0"){
				gameController.gameObject.GetComponent<NetworkView>().RPC ("GetSpawnPoint", RPCMode.Server, teamId, playerId, networkPlayer);
			}else{
				gameController.gameObject.GetComponent<PlayerController>().GetSpawnPoint(teamId, playerId, networkPlayer);
			}
		}
	}

	// called from the GetSpawnPoint() function to start the spawn protection
	[RPC]
	public void ReceiveSpawnpoint(Vector3 point){
		// assign x and y position
		transform.position = point;

		// start spawn protection
		GetComponent<NetworkView>().RPC ("StartSpawnProtection", RPCMode.All);
	}

	[RPC]
	void StartSpawnProtection() {
		StartCoroutine ("SpawnProtection");
	}

	// spawn protection period
	IEnumerator SpawnProtection(){
		// The respawned flag is on for 2 seconds, and it keeps the player away from flags.
		respawned = true;
		
		yield return new WaitForSeconds (2);

		// change back to normal layer
		ChangePlayerLayer ("Player");
		
		respawned = false;
	}

	// player scored with the flag!
	public void FlagScore(){
		if (holdingFlag != null) {
			holdingFlag.GetComponent<NetworkView>().RPC("FlagReturned", RPCMode.All);
			holdingFlag = null;
			
			// A flag capture adds one team point and three player points.
			ChangeScoreTeam(teamId, 1);
			
			UpdatePlayerInfo(3, playerId, "score");
		}
	}

	// player retrieved the flag!
	public void CarryFlag(Flag f){
		holdingFlag = f;
	}

	public bool IsHoldingFlag(){
		if (holdingFlag != null)
			return true;
		else
			return false;
	}
	
	// update score on playericon
	void SetPlayerIconScore(){
		// The server works out the score and sends it back.
		gameController.gameObject.GetComponent<NetworkView> ().RPC ("UpdatePlayerScore", RPCMode.Server, playerId);
	}

	// update playeridon for bullets and score
	public void UpdatePlayerIcon(){
		// update player score
		SetPlayerIconScore ();
		
		// update bullets left, too
		gameController.gameObject.GetComponent<NetworkView> ().RPC ("SetPlayerIconBullets", RPCMode.All, playerId, playerAim.bullets);
	}
	
	public bool IsAlive(){
		return alive;
	}

	// set players layer and all children
	void ChangePlayerLayer(string l){

		// change to players layer
		gameObject.layer = LayerMask.NameToLayer (l);
		
		// loop trough all children and change layer
		foreach (Transform child in transform) {
			child.gameObject.layer = LayerMask.NameToLayer (l);
		}
	}
	
	// updates the playerinfo for score board communication
	void UpdatePlayerInfo(int value, int pid, string str){
		// Stats are only changed by whoever holds GameController: clients forward them, and the
		// host applies them directly.
		if (Network.isClient) {
			gameController.gameObject.GetComponent<NetworkView>().RPC("UpdatePlayerInfo", RPCMode.Server, value, pid, str);
		}else{
			gameController.gameObject.GetComponent<PlayerController>().UpdatePlayerInfo(value, pid, str);
		}
	}

	// used to change score for team deathmatch, either the client or host calls the function
	void ChangeScoreTeam(int teamId, int value){
		if (Network.isClient) {
			gameController.gameObject.GetComponent<NetworkView>().RPC("ChangeScoreTeam", RPCMode.Server, teamId, value);
		}else{
			gameController.ChangeScoreTeam(teamId, value);
		}
	}
}
