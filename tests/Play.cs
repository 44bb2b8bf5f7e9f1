using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the machines through the host's commands, as a player would, over example/Scenes.cs.</summary>
public abstract class Play
{
	protected readonly StringWriter log = new StringWriter();
	protected readonly Host host;

	protected Play()
	{
		File.Delete(Path.Combine(Application.dataPath, "themes.xml"));
		host = new Host(log);
	}

	/// <summary>A themes.xml of two themes whose show element names the second, with these colours.</summary>
	protected static void WriteTheme(string background, string team2, string players)
	{
		string Theme(string id, string bg, string t2, string p) => $"<theme id=\"{id}\"><Background>{bg}</Background><Bullet>#FFFFFF</Bullet>"
			+ $"<Team1 name=\"Red\">#FF542C</Team1><Team2 name=\"Navy\">{t2}</Team2>"
			+ string.Concat(Enumerable.Range(1, 8).Select(i => $"<Player{i}>{p}</Player{i}>")) + "</theme>";
		File.WriteAllText(Path.Combine(Application.dataPath, "themes.xml"),
			"<themes><show theme=\"2\"/>" + Theme("1", "#000000", "#000000", "#000000") + Theme("2", background, team2, players) + "</themes>");
	}

	protected void Run(string script) => host.Run(script);

	/// <summary>What the host prints for a script, alone.</summary>
	protected string Said(string script)
	{
		log.GetStringBuilder().Clear();
		host.Run(script);
		return log.ToString();
	}

	protected static T Get<T>(string obj) => GameObject.Find(obj).GetComponent<T>();
	protected static string TextOf(string obj) => Get<UnityEngine.UI.Text>(obj).text;
	protected static int Count(string obj) => Machine.Current.FindAll(obj).Count;

	/// <summary>Machine A from splash to menu.</summary>
	protected void ToMenu(string machine = "A") => Run($"machine {machine}\nwait 0.1\nclick Splash LoadMenu\nwait 0.1");

	/// <summary>Machine A hosts "Arena" in the mode reached by the given arrow clicks.</summary>
	protected void HostArena(int modeSteps = 0, string password = "", int morePlayers = 0)
	{
		ToMenu();
		Run($"type HostGame/ServerName Arena\ntype HostGame/Password {password}");
		for (int i = 0; i < modeSteps; i++) Run("click HostGame ChangeMode 1");
		for (int i = 0; i < morePlayers; i++) Run("click HostGame ChangePlayerCount 1");
		Run("click HostGame StartServer\nwait 0.2");
	}

	/// <summary>Machine NAME finds the servers and joins the first listed one.</summary>
	protected void Join(string machine)
	{
		ToMenu(machine);
		Run("click JoinGame RefreshHostList\nwait 0.1\nselect ServerListItem(Clone)\nclick JoinGame JoinServer\nwait 0.2");
	}

	/// <summary>A local game on machine A with players on controllers 0.., in the mode reached by the arrow clicks.</summary>
	protected void LocalMatch(int modeSteps, int players)
	{
		ToMenu();
		for (int i = 0; i < modeSteps; i++) Run("click LocalGame ChangeMode 1");
		Run("click LocalGame SetGameMode\nwait 0.2");
		for (int c = 0; c < players; c++) Run($"press Controls_{c}_Start\nwait 0.1");
		Run("click Lobby StartGame\nwait 5.2");
	}

	/// <summary>Machine A serves with player 1 (controller 0), machine B joins with player 2 (controller 1).</summary>
	protected void NetMatch(int modeSteps)
	{
		HostArena(modeSteps);
		Run("press Controls_0_Start\nwait 0.1");
		Join("B");
		Run("press Controls_1_Start\nwait 0.1\nmachine A\nclick Lobby StartGame\nwait 5.2");
	}

	protected static Player PlayerOf(int id) => Object.FindObjectsOfType<Player>().Single(p => p.playerId == id);

	/// <summary>The host's name for a player's object.</summary>
	protected static string Nth(int id) =>
		"Player(Clone)#" + (Machine.Current.FindAll("Player(Clone)").FindIndex(g => g.GetComponent<Player>().playerId == id) + 1);

	protected static PlayerIcon Icon(int id) => Object.FindObjectsOfType<PlayerIcon>().Single(i => i.playerId == id);
	protected static int Bullets(int id) => Icon(id).bulletImages.Count(b => b.color.ToString() != "#FFFFFF");

	/// <summary>One pull of a controller's trigger.</summary>
	protected void Fire(int controller) => Run($"axis Controls_{controller}_Fire 1\nwait 0.04\naxis Controls_{controller}_Fire 0\nwait 0.04");

	protected static string Rows() =>
		string.Join("|", Machine.Current.FindAll("ServerListItem(Clone)").Select(g => g.GetComponent<UnityEngine.UI.Text>().text));
}
