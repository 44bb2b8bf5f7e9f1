using UnityEngine;

public class PlayerMovement : MonoBehaviour {

	Player player;
	PlayerSync sync;

	/// <summary>
	/// The speed is in units per second at full axis input.
	/// </summary>
	float walkSpeed = 2f;

	// keep track of current velocity
	Vector2 movement = new Vector2 (0, 0);
	private Vector3 syncPos;

	private int controllerId = -1; // 0 is a mouse and keyboard

	void Start () {
		sync = GetComponent<PlayerSync> ();
	}

	public void Init(Player p, int cid){
		this.controllerId = cid;
		this.player = p;
	}

	void Update () {
		// if controll is local 
		if (GetComponent<NetworkView> ().isMine) {
			// controller for window builds
			InputMovement ();
		}else{
			// sync for clients
			SyncedMovement();
		}
	}

	// walk animation
	void Walk() {
		GetComponent<Animator> ().SetTrigger ("Walk");
	}

	// moving ingame
	void InputMovement() {
		// if player is not alive or the player is missing a control id
		if (this.controllerId == -1 || player != null && !player.IsAlive ())
			return;

		// assign movment for axis
		movement = new Vector3(walkSpeed * Input.GetAxis("Controls_" + controllerId +"_Horizontal"), walkSpeed * Input.GetAxis("Controls_" + controllerId +"_Vertical"));
		
		// set movement
		GetComponent<Rigidbody2D> ().velocity = movement;

		// on the move, do an animation!
		if (GetComponent<Rigidbody2D> ().velocity.x != 0 || GetComponent<Rigidbody2D> ().velocity.y != 0) {
			Walk();
		}
	}

	// gets players position from the PlayerSync script
	void SyncedMovement(){
		// jump straight to the synced position when hidden or too far away
		if (transform.position.z == -20 || sync.syncPos.z == -20 || Mathf.Abs (Vector3.Distance (sync.syncPos, transform.position)) > 1) {
			transform.position = sync.syncPos;
		} else {
			// move player in between
			Vector3 prevPos = transform.position;
			transform.position = Vector3.Lerp(transform.position, sync.syncPos, Time.deltaTime * 10);
			
			// if the distance is big enough, move and walk
			if (Vector3.Distance (prevPos, transform.position) > 0.01f) {
				Walk ();
			}
		}
	}
}
