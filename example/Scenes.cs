// The game's scenes and prefabs, built in code with just the objects and components that the scripts look
// up or that a run shows (the Unity scenes themselves are not part of the scripts). There is no art.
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
		// A new machine's constructor runs Prefabs and then builds scene 0. AddScene keeps this
		// order, so splash is level 0, menu 1, Lobby 2 and game 3.
		Machine.Prefabs = Prefabs;
		Machine.AddScene("splash", Splash);
		Machine.AddScene("menu", Menu);
		Machine.AddScene("Lobby", Lobby);
		Machine.AddScene("game", Game);
	}

	/// <summary>
	/// A null parent leaves the object as a scene root.
	/// </summary>
	static GameObject Obj(string name, Transform parent = null, bool ui = false)
	{
		var go = new GameObject(name);
		if (ui) go.AddComponent<RectTransform>();
		if (parent) go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>
	/// The position is local and is set after parenting, so Flag1 sits at (-7, 0) relative to
	/// Flags.
	/// </summary>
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

	/// <summary>
	/// Finds a prefab root by name on Machine.Current. First throws when there is none, so each
	/// prefab must be built before anything that looks it up.
	/// </summary>
	static GameObject Prefab(string name) =>
		Machine.Current.objects.First(g => g.prefab && g.transform.parent is null && g.name == name);

	static void MainCamera() => Obj("Main Camera").AddComponent<Camera>();

	static void Prefabs()
	{
		Machine m = Machine.Current;
		// Theme is the prefab that the menu scene later hands to MainMenu.
		Machine.MakePrefab(Obj("Theme")).AddComponent<Themes>();

		GameObject item = Machine.MakePrefab(Obj("ServerListItem", null, true));
		item.AddComponent<Text>();
		item.AddComponent<Toggle>();
		item.AddComponent<ServerInfo>();

		// Each error popup is a Resources entry under ErrorMessages/ plus its name, and is found
		// without regard to case; AddResource also makes it a prefab.
		foreach (string error in new[] { "NoEnoughPlayersMessage", "ServerLostConnectionMessage", "ServerDisconnectMessage", "ConnectionFailedMessage" })
		{
			GameObject go = Obj(error, null, true);
			ErrorMessage e = go.AddComponent<ErrorMessage>();
			Obj("bg", go.transform, true).AddComponent<Image>();
			// The last branch covers ConnectionFailedMessage.
			e.messageText = Label("Text", go.transform, error == "NoEnoughPlayersMessage" ? "Not enough players left"
				: error == "ServerLostConnectionMessage" ? "Lost connection to the server"
				: error == "ServerDisconnectMessage" ? "Disconnected from the server" : "Could not connect: ");
			m.AddResource("ErrorMessages/" + error, go);
		}

		GameObject password = Obj("ServerPasswordMessage", null, true);
		PasswordJoin join = password.AddComponent<PasswordJoin>();
		Obj("bg", password.transform, true).AddComponent<Image>();
		join.passwordText = Label("Password", password.transform, "");
		// The password prompt is loaded from Messages/ServerPasswordMessage.
		m.AddResource("Messages/ServerPasswordMessage", password);

		GameObject bullet = Obj("Bullet");
		bullet.AddComponent<Bullet>();
		bullet.AddComponent<NetworkView>();
		bullet.AddComponent<SpriteRenderer>();
		bullet.AddComponent<Rigidbody2D>();
		bullet.AddComponent<Collider2D>();
		bullet.AddComponent<AudioSource>();
		// Bullet must be a prefab before the fighters are built, because Fighter looks it up by
		// name.
		Machine.MakePrefab(bullet);
		Machine.MakePrefab(Fighter("Player", false));
		Machine.MakePrefab(Fighter("MenuPlayer", true));

		// Eight points give team spawns: i from 0 to 3 go to team 1 at x -6, and i from 4 to 7 go
		// to team 2 at x 6.
		Level level = Level("Level", 8);
		Transform flags = Obj("Flags", level.transform).transform;
		// Replaces the empty flag array that Level sets, with one slot per team.
		level.flags = new Flag[2];
		for (int team = 1; team <= 2; team++)
		{
			// Team 1's flag stands at x -7 and team 2's at x 7, stored at index team - 1.
			GameObject flag = Obj("Flag" + team, new Vector3(team == 1 ? -7 : 7, 0), flags);
			level.flags[team - 1] = flag.AddComponent<Flag>();
			level.flags[team - 1].teamId = team;
			flag.AddComponent<NetworkView>();
			flag.AddComponent<SpriteRenderer>();
			flag.AddComponent<Collider2D>();
		}
		// Marking the level as a prefab also marks its spawn points and flags, since MakePrefab
		// recurses.
		Machine.MakePrefab(level.gameObject);

		for (int team = 1; team <= 2; team++)
		{
			// TeamScore1 and TeamScore2 start at 00, each with an Image child.
			GameObject score = Label("TeamScore" + team, null, "00").gameObject;
			Obj("Image", score.transform, true).AddComponent<Image>();
			Machine.MakePrefab(score);
		}
		Machine.MakePrefab(Label("Timer", null, "").gameObject);
		// The label HEAD is made inside a new ScoreList, and its parent, the ScoreList, is what
		// becomes the prefab.
		Machine.MakePrefab(Label("HEAD", Obj("ScoreList", null, true).transform, "").transform.parent.gameObject);

		GameObject row = Obj("ScoreListPlayer", null, true);
		ScoreListPlayer list = row.AddComponent<ScoreListPlayer>();
		row.AddComponent<Image>();
		list.position = Label("Position", row.transform, "");
		list.score = Label("Score", row.transform, "");
		list.kills = Label("Kills", row.transform, "");
		list.deaths = Label("Deaths", row.transform, "");
		list.suicides = Label("Suicides", row.transform, "");
		Machine.MakePrefab(row);

		GameObject icon = Obj("PlayerIcon", null, true);
		PlayerIcon p = icon.AddComponent<PlayerIcon>();
		p.playerColor = Obj("PlayerColor", icon.transform, true).AddComponent<Image>();
		p.teamColor = Obj("TeamColor", icon.transform, true).AddComponent<Image>();
		p.scoreText = Label("Score", icon.transform, "S0 K0 D0");
		// Bullet1 to Bullet5 fill slots 0 to 4 of the icon's bullet images.
		for (int i = 0; i < 5; i++) p.bulletImages[i] = Obj("Bullet" + (i + 1), icon.transform, true).AddComponent<Image>();
		Machine.MakePrefab(icon);

		GameObject message = Obj("KillMessage", null, true);
		KillMessage km = message.AddComponent<KillMessage>();
		km.killer = Label("Killer", message.transform, "");
		km.text = Label("Text", message.transform, "killed");
		km.killed = Label("Killed", message.transform, "");
		GameObject messages = Obj("Messages", null, true);
		// MakePrefab returns its argument, so the kill message is marked and handed to
		// KillMessages in one step. It is a prefab of its own, not a child of Messages.
		messages.AddComponent<KillMessages>().prefab = Machine.MakePrefab(message);
		messages.AddComponent<NetworkView>();
		Machine.MakePrefab(messages);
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
		// The sprite and collider sit on the Body child while the Rigidbody2D is on the root. This
		// way the host's collide and trigger commands also reach the root's scripts.
		GameObject body = Obj("Body", go.transform);
		body.AddComponent<SpriteRenderer>();
		body.AddComponent<Collider2D>();
		// Pointer sits 0.3 above Body's origin.
		Obj("Pointer", new Vector3(0, 0.3f), body.transform);
		Obj("TeamColor", go.transform).AddComponent<SpriteRenderer>();
		aim.bullet = Prefab("Bullet");
		// The clips are bare named objects with no sound data.
		aim.empty = new AudioClip { name = "empty" };
		aim.shoot = new AudioClip { name = "shoot" };
		if (menu)
		{
			PlayerMenu p = go.AddComponent<PlayerMenu>();
			p.playerMovement = movement;
			p.playerAim = aim;
			// The lobby form cannot shoot.
			aim.canShoot = false;
		}
		else
		{
			Player p = go.AddComponent<Player>();
			// Player shares the aim's bullet prefab.
			p.bullet = aim.bullet;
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
			// Only an eight-point level is split into teams, with i / 4 picking the half: i 5
			// gives team 2. Other sizes give team 0 to every point.
			int team = points == 8 ? 1 + i / 4 : 0;
			// Non-team points form a row at y -2 starting from x -4, so the lobby's nine run from
			// x -4 to 4.
			GameObject p = Obj("Spawnpoint" + (i + 1), points == 8 ? new Vector3(team == 1 ? -6 : 6, 3 - 2 * (i % 4)) : new Vector3(i - 4, -2), go.transform);
			p.AddComponent<SpriteRenderer>();
			level.spawnPoints[i] = p.AddComponent<Spawnpoint>();
			level.spawnPoints[i].teamId = team;
		}
		// Levels start with an empty flag array rather than null.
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
		// The music source's VolumeManager has isSound false; the one in Options keeps its
		// default.
		music.AddComponent<VolumeManager>().isSound = false;
	}

	static void Menu()
	{
		MainCamera();
		// The menu gets the Theme prefab, which is built with the machine's other prefabs.
		Obj("Menu").AddComponent<MainMenu>().theme = Prefab("Theme");
		Obj("GameData").AddComponent<GameInfo>();

		LocalGameMode local = Obj("LocalGame", null, true).AddComponent<LocalGameMode>();
		local.titleText = Label("Title", local.transform, "DEATHMATCH");
		local.gamemodeText = Label("Mode", local.transform, "DEATHMATCH");

		ServerHost host = Obj("HostGame", null, true).AddComponent<ServerHost>();
		host.serverNameText = Label("ServerName", host.transform, "");
		host.passwordText = Label("Password", host.transform, "");
		// The host form starts with the DEATHMATCH mode and a player count of 4.
		host.gamemodeText = Label("GameMode", host.transform, "DEATHMATCH");
		host.playerCountText = Label("PlayerCount", host.transform, "4");

		ServerJoin join = Obj("JoinGame", null, true).AddComponent<ServerJoin>();
		join.serverList = Obj("ServerList", join.transform, true);
		// The server list carries a ToggleGroup; its rows come from the ServerListItem prefab,
		// which has a Toggle.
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
		// Lobby players come from the MenuPlayer prefab.
		lobby.player = Prefab("MenuPlayer");
		// The nine-point lobby level is built straight into the scene and is never made a prefab.
		lobby.level = Level("LobbyLevel", 9);
		lobby.counter = Label("Counter", go.transform, "");
		lobby.buttonStartGame = Label("StartGame", go.transform, "Start game").gameObject;
		lobby.buttonExitServer = Label("ExitServer", go.transform, "Exit server").gameObject;
	}

	static void Game()
	{
		MainCamera();
		GameObject logic = Obj("Logic");
		logic.AddComponent<NetworkView>();
		logic.AddComponent<GameController>();
		// The player controller is fetched again with GetComponent to set its other prefab fields.
		logic.AddComponent<PlayerController>().player = Prefab("Player");
		logic.GetComponent<PlayerController>().playerIcon = Prefab("PlayerIcon");
		logic.GetComponent<PlayerController>().scoreListPlayer = Prefab("ScoreListPlayer");
		// The game has one level prefab: the eight-point team level with flags.
		logic.AddComponent<LevelController>().levels = new[] { Prefab("Level") };
		HudController hud = logic.AddComponent<HudController>();
		hud.scoreTeam_prefab = new[] { Prefab("TeamScore1"), Prefab("TeamScore2") };
		hud.timer_prefab = Prefab("Timer");
		hud.scorelist_prefab = Prefab("ScoreList");
		hud.scorelistplayer_prefab = Prefab("ScoreListPlayer");
		hud.playerIcon_prefab = Prefab("PlayerIcon");
		hud.messages_prefab = Prefab("Messages");
		logic.AddComponent<ServerLogic>();
		hud.hud = Obj("Hud", null, true);
		hud.eventsystem = Obj("EventSystem").AddComponent<EventSystem>();
		hud.eventsystem.enabled = false;
		// Three button groups are built inactive, so Find and show skip them while they stay
		// inactive. ButtonsClient has only Menu.
		foreach (string group in new[] { "Buttons", "ButtonsServer", "ButtonsClient" })
		{
			GameObject buttons = Obj(group, null, true);
			if (group != "ButtonsClient") Label("Restart", buttons.transform, "Restart");
			Label("Menu", buttons.transform, "Menu");
			buttons.SetActive(false);
		}
	}
}
