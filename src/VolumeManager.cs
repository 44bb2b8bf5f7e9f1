/*
 * Sets the AudioSource volume from the stored sound or music percentage, chosen by isSound, so a
 * stored 25 becomes 0.25; both defaults are written when the music key is absent.
 */
using UnityEngine;

public class VolumeManager : MonoBehaviour
{
	public bool isSound = true;

	void Start()
	{
		if(!PlayerPrefs.HasKey("VolumeMusic"))
		{
			PlayerPrefs.SetInt("VolumeMusic", 25);
			PlayerPrefs.SetInt("VolumeSounds", 100);
		}

		if(isSound)
		{
			GetComponent<AudioSource>().volume = PlayerPrefs.GetInt("VolumeSounds") / 100f;
		}
		else
		{
			GetComponent<AudioSource>().volume = PlayerPrefs.GetInt("VolumeMusic") / 100f;
		}
	}

	public void UpdateVolume()
	{
	}
}
