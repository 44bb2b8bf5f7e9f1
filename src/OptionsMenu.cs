/*
 * Loads the music and sound volumes from PlayerPrefs, seeding defaults on first run, and lets
 * buttons step either volume by a signed amount. Each change is clamped to 0–100, saved, shown in
 * its label and applied to the matching audio sources.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : MonoBehaviour {
	public Text volumeMusicText;
	public Text volumeSoundsText;
	
	private int volumeMusic;
	private int volumeSounds;

	void Start () {
		// Only VolumeMusic is checked, but both keys are seeded together: music at 25 and sounds
		// at 100.
		if (!PlayerPrefs.HasKey ("VolumeMusic")) {
			PlayerPrefs.SetInt("VolumeMusic", 25);
			PlayerPrefs.SetInt("VolumeSounds", 100);
		}

		volumeMusic = PlayerPrefs.GetInt ("VolumeMusic");
		volumeSounds = PlayerPrefs.GetInt ("VolumeSounds");

		volumeMusicText.text = "" + volumeMusic;
		volumeSoundsText.text = "" + volumeSounds;
	}

	public void ChangeMusicVolume(int value){
		this.volumeMusic += value;

		if (this.volumeMusic < 0) {
			this.volumeMusic = 0;
		}else if(this.volumeMusic > 100){
			this.volumeMusic = 100;
		}

		PlayerPrefs.SetInt ("VolumeMusic", this.volumeMusic);

		volumeMusicText.text = "" + this.volumeMusic;

		UpdateAudioSources (this.volumeMusic, false);
	}

	public void ChangeSoundsVolume(int value){
		this.volumeSounds += value;
		
		if (this.volumeSounds < 0) {
			this.volumeSounds = 0;
		}else if(this.volumeSounds > 100){
			this.volumeSounds = 100;
		}
		
		PlayerPrefs.SetInt ("VolumeSounds", this.volumeSounds);

		volumeSoundsText.text = "" + this.volumeSounds;
		
		UpdateAudioSources (this.volumeSounds, true);
	}

	/// <summary>
	/// A percentage becomes an AudioSource volume by dividing by 100, so 25 becomes 0.25. Each
	/// source in the scene needs a VolumeManager, whose isSound flag places it in the music group
	/// or the sounds group.
	/// </summary>
	void UpdateAudioSources(int value, bool isSound){
		AudioSource[] audio = FindObjectsOfType<AudioSource> ();

		for(int i=0;i<audio.Length;i++){
			if(audio[i].GetComponent<VolumeManager>().isSound == isSound)
				audio[i].volume = value / 100f;
		}
	}
}
