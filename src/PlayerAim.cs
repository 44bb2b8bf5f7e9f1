using UnityEngine;

public class PlayerAim : MonoBehaviour {

	GameController gameController;

	public GameObject bullet;
	Transform body;
	Transform pointer;
	Player player;
	PlayerSync sync;

	bool triggerHeld;
	Vector2 pointerDirection = new Vector2(0,1);

	public bool canShoot = true;
	public int bullets;

	public AudioClip empty;
	public AudioClip shoot;
	private float angle;
	private float syncAngle;
	private int controllerId = -1;

	public void Init(Player p, int cid){
		this.controllerId = cid;
		this.player = p;
	}

	void Start () {
		body = transform.Find("Body");
		pointer = body.Find ("Pointer");

		sync = GetComponent<PlayerSync> ();

		if (gameController == null && GameObject.Find ("Logic") != null) {
			gameController = GameObject.Find ("Logic").GetComponent<GameController>();
		}
	}

	void Update () {
		// if controll is local 
		if (GetComponent<NetworkView> ().isMine) {
			RotatePointer();

			if(canShoot){
				// check if trigger is pulled
				bool triggerPulled = false;
				// Any non-zero fire axis counts as a pull, so analog triggers work either way.
				if(Input.GetAxis("Controls_" + controllerId +"_Fire") > 0 || Input.GetAxis("Controls_" + controllerId +"_Fire") < 0)
					triggerPulled = true;
				
				// dont shoot when the game is over or when the player is not alive
				if(gameController.gameEnd || !player.IsAlive()){
					return;
				}
				
				// A shot needs a new press, not a held trigger. An empty press plays the empty
				// sound for everyone.
				if(!triggerHeld && triggerPulled && bullets > 0){
					ShootBullet();
				}else if(!triggerHeld && triggerPulled){
					GetComponent<NetworkView>().RPC("NoBullets", RPCMode.All);
				}
				
				// This is skipped when the game ends or the player is dead, so triggerHeld keeps
				// its last value.
				triggerHeld = triggerPulled;
			}
		}else{
			SyncedPointer();
		}
	}

	// shoot a bullet in the same direction as the pointer
	[RPC]
	void ShootBullet() {
		// decrease bullets
		bullets -= 1;
		
		// update icon
		gameController.GetComponent<NetworkView> ().RPC ("SetPlayerIconBullets", RPCMode.All, player.playerId, bullets);
		
		// instantiate bullet
		GameObject b = Network.Instantiate (bullet, body.position, transform.rotation, 0) as GameObject;
		
		// ignore collision with self
		Physics2D.IgnoreCollision (body.GetComponent<Collider2D> (), b.GetComponent<Collider2D> ());
		
		// assign bullet properties
		b.GetComponent<Bullet> ().Create (player, body, pointerDirection, body.position);

		// play sound for other players
		GetComponent<NetworkView>().RPC("BulletShot", RPCMode.All);
	}

	// play the shoot audioclip
	[RPC]
	void BulletShot(){
		GetComponent<AudioSource>().clip = shoot;
		GetComponent<AudioSource>().Play();
	}

	// play the sound there player has no bullets left
	[RPC]
	void NoBullets(){
		GetComponent<AudioSource>().clip = empty;
		GetComponent<AudioSource>().Play();
	}

	// rotate the pointer with the left stick on a controller or towards the mouse pos on a pc
	void RotatePointer() {
		// controller
		if (controllerId != 0 && (Input.GetAxis("Controls_" + controllerId +"_HorizontalAim") != 0f || Input.GetAxis("Controls_" + controllerId +"_VerticalAim") != 0f)){
			// get angle axis
			pointerDirection = new Vector2(Input.GetAxis("Controls_" + controllerId +"_HorizontalAim"), Input.GetAxis("Controls_" + controllerId +"_VerticalAim"));
			// The angle is measured from up, anticlockwise, in whole degrees: a stick at (1,0)
			// gives -90.
			angle = Mathf.Round(Mathf.Atan2(-pointerDirection.x, pointerDirection.y) * 180 / Mathf.PI);
			sync.SetAngle(angle);
			// set angle axis
			pointer.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		}else if(controllerId == 0){
			// mouse
			Vector3 mouse = Input.mousePosition;
			Vector3 characterPosition = Camera.main.WorldToScreenPoint(body.transform.position);
			
			// get angle towards mouse
			pointerDirection = new Vector2(mouse.x - characterPosition.x, mouse.y - characterPosition.y);
			angle = Mathf.Round(Mathf.Atan2(-pointerDirection.x, pointerDirection.y) * 180 / Mathf.PI);
			sync.SetAngle(angle);
			// set angle
			pointer.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		}
	}

	// sync pointer for host, client
	void SyncedPointer(){
		// Pointer is null until Start runs.
		if (this.pointer != null) {
			pointer.rotation = Quaternion.AngleAxis (sync.syncAngle, Vector3.forward);
		}
	}
}
