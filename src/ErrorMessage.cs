/*
 * A dismissable error panel that tints its "bg" child with the theme background colour and appends
 * a connection error to its text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorMessage : MonoBehaviour {
	
	public Text messageText;
	
	void Start() {
		
		transform.Find("bg").GetComponent<Image>().color = GameObject.Find("Theme").GetComponent<Themes>().GetBackgroundColor();
		
	}
	
	public void DestroyMe() {
		Destroy(gameObject);
	}
	
	public void SetError(NetworkConnectionError error) {
		messageText.text += error;
	}
	
}
