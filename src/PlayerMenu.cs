/*
 * A menu version of a player that colors its team marker and body from the Theme object. It gives
 * its controller id to movement and aim but passes null for the Player, so movement skips the
 * alive check.
 */
using UnityEngine;

public class PlayerMenu : MonoBehaviour {
	Transform body;

	public PlayerMovement playerMovement;
	public PlayerAim playerAim;
	
	public int teamId;
	public int playerId;

	private int controllerId;
	private Color[] teamColor = new Color[2];

	[RPC]
	public void CreatePlayer(int pid, int tid, int cid, int playerColor) {
		this.playerId = pid;
		this.teamId = tid;
		this.controllerId = cid;

		// Team 0 means no team, so the team marker is hidden.
		if (teamId == 0) {
			transform.Find("TeamColor").GetComponent<SpriteRenderer>().enabled = false;
		}else{
			transform.Find("TeamColor").GetComponent<SpriteRenderer>().color = GameObject.Find("Theme").GetComponent<Themes>().GetTeamColor(this.teamId);
		}
		
		transform.Find("Body").gameObject.GetComponent<SpriteRenderer>().color = GameObject.Find("Theme").GetComponent<Themes>().GetPlayerColor(playerColor);
		
		playerMovement.Init (null, this.controllerId);
		playerAim.Init (null, this.controllerId);
	}

	// Use this for initialization
	void Start () {
		// Channel values are written on a 0–255 scale and divided by 255 to fit Color's 0–1 range.
		teamColor[0] = new Color(255f/255f, 84f/255f, 44f/255f);
		teamColor[1] = new Color(46f/255f, 156f/255f, 255f/255f);

		body = transform.Find ("Body");
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
