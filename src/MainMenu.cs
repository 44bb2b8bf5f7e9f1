/*
 * Makes sure a "Theme" object exists, other scripts look it up by that name, and offers scene
 * restart and quit.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour {
	
	public GameObject theme;
	
	void Start() {
		
		if(GameObject.Find("Theme") == null) {
			GameObject go = Instantiate(theme);
			go.name = "Theme";
		}
		
	}
	
	void Update() {
		
	}
	
	public void Restart() {
		Application.LoadLevel(Application.loadedLevelName);
	}
	
	public void ExitGame() {
		Application.Quit();
	}
	
}
