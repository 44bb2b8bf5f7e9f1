/*
 * Holds the level's spawn points and flags as arrays set in the inspector.
 */
using UnityEngine;

public class Level : MonoBehaviour {

	public Spawnpoint[] spawnPoints;
	public Flag[] flags;
}
