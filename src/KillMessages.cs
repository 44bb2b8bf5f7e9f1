/*
 * RPC target that creates kill-feed entries as children of this transform and keeps them stacked.
 * Every add or remove lays the list out again, so entry i sits 30 units above entry i-1.
 */
using UnityEngine;
using System.Collections.Generic;

public class KillMessages : MonoBehaviour {
	
	public GameObject prefab;
	
	List<KillMessage> messages = new List<KillMessage>();
	
	[RPC]
	public void CreateMessage(int killerId, int c_killer, int killedId, int c_killed) {
		GameObject go = Instantiate(prefab);
		
		go.GetComponent<RectTransform>().SetParent(transform, false);
		
		KillMessage km = go.GetComponent<KillMessage>();
		
		km.Init(this, killerId, c_killer, killedId, c_killed);
		
		messages.Add(km);
		
		ReorderMessages();
	}
	
	public void RemoveMessage(KillMessage km) {
		for(int i = 0; i < messages.Count; i++) {
			if(messages[i] == km) {
				messages.RemoveAt(i);
			}
		}
		
		ReorderMessages();
	}
	
	void ReorderMessages() {
		for(int i = 0; i < messages.Count; i++) {
			// For example, the third entry (i = 2) is placed at (-100, 60).
			messages[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(-100f, (30) * i);
		}
	}
	
}
