// The game's scenes and prefabs, built in code with just the objects and components that the scripts look
// up or that a job shows (the Unity scenes themselves are not part of the scripts). There is no art.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
	static readonly string[] modes = { "Deathmatch", "Team Deathmatch", "Capture the flag", "Last Man Standing" };

	/// <summary>Registers the scenes in build order and the prefabs every new machine gets.</summary>
	public static void Register()
	{
		Machine.Prefabs = Prefabs;
		Machine.AddScene("splash", Splash);
		Machine.AddScene("menu", Menu);
		Machine.AddScene("Lobby", Lobby);
		Machine.AddScene("game", Game);
	}

	static GameObject Obj(string name, Transform parent = null, bool ui = false)
	{
		var go = new GameObject(name);
		if (ui) go.AddComponent<RectTransform>();
		if (parent) go.transform.SetParent(parent, false);
		return go;
	}

	static GameObject Obj(string name, Vector3 position, Transform parent = null)
	{
		GameObject go = Obj(name, parent);
		go.transform.localPosition = position;
		return go;
	}

	static Text Label(string name, Transform parent, string text)
	{
		Text t = Obj(name, parent, true).AddComponent<Text>();
		t.text = text;
		return t;
	}

	static GameObject Prefab(string name) =>
		Machine.Current.objects.First(g => g.prefab && g.transform.parent is null && g.name == name);

	static void MainCamera() => Obj("Main Camera").AddComponent<Camera>();

	static void Prefabs()
	{
		Machine m = Machine.Current;
		Machine.MakePrefab(Obj("Theme")).AddComponent<Themes>();

		GameObject item = Machine.MakePrefab(Obj("ServerListItem", null, true));
		item.AddComponent<Text>();
		item.AddComponent<Toggle>();
		item.AddComponent<ServerInfo>();

		foreach (string error in new[] { "NoEnoughPlayersMessage", "ServerLostConnectionMessage", "ServerDisconnectMessage", "ConnectionFailedMessage" })
		{
			GameObject go = Obj(error, null, true);
			ErrorMessage e = go.AddComponent<ErrorMessage>();
			Obj("bg", go.transform, true).AddComponent<Image>();
			e.messageText = Label("Text", go.transform, error == "NoEnoughPlayersMessage" ? "Not enough players left"
				: error == "ServerLostConnectionMessage" ? "Lost connection to the server"
				: error == "ServerDisconnectMessage" ? "Disconnected from the server" : "Could not connect: ");
			m.AddResource("ErrorMessages/" + error, go);
		}

		GameObject password = Obj("ServerPasswordMessage", null, true);
		PasswordJoin join = password.AddComponent<PasswordJoin>();
		Obj("bg", password.transform, true).AddComponent<Image>();
		join.passwordText = Label("Password", password.transform, "");
		m.AddResource("Messages/ServerPasswordMessage", password);

		Machine.MakePrefab(Fighter("Player", false));
		Machine.MakePrefab(Fighter("MenuPlayer", true));
	}

	/// <summary>The player prefab, and in the lobby its menu form (PlayerMenu instead of Player, no shooting).</summary>
	static GameObject Fighter(string name, bool menu)
	{
		GameObject go = Obj(name);
		PlayerMovement movement = go.AddComponent<PlayerMovement>();
		PlayerAim aim = go.AddComponent<PlayerAim>();
		go.AddComponent<PlayerSync>();
		go.AddComponent<NetworkView>();
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<Animator>();
		go.AddComponent<AudioSource>();
		GameObject body = Obj("Body", go.transform);
		body.AddComponent<SpriteRenderer>();
		body.AddComponent<Collider2D>();
		Obj("Pointer", new Vector3(0, 0.3f), body.transform);
		Obj("TeamColor", go.transform).AddComponent<SpriteRenderer>();
		aim.empty = new AudioClip { name = "empty" };
		aim.shoot = new AudioClip { name = "shoot" };
		if (menu)
		{
			PlayerMenu p = go.AddComponent<PlayerMenu>();
			p.playerMovement = movement;
			p.playerAim = aim;
			aim.canShoot = false;
		}
		else
		{
			Player p = go.AddComponent<Player>();
			p.playerMovement = movement;
			p.playerAim = aim;
		}
		return go;
	}

	static Level Level(string name, int points)
	{
		GameObject go = Obj(name);
		Level level = go.AddComponent<Level>();
		level.spawnPoints = new Spawnpoint[points];
		for (int i = 0; i < points; i++)
		{
			int team = points == 8 ? 1 + i / 4 : 0;
			GameObject p = Obj("Spawnpoint" + (i + 1), points == 8 ? new Vector3(team == 1 ? -6 : 6, 3 - 2 * (i % 4)) : new Vector3(i - 4, -2), go.transform);
			p.AddComponent<SpriteRenderer>();
			level.spawnPoints[i] = p.AddComponent<Spawnpoint>();
			level.spawnPoints[i].teamId = team;
		}
		level.flags = new Flag[0];
		return level;
	}

	static void Splash()
	{
		MainCamera();
		GameObject splash = Obj("Splash");
		splash.AddComponent<SplashScreen>();
		splash.AddComponent<Settings>();
		GameObject music = Obj("Music");
		music.AddComponent<MusicPlayer>();
		music.AddComponent<AudioSource>();
		music.AddComponent<VolumeManager>().isSound = false;
	}

	static void Menu()
	{
		MainCamera();
		Obj("Menu").AddComponent<MainMenu>().theme = Prefab("Theme");
		Obj("GameData").AddComponent<GameInfo>();

		LocalGameMode local = Obj("LocalGame", null, true).AddComponent<LocalGameMode>();
		local.titleText = Label("Title", local.transform, "DEATHMATCH");
		local.gamemodeText = Label("Mode", local.transform, "DEATHMATCH");

		ServerHost host = Obj("HostGame", null, true).AddComponent<ServerHost>();
		host.serverNameText = Label("ServerName", host.transform, "");
		host.passwordText = Label("Password", host.transform, "");
		host.gamemodeText = Label("GameMode", host.transform, "DEATHMATCH");
		host.playerCountText = Label("PlayerCount", host.transform, "4");

		ServerJoin join = Obj("JoinGame", null, true).AddComponent<ServerJoin>();
		join.serverList = Obj("ServerList", join.transform, true);
		join.serverList.AddComponent<ToggleGroup>();
		join.serverListItem = Prefab("ServerListItem");

		GameObject options = Obj("Options", null, true);
		OptionsMenu menu = options.AddComponent<OptionsMenu>();
		menu.volumeMusicText = Label("MusicVolume", options.transform, "");
		menu.volumeSoundsText = Label("SoundsVolume", options.transform, "");
		options.AddComponent<AudioSource>();
		options.AddComponent<VolumeManager>();
	}

	static void Lobby()
	{
		MainCamera();
		GameObject go = Obj("Lobby", null, true);
		go.AddComponent<NetworkView>();
		MultiplayerLobby lobby = go.AddComponent<MultiplayerLobby>();
		lobby.player = Prefab("MenuPlayer");
		lobby.level = Level("LobbyLevel", 9);
		lobby.counter = Label("Counter", go.transform, "");
		lobby.buttonStartGame = Label("StartGame", go.transform, "Start game").gameObject;
		lobby.buttonExitServer = Label("ExitServer", go.transform, "Exit server").gameObject;
	}

	static void Game()
	{
		MainCamera();
	}
}
