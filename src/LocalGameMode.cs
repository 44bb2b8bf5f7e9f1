/*
 * A menu that cycles through four game-mode names, wrapping at both ends, and shows the choice
 * upper-cased in two labels. SetGameMode stores the chosen name in GameData and starts a server.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalGameMode : MonoBehaviour {
	
	int gameModeId;
	public Text gamemodeText;
	public Text titleText;
	
	string[] gameModes = new string[4];
	
	void Start() {
		gameModes[0] = "Deathmatch";
		gameModes[1] = "Team Deathmatch";
		gameModes[2] = "Capture the flag";
		gameModes[3] = "Last Man Standing";
	}
	
	public void ChangeMode(int dir) {
		// A dir of -1 steps back and any other value steps forward. For example, stepping back
		// from 0 wraps to 3.
		if(dir == -1) {
			gameModeId--;
			if(gameModeId < 0)
				gameModeId = gameModes.Length - 1;
		} else {
			gameModeId++;
			if(gameModeId == gameModes.Length)
				gameModeId = 0;
		}

        string s = gameModes[gameModeId].ToUpper();
		titleText.text = s;
        gamemodeText.text = s;
        
    }
	
	public void SetGameMode() {
		GameObject.Find("GameData").GetComponent<GameInfo>().SetGameMode(gameModes[gameModeId]);
		// NAT is requested only when the machine has no public address.
		Network.InitializeServer(8, -1, !Network.HavePublicAddress());
	}
	
}
