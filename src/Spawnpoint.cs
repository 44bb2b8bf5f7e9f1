/*
 * Hides its renderer and, each time its position is handed out, stays flagged used for two seconds
 * so spawn lookups skip it.
 */
using UnityEngine;
using System.Collections;

public class Spawnpoint : MonoBehaviour
{
	public int teamId;
	public bool isUsed;

	void Start()
	{
		GetComponent<Renderer>().enabled = false;
	}

	public Vector3 GetPosition()
	{
		StartCoroutine("SpawnPointUsed");

		return transform.position;
	}

	IEnumerator SpawnPointUsed()
	{
		isUsed = true;
		yield return new WaitForSeconds(2f);
		isUsed = false;
	}

	public bool IsUsed()
	{
		return isUsed;
	}
}
