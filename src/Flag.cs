/*
 * A capture-the-flag flag whose state changes on trigger contacts and is replicated to all peers
 * by RPC. An enemy touching it picks it up. A teammate touching it while it is dropped returns it
 * to its starting position. A teammate holding a flag scores at it.
 */
using UnityEngine;

public class Flag : MonoBehaviour {
	
	Vector3 basePosition;
	public int teamId;

	bool isPicked;
	bool isDropped;

	void Start() {
		// The starting position is remembered so that FlagReturned can move the flag back to it.
		basePosition = transform.position;
		
		if(teamId == 1) {
			gameObject.GetComponent<SpriteRenderer>().color = GameObject.Find("Theme").GetComponent<Themes>().GetTeamColor(teamId);
		} else if(teamId == 2) {
			gameObject.GetComponent<SpriteRenderer>().color = GameObject.Find("Theme").GetComponent<Themes>().GetTeamColor(teamId);
		}
	}

	void Update() {
		
	}
	
	void OnTriggerEnter2D(Collider2D col) {
		// The Player is looked up on the collider's parent, so colliders without a parent are
		// ignored. A flag that has been picked up takes no further contacts.
		if(col.transform.parent == null || isPicked)
			return;
		
		Player player = col.transform.parent.gameObject.GetComponent<Player>();
		if(player) {
			if(player.teamId == teamId) {
				if(isDropped) {
					GetComponent<NetworkView>().RPC("FlagReturned", RPCMode.All);
				} else if(player.IsHoldingFlag()) {
					player.FlagScore();
				}
			} else {
				if(player.IsAlive()) {
					GetComponent<NetworkView>().RPC("FlagPicked", RPCMode.All);
					player.CarryFlag(this);
				}
			}
		}
		
	}

	[RPC]
	void FlagPicked() {
		// The flag is hidden rather than destroyed while carried, so FlagDropped can show it again
		// at the drop point.
		GetComponent<Renderer>().enabled = false;
		isPicked = true;
	}
	
	[RPC]
	public void FlagDropped(Vector3 pos) {
		GetComponent<Renderer>().enabled = true;
		isPicked = false;
		isDropped = true;
		transform.position = pos;
	}
	
	[RPC]
	public void FlagReturned() {
		GetComponent<Renderer>().enabled = true;
		isPicked = false;
		isDropped = false;
		transform.position = basePosition;
	}
	
	[RPC]
	void DestroyFlag() {
		Destroy(transform.parent.gameObject);
	}
	
}
