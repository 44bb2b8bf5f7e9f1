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

	public void Create(Player p, Transform body, Vector2 inDirection, Vector3 startPosition) {
		
		player = p;
		
		StartCoroutine(Spawn(body));
		
		SetDirection(inDirection);
		
		GetComponent<NetworkView>().RPC("BulletStart", RPCMode.Others, startPosition, MySuper.MySuperClass.ToVector3(GetComponent<Rigidbody2D>().velocity));
		
		InvokeRepeating("KeepBulletUpdate", 1, 1f);
		
	}
	
	[RPC]
	void BulletStart(Vector3 pos, Vector3 vel, NetworkMessageInfo info) {
		
		Vector3 newPos = vel * (float)(Network.time - info.timestamp);
		transform.position = pos + newPos;
		GetComponent<Rigidbody2D>().velocity = vel;
		gameObject.layer = LayerMask.NameToLayer("BulletOther");
		
	}
	
	void KeepBulletUpdate() {
		
		GetComponent<NetworkView>().RPC("BulletUpdate", RPCMode.Others, transform.position, MySuper.MySuperClass.ToVector3(GetComponent<Rigidbody2D>().velocity));
		
	}
	
	[RPC]
	void BulletUpdate(Vector3 pos, Vector3 vel, NetworkMessageInfo info) {
		
		Vector3 newPos = vel * (float)(Network.time - info.timestamp);
		float distance = Vector3.Distance(transform.position, pos + newPos);
		
		if(distance>0.1f) {
			transform.position = pos + newPos;
			GetComponent<Rigidbody2D>().velocity = vel;
		}
		
	}

	void ReflectDirection(Vector2 CollisionNormal) {
		GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		direction = Vector3.Reflect(direction, CollisionNormal);
		SetDirection(direction);
		GetComponent<AudioSource>().Play();
	}
	void SetDirection(Vector3 i) {
		
		Vector2 val = MySuper.MySuperClass.ToVector2(i);
		
		if(!GetComponent<Rigidbody2D>())
			return;
	
		direction = val;
		direction.Normalize();
		GetComponent<Rigidbody2D>().velocity = direction * bulletSpeed;
	}
	void OnCollisionEnter2D(Collision2D collision) {
		Player col = collision.gameObject.GetComponent<Player>();
		Bullet col2 = collision.gameObject.GetComponent<Bullet>();
		
		if(col && GetComponent<NetworkView>().isMine) {
			
			if(col.respawned) {
				return;
			}
			
			if(player.playerId == col.playerId) {
				col.PlayerHit(true);
				GameObject.Find("Messages").GetComponent<NetworkView>().RPC("CreateMessage", RPCMode.All, col.playerId, col.playerColor, col.playerId, col.playerColor);
			} else {
				player.PlayerKill(col.teamId);
				col.PlayerHit(false);
				GameObject.Find("Messages").GetComponent<NetworkView>().RPC("CreateMessage", RPCMode.All, player.playerId, player.playerColor, col.playerId, col.playerColor);
			}
			
			DestroyBullet();
			
		} else if(col2 && GetComponent<NetworkView>().isMine) {
			
			DestroyBullet();
			col2.DestroyBullet();
			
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
		Network.RemoveRPCs(GetComponent<NetworkView>().viewID);
		Network.Destroy(gameObject);
	}
	
}
