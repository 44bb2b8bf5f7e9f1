/*
 * A password prompt that tints its background from the theme and remembers the chosen host.
 * Joining keeps GameData across the load, opens the Lobby scene and connects with the typed
 * password.
 */
using UnityEngine;
using UnityEngine.UI;

public class PasswordJoin : MonoBehaviour {

	public Text passwordText;
	HostData hostData;

	void Start () {
		transform.Find("bg").GetComponent<Image>().color = GameObject.Find ("Theme").GetComponent<Themes>().GetBackgroundColor();
	}

	public void SetHostData(HostData data){
		hostData = data;
	}

	public void DestroyMe(){
		Destroy(this.gameObject);
	}

	public void JoinServer(){
		DontDestroyOnLoad (GameObject.Find ("GameData"));
		
		// load lobby / join server
		Application.LoadLevel ("Lobby");
		Network.Connect (hostData, passwordText.text);
	}
}
