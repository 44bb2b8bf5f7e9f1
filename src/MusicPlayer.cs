/*
 * Survives scene loads and starts the attached audio source five seconds after Start.
 */
using UnityEngine;
using System.Collections;

public class MusicPlayer : MonoBehaviour {

	void Start () {
		DontDestroyOnLoad (gameObject);
		StartCoroutine ("Play");
	}

	IEnumerator Play(){
		yield return new WaitForSeconds (5f);
		GetComponent<AudioSource> ().Play ();
	}
}
