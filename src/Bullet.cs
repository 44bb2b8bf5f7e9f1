/*
 * Drives a networked projectile. The owning peer sets its velocity and tells the other peers where
 * it started. Every second it resends position and velocity, so remote copies can correct drift by
 * extrapolating from the message timestamp. Hits are resolved only on the owning peer, which
 * reports kills and self-kills to the "Messages" object and destroys the bullet on all peers. Any
 * other collision just plays a sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bullet : MonoBehaviour {
	
	Player player;
	Vector2 direction;
	float bulletSpeed = 4f;
	
	void Start() {
		GetComponent<SpriteRenderer>().color = GameObject.Find("Theme").GetComponent<Themes>().GetBulletColor();
	}

	/// <summary>
	/// Called on the spawning peer. SetDirection must run before the RPC, because the velocity sent
	/// to other peers is read from the Rigidbody2D that SetDirection fills in.
	/// </summary>
	public void Create(Player p, Transform body, Vector2 inDirection, Vector3 startPosition) {
		
		player = p;
		
		// Spawn turns collision with the shooter's body back on after 0.2 s.
		StartCoroutine(Spawn(body));
		
		SetDirection(inDirection);
		
		GetComponent<NetworkView>().RPC("BulletStart", RPCMode.Others, startPosition, MySuper.MySuperClass.ToVector3(GetComponent<Rigidbody2D>().velocity));
		
		// The first resync is sent after 1 s, and then one every second.
		InvokeRepeating("KeepBulletUpdate", 1, 1f);
		
	}
	
	[RPC]
	void BulletStart(Vector3 pos, Vector3 vel, NetworkMessageInfo info) {
		
		// Extrapolates by the message's transit time. With velocity (4,0,0) and 0.05 s of delay,
		// the copy is placed 0.2 units ahead of the sent position.
		Vector3 newPos = vel * (float)(Network.time - info.timestamp);
		transform.position = pos + newPos;
		GetComponent<Rigidbody2D>().velocity = vel;
		// The "BulletOther" layer marks copies that are not owned by this peer.
		gameObject.layer = LayerMask.NameToLayer("BulletOther");
		
	}
	
	void KeepBulletUpdate() {
		
		GetComponent<NetworkView>().RPC("BulletUpdate", RPCMode.Others, transform.position, MySuper.MySuperClass.ToVector3(GetComponent<Rigidbody2D>().velocity));
		
	}
	
	[RPC]
	void BulletUpdate(Vector3 pos, Vector3 vel, NetworkMessageInfo info) {
		
		Vector3 newPos = vel * (float)(Network.time - info.timestamp);
		float distance = Vector3.Distance(transform.position, pos + newPos);
		
		// The copy only snaps when it has drifted more than 0.1 units from the extrapolated point,
		// so small differences don't cause jitter.
		if(distance>0.1f) {
			transform.position = pos + newPos;
			GetComponent<Rigidbody2D>().velocity = vel;
		}
		
	}

	void ReflectDirection(Vector2 collisionNormal) {
		GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		direction = Vector3.Reflect(direction, collisionNormal);
		SetDirection(direction);
		GetComponent<AudioSource>().Play();
	}
	void SetDirection(Vector3 newDirection) {
		
		// Does nothing when the object has no Rigidbody2D.
		if(!GetComponent<Rigidbody2D>())
			return;
	
		direction = MySuper.MySuperClass.ToVector2(newDirection);
		// Normalising keeps the speed at bulletSpeed whatever the input length. For example, (3,4)
		// becomes (0.6,0.8), which gives a velocity of (2.4,3.2).
		direction.Normalize();
		GetComponent<Rigidbody2D>().velocity = direction * bulletSpeed;
	}
	void OnCollisionEnter2D(Collision2D collision) {
		Player hitPlayer = collision.gameObject.GetComponent<Player>();
		Bullet hitBullet = collision.gameObject.GetComponent<Bullet>();
		
		// Only the owner's copy decides hits. A player flagged as respawned takes no hit, and the
		// bullet survives.
		if(hitPlayer && GetComponent<NetworkView>().isMine) {
			
			if(hitPlayer.respawned) {
				return;
			}
			
			// A matching playerId means the shooter hit himself. The message then names the victim
			// as both killer and killed, and no kill is credited.
			if(player.playerId == hitPlayer.playerId) {
				hitPlayer.PlayerHit(true);
				GameObject.Find("Messages").GetComponent<NetworkView>().RPC("CreateMessage", RPCMode.All, hitPlayer.playerId, hitPlayer.playerColor, hitPlayer.playerId, hitPlayer.playerColor);
			} else {
				player.PlayerKill(hitPlayer.teamId);
				hitPlayer.PlayerHit(false);
				GameObject.Find("Messages").GetComponent<NetworkView>().RPC("CreateMessage", RPCMode.All, player.playerId, player.playerColor, hitPlayer.playerId, hitPlayer.playerColor);
			}
			
			DestroyBullet();
			
		} else if(hitBullet && GetComponent<NetworkView>().isMine) {
			
			// When two bullets collide, both are destroyed.
			DestroyBullet();
			hitBullet.DestroyBullet();
			
		} else {
			GetComponent<AudioSource>().Play();
		}
	}

	void OnCollisionExit2D(Collision2D collision) {

	}
	
	IEnumerator Spawn(Transform body) {
		yield return new WaitForSeconds(0.2f); 
		Physics2D.IgnoreCollision(body.GetComponent<Collider2D>(), GetComponent<Collider2D>(), false);
	}
	
	[RPC]
	public void DestroyBullet() {
		// The view's buffered RPCs are removed before the object is destroyed on all peers.
		Network.RemoveRPCs(GetComponent<NetworkView>().viewID);
		Network.Destroy(gameObject);
	}
	
}
