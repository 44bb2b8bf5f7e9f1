using UnityEngine;

public class MultiplayerLogic : MonoBehaviour {

	void Start () {
	
	}

	void Update () {
	
	}

	void OnPlayerDisconnected(NetworkPlayer player) {

	}

	void OnDisconnectedFromServer(NetworkDisconnection info) {
		// random disconnect
		if (info == NetworkDisconnection.LostConnection) {
			Debug.Log("Lost connection to the server");
			
			GameObject error = Instantiate (Resources.Load ("Errormessages/ServerDisconnectMessage", typeof(GameObject))) as GameObject;
			DontDestroyOnLoad(error);
		}else{
			Debug.Log("Disconnected from server: " + info);
		}

		// now load the level, server disconnected, client disconnected or server crashed
		Application.LoadLevel("menu");
	}
}
