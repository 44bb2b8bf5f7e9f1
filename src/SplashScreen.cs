/*
 * Picks fullscreen 1280x720 when the camera aspect is at least 1.7, otherwise 1280x800, and
 * LoadMenu opens the menu scene.
 */
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
	void Start()
	{
		// Checking aspect ratio
		if(Camera.main.aspect >= 1.7f)
		{
			// 16:9
			Screen.SetResolution(1280, 720, true);
		}
		else
		{
			// 16:10
			Screen.SetResolution(1280, 800, true);
		}
	}

	public void LoadMenu()
	{
		Application.LoadLevel("menu");
	}
}
