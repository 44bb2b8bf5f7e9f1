using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class ServerJoin : MonoBehaviour {

	public GameObject showMenu;
	public GameObject serverList;
	public GameObject serverListItem;

	// contains all available servers when searching
	HostData[] hostList;
	
	void Start () {
	
	}
	
	void Update () {
	
	}

	// clears and then send a request for the serverlist
	public void RefreshHostList(){
		MasterServer.ClearHostList ();
		// Only hosts registered under this game type name are listed, so it must match the name
		// the host registers with.
		MasterServer.RequestHostList ("Butsbal");
	}

	// gets called when the masterserver has sent all it's servers
	void OnMasterServerEvent(MasterServerEvent msEvent){
		// if server list is received
		if (msEvent == MasterServerEvent.HostListReceived) {
			// get list
			hostList = MasterServer.PollHostList();

			// remove all elements in scroll view
			foreach (Transform child in serverList.transform) {
				// Destroy runs at the end of the frame, so old rows still exist while the new ones
				// are added below.
				Destroy(child.gameObject);
			}

			// remove full servers
			hostList = hostList.Where(val => (val.playerLimit - val.connectedPlayers) > 0).ToArray();

			// when there are available servers
			if (hostList != null) {
				// set the height of the scrollview windows
				serverList.GetComponent<RectTransform>().sizeDelta = new Vector2(serverList.GetComponent<RectTransform>().sizeDelta.x, (30 * hostList.Length));

				// loop trough the servers and create a new element that can be selected and will show the server name / description
				for (int i = 0; i < hostList.Length; i++) {
					
					// create server list element
					GameObject serverInfo = Instantiate( serverListItem );
					
					// set the new object parent as the scroll view object
					serverInfo.transform.SetParent( serverList.transform );
					
					// set position
					serverInfo.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (-15 - (30 * i)));
					
					// set server name
					if(hostList[i].passwordProtected){
						serverInfo.GetComponent<Text>().text = hostList[i].gameName + " - " + hostList[i].comment + " - Password";
					}else{
						serverInfo.GetComponent<Text>().text = hostList[i].gameName + " - " + hostList[i].comment;
					}

					// assign to toggle group
					serverInfo.GetComponent<Toggle>().group = serverList.GetComponent<ToggleGroup>();

					// add serverinfo
					serverInfo.GetComponent<ServerInfo>().hostData = hostList[i];
				}
			}
		}
	}

	// joins a server on the server list or quickjoins
	public void JoinServer(){
		// check if there are any servers
		if (hostList == null || hostList.Length == 0) {
			return;
		}

		// get selected server
		Toggle selected = serverList.GetComponent<ToggleGroup>().ActiveToggles().FirstOrDefault();
		if (selected == null) {
			return;
		}
		HostData data = selected.GetComponent<ServerInfo>().hostData;

		// if the server is not a full
		if (data.comment != "Full" && (data.playerLimit - data.connectedPlayers) > 0) {
			// if the server is not password protected
			if(!data.passwordProtected){
				// GameData is kept so it is still there after the lobby scene replaces this one.
				DontDestroyOnLoad (GameObject.Find ("GameData"));

				// load lobby / join server
				Application.LoadLevel ("Lobby");
				// The connect call comes after the level load request so its callbacks arrive in
				// the lobby scene.
				Network.Connect (data);
			}else{
				GameObject passwordScreen = Instantiate (Resources.Load ("Messages/ServerPasswordMessage", typeof(GameObject))) as GameObject;
				passwordScreen.GetComponent<PasswordJoin>().SetHostData(data);
			}
		}
	}

	// joins the first server of the last received list that has open spots and no password
	public void QuickJoin(){
		if (hostList == null) {
			return;
		}

		foreach (HostData data in hostList) {
			if (data.comment != "Full" && (data.playerLimit - data.connectedPlayers) > 0 && !data.passwordProtected) {
				DontDestroyOnLoad (GameObject.Find ("GameData"));
				Application.LoadLevel ("Lobby");
				Network.Connect (data);
				return;
			}
		}
	}


	void OnConnectedToServer(){
	}
}
