/*
 * Sends position and pointer angle over a NetworkView. The owner writes them, and the other peers
 * read them into syncPos and syncAngle.
 */
using UnityEngine;

public class PlayerSync : MonoBehaviour {

	public Vector3 syncPos; 
	float angle;
	public float syncAngle;

	public void SetAngle(float a){
		this.angle = a;
	}

	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info){
		if (stream.isWriting) {
			Vector3 syncPos = transform.position;
			stream.Serialize (ref syncPos);
			stream.Serialize (ref angle);
		} else {
			stream.Serialize(ref syncPos);
			stream.Serialize(ref syncAngle);
		}
	}
}
