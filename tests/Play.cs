using System;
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

	protected static string Rows() =>
		string.Join("|", Machine.Current.FindAll("ServerListItem(Clone)").Select(g => g.GetComponent<UnityEngine.UI.Text>().text));
}
