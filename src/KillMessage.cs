/*
 * Shows one kill-feed entry, coloured with the theme's player colours, with "himself" as the
 * victim when the killer and victim ids match. After five seconds it removes itself from its
 * KillMessages list and destroys itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class KillMessage : MonoBehaviour {
	
	public Text killer;
	public Text killed;
	public Text text;
	
	public void Init(KillMessages k, int killerId, int c_killer, int killedId, int c_killed) {
		killer.text = "Player";
		killer.color = GameObject.Find("Theme").GetComponent<Themes>().GetPlayerColor(c_killer);
		
		if(killerId != killedId) {
			killed.text = "Player";
		} else {
			killed.text = "himself";
		}
		
		killed.color = GameObject.Find("Theme").GetComponent<Themes>().GetPlayerColor(c_killed);
		
		StartCoroutine(Timer(k));
	}
	
	IEnumerator Timer(KillMessages k) {
		
		yield return new WaitForSeconds(5f);
		// The entry leaves the list before it is destroyed, so ReorderMessages never touches a
		// destroyed entry.
		k.RemoveMessage(this);
		Destroy(gameObject);
		
	}
	
}
