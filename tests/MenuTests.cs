/*
 * Start-up, theme and options scenarios: the splash screen's resolution choice, Settings.ini and
 * delayed music, theme loading from themes.xml with hex colour conversion, and volume controls
 * saved in PlayerPrefs. Unless WriteTheme supplies a file, each test runs with the default theme.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartUpTests : Play
{
	static readonly string settings = Path.Combine(Application.dataPath, "Settings.ini");

	[Fact]
	public void SplashPicksResolutionWritesSettingsAndMusicPlaysAfterFiveSecondsAcrossScenes()
	{
		// Deleting Settings.ini makes the splash write a fresh one.
		File.Delete(settings);
		Run("wait 4.9");
		Assert.Equal((1280, 720), (Screen.width, Screen.height));
		Assert.Contains("Background: #f2d6a0", File.ReadAllText(settings));
		// Music has not played by 4.9 s; after 0.2 s more it has started once, and loading the
		// menu does not start it again.
		Assert.Equal(0, Get<AudioSource>("Music").plays);
		Run("wait 0.2\nclick Splash LoadMenu\nwait 0.1");
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.Equal(1, Get<AudioSource>("Music").plays);
	}

	[Fact]
	public void DisplayOfAspectBelow17GetsSixteenByTen()
	{
		// A 1280x800 display is used at 1280x800.
		Run("display 1280 800\nwait 0.1");
		Assert.Equal((1280, 800), (Screen.width, Screen.height));
	}
}

public class ThemeTests : Play
{
	[Fact]
	public void MenuKeepsOneThemeWritesDefaultsRestartsAndQuits()
	{
		ToMenu();
		Assert.Equal(new Color(242f / 255f, 214f / 255f, 160f / 255f).ToString(), Camera.main.backgroundColor.ToString());
		string xml = File.ReadAllText(Path.Combine(Application.dataPath, "themes.xml"));
		// With no themes.xml present, the menu writes a default file whose team 1 is named Red.
		Assert.Contains("<Team1 name=\"Red\">#FF542C</Team1>", xml);
		// Two restarts still leave a single Theme object.
		Run("click Menu Restart\nwait 0.1\nclick Menu Restart\nwait 0.1");
		Assert.Equal(1, Count("Theme"));
		Assert.Equal("#F2D6A0", Camera.main.backgroundColor.ToString());
		// The quit from ExitGame shows up in the host's printed output.
		Assert.Contains("A: quit", Said("click Menu ExitGame"));
	}

	[Fact]
	public void EditedThemeFileShowsTheThemeItsShowElementNamesOnCameraPlayersIconsAndFlags()
	{
		// The show element selects theme 2, so its colours, not theme 1's black, reach the camera,
		// flag 2, player bodies and icons.
		WriteTheme("#102030", "#123456", "#ABCDEF");
		LocalMatch(modeSteps: 2, players: 2);
		Assert.Equal("#102030", Camera.main.backgroundColor.ToString());
		Assert.Equal("#123456", Get<SpriteRenderer>("Level(Clone)/Flags/Flag2").color.ToString());
		Assert.Equal("#ABCDEF", PlayerOf(1).transform.Find("Body").GetComponent<SpriteRenderer>().color.ToString());
		Assert.Equal("#ABCDEF", Icon(2).playerColor.color.ToString());
		Assert.Equal("Navy", Get<Themes>("Theme").GetTeamName(2));
	}

	[Fact]
	public void HexColoursRoundTripKeepingEachByte()
	{
		// 84/255 and 44/255 convert back to the bytes 54 and 2C.
		Assert.Equal("#FF542C", Themes.colorToHex(new Color(1f, 84f / 255f, 44f / 255f)));
		// A "0x" prefix is read as well as "#".
		Assert.Equal("#2E9CFF", Themes.colorToHex(Themes.hexToColor("0x2E9CFF")));
		// Eight digits carry alpha: 0x80 is 128/255, about 0.502.
		Assert.Equal(0x80 / 255f, Themes.hexToColor("#11223380").a, 3);
	}
}

public class OptionsTests : Play
{
	[Fact]
	public void VolumesStepClampShowPersistAndApplyToTheirKindOnly()
	{
		ToMenu();
		// A step of 5 makes the music volume 30, applied to the Music source as 0.3 while the
		// sounds source stays at 1.
		Run("click Options ChangeMusicVolume 5");
		Assert.Equal("30", TextOf("Options/MusicVolume"));
		Assert.Equal(0.3f, Get<AudioSource>("Music").volume, 3);
		Assert.Equal(1f, Get<AudioSource>("Options").volume, 3);
		// Steps far past either end clamp to 0 and 100, and both values are saved.
		Run("click Options ChangeSoundsVolume -200\nclick Options ChangeMusicVolume 500");
		Assert.Equal(("0", "100"), (TextOf("Options/SoundsVolume"), TextOf("Options/MusicVolume")));
		Assert.Equal((0f, 1f), (Get<AudioSource>("Options").volume, Get<AudioSource>("Music").volume));
		Assert.Equal((0, 100), (PlayerPrefs.GetInt("VolumeSounds"), PlayerPrefs.GetInt("VolumeMusic")));
		// After a restart the saved values reload into the labels and the audio sources.
		Run("click Menu Restart\nwait 0.1");
		Assert.Equal("100", TextOf("Options/MusicVolume"));
		Assert.Equal(0f, Get<AudioSource>("Options").volume);
	}
}
