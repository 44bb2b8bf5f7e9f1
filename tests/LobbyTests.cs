/*
 * Scripted menu and lobby scenarios that drive one or more named machines through the Play
 * helpers: local mode choice, hosting with a name, mode, player count and password, listing and
 * joining servers, and the lobby's teams, colours and start countdown. Every test begins from the
 * splash, and the "machine" command switches which machine later commands and assertions act on.
 * Server state made on machine A is mostly checked through another machine's refreshed server
 * list, or by switching back to A.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LocalGameTests : Play
{
	[Fact]
	public void ModeArrowsCycleBothWaysAndStartingServesAndLoadsTheLobby()
	{
		ToMenu();
		// One step back from the first mode wraps to the last, Last Man Standing; two steps
		// forward then pass the first mode and land on Team Deathmatch, so the arrows cycle rather
		// than stop.
		Run("click LocalGame ChangeMode -1");
		Assert.Equal("LAST MAN STANDING", TextOf("LocalGame/Title"));
		Run("click LocalGame ChangeMode 1\nclick LocalGame ChangeMode 1");
		Assert.Equal("TEAM DEATHMATCH", TextOf("LocalGame/Mode"));
		// The title label shows the mode in upper case, while GameInfo on the GameData object
		// returns the same name in title case.
		Run("click LocalGame SetGameMode\nwait 0.2");
		Assert.Equal("Lobby", Application.loadedLevelName);
		// Even a local game leaves this machine running as a network server.
		Assert.True(Network.isServer);
		Assert.Equal("Team Deathmatch", Get<GameInfo>("GameData").GetGameMode());
	}
}

public class HostTests : Play
{
	[Fact]
	public void EmptyNameDoesNothingElseTheServerIsListedWithModeAndOpenSpots()
	{
		ToMenu();
		// With no server name typed, StartServer keeps machine A on the menu and starts no server.
		Run("click HostGame StartServer\nwait 0.2");
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.False(Network.isServer);
		// Four steps down stop at 2 and eight steps up stop at 8, so the player count is clamped
		// to the range 2 to 8.
		for (int i = 0; i < 4; i++) Run("click HostGame ChangePlayerCount -1");
		Assert.Equal("2", TextOf("HostGame/PlayerCount"));
		for (int i = 0; i < 8; i++) Run("click HostGame ChangePlayerCount 1");
		Assert.Equal("8", TextOf("HostGame/PlayerCount"));
		Run("type HostGame/ServerName Arena\nclick HostGame ChangeMode -1\nclick HostGame StartServer\nwait 0.2");
		Assert.Equal("Lobby", Application.loadedLevelName);
		// Another machine refreshes the list; the row shows one open spot fewer than the chosen
		// count, so 8 players list as 7 open spots.
		ToMenu("B");
		Run("click JoinGame RefreshHostList\nwait 0.1");
		Assert.Equal("Arena - Last Man Standing - Open spots: 7", Rows());
	}
}

public class JoinTests : Play
{
	[Fact]
	public void RefreshListsServersJoinConnectsAndLoadsItsLobby()
	{
		HostArena(modeSteps: 1, morePlayers: 1);
		ToMenu("B");
		// With nothing refreshed or selected, neither JoinServer nor QuickJoin leaves the menu.
		Run("click JoinGame JoinServer\nclick JoinGame QuickJoin\nwait 0.2");
		Assert.Equal("menu", Application.loadedLevelName);
		// After a refresh but with no row selected, JoinServer must not throw and must still stay
		// on the menu.
		Assert.DoesNotContain("Exception", Said("click JoinGame RefreshHostList\nwait 0.1\nclick JoinGame JoinServer\nwait 0.2"));
		Assert.Equal("menu", Application.loadedLevelName);
		// Join selects the first listed row before JoinServer, which is what lets this connection
		// succeed.
		Join("B");
		Assert.Equal("Lobby", Application.loadedLevelName);
		Assert.True(Network.isClient);
		// Back on the server, exactly one connection is open, that of machine B.
		Run("machine A");
		Assert.Single(Network.connections);
	}

	[Fact]
	public void QuickJoinTakesTheFirstOpenServerWithoutPasswordAndFullOnesAreLeftOut()
	{
		HostArena(password: "pw");
		ToMenu("B");
		// Machine B hosts a second server, Open, with two fewer players than the default and no
		// password.
		Run("type HostGame/ServerName Open\nclick HostGame ChangePlayerCount -1\nclick HostGame ChangePlayerCount -1\nclick HostGame StartServer\nwait 0.2");
		ToMenu("C");
		Run("click JoinGame RefreshHostList\nwait 0.1");
		// Rows are joined by "|" in list order, and a protected server's row ends with " -
		// Password".
		Assert.Equal("Arena - Deathmatch - Open spots: 3 - Password|Open - Deathmatch - Open spots: 1", Rows());
		// QuickJoin passes over Arena for its password and joins Open, and C's player then takes
		// Open's last open spot.
		Run("click JoinGame QuickJoin\nwait 0.2\npress Controls_0_Start\nwait 0.1");
		Assert.True(Network.isClient);
		Run("machine B");
		Assert.Equal(1, Count("MenuPlayer(Clone)"));
		ToMenu("D");
		Run("click JoinGame RefreshHostList\nwait 0.1");
		// With Open full, a fourth machine's refresh lists only Arena.
		Assert.Equal("Arena - Deathmatch - Open spots: 3 - Password", Rows());
	}
}

public class PasswordTests : Play
{
	[Fact]
	public void WrongPasswordShowsTheErrorInTheMenuAndTheRightOneJoins()
	{
		HostArena(password: "pw");
		Join("B");
		// Joining a protected server opens a password prompt instead of loading the lobby.
		Assert.Equal(1, Count("ServerPasswordMessage(Clone)"));
		Run("type ServerPasswordMessage(Clone)/Password nope\nclick ServerPasswordMessage(Clone) JoinServer\nwait 0.2");
		Assert.Equal("menu", Application.loadedLevelName);
		// A wrong password leaves the client on the menu with a failure message whose text ends in
		// the error name.
		Assert.EndsWith("InvalidPassword", TextOf("ConnectionFailedMessage(Clone)/Text"));
		Run("click ConnectionFailedMessage(Clone) DestroyMe\nwait 0.1");
		Assert.Equal(0, Count("ConnectionFailedMessage(Clone)"));
		// After the message is dismissed, the row must be selected again before JoinServer reopens
		// the prompt.
		Run("click JoinGame RefreshHostList\nwait 0.1\nselect ServerListItem(Clone)\nclick JoinGame JoinServer");
		Run("type ServerPasswordMessage(Clone)/Password pw\nclick ServerPasswordMessage(Clone) JoinServer\nwait 0.2");
		Assert.Equal("Lobby", Application.loadedLevelName);
		Assert.True(Network.isClient);
	}
}

public class LobbyTests : Play
{
	/// <summary>
	/// Team ids ordered by player id, so position 0 holds player 1's team, position 1 player 2's,
	/// and so on.
	/// </summary>
	static int[] Teams() => Object.FindObjectsOfType<PlayerMenu>().OrderBy(p => p.playerId).Select(p => p.teamId).ToArray();
	/// <summary>
	/// Body colours are compared by their string form, so equal colours count once.
	/// </summary>
	static int DistinctColours() => Object.FindObjectsOfType<PlayerMenu>().Select(p => p.transform.Find("Body").GetComponent<SpriteRenderer>().color.ToString()).Distinct().Count();

	[Fact]
	public void PlayersFromServerAndClientAreColouredOnAlternateTeamsAndTheCountdownLoadsTheGameEverywhere()
	{
		HostArena(modeSteps: 1);
		// With one player in the lobby, StartGame starts no countdown and the counter stays empty.
		Run("press Controls_0_Start\nwait 0.1\nclick Lobby StartGame\nwait 0.1");
		Assert.Equal("", TextOf("Lobby/Counter"));
		Join("B");
		// A client's lobby has no StartGame button.
		Assert.Equal(0, Count("Lobby/StartGame"));
		Run("press Controls_2_Start\nwait 0.1");
		// The server's player gets team 1 and the client's player team 2, on both machines.
		Assert.Equal(new[] { 1, 2 }, Teams());
		var theme = Get<Themes>("Theme");
		PlayerMenu second = Object.FindObjectsOfType<PlayerMenu>().Single(p => p.teamId == 2);
		Assert.Equal(theme.GetTeamColor(2), second.transform.Find("TeamColor").GetComponent<SpriteRenderer>().color);
		Run("machine A");
		Assert.Equal(new[] { 1, 2 }, Teams());
		// The server starts the count at 5; on client B, 4.8 s later, it reads 1, and just past 5
		// s both machines load the game scene.
		Run("click Lobby StartGame\nwait 0.1");
		Assert.Equal("Game starts in... 5", TextOf("Lobby/Counter"));
		Run("machine B\nwait 4.8");
		Assert.Equal("Game starts in... 1", TextOf("Lobby/Counter"));
		Run("wait 0.3");
		Assert.Equal("game", Application.loadedLevelName);
		Assert.Equal("game", Machine.Get("A").loadedLevelName);
	}

	[Fact]
	public void OnePlayerPerControllerNoMoreThanTheOpenSpots()
	{
		ToMenu();
		Run("click LocalGame SetGameMode\nwait 0.2");
		// Pressing controller 1 twice adds one player, and controller 4, a fifth controller, finds
		// no spot left.
		foreach (int c in new[] { 0, 1, 1, 2, 3, 4 }) Run($"press Controls_{c}_Start\nwait 0.1");
		// In the default mode every player's team is 0, and the four players get four different
		// body colours.
		Assert.Equal(new[] { 0, 0, 0, 0 }, Teams());
		Assert.Equal(4, DistinctColours());
	}

	[Fact]
	public void ClientLeavingFreesItsSpotsItsPlayersTheirIdsColoursAndTeamPlaces()
	{
		HostArena(modeSteps: 1);
		Run("press Controls_0_Start\nwait 0.1");
		Join("B");
		Run("press Controls_0_Start\nwait 0.1");
		Join("C");
		// C adds two players, so with A's and B's the four spots are full and a fourth machine's
		// refresh lists no servers.
		Run("press Controls_0_Start\nwait 0.1\npress Controls_1_Start\nwait 0.1");
		ToMenu("D");
		Run("click JoinGame RefreshHostList\nwait 0.1");
		Assert.Equal("", Rows());
		// When B exits, the server drops B's player and three remain.
		Run("machine B\nclick Lobby ExitServer\nwait 0.2");
		Assert.Equal("menu", Application.loadedLevelName);
		Run("machine A");
		Assert.Equal(3, Count("MenuPlayer(Clone)"));
		Join("D");
		Run("press Controls_0_Start\nwait 0.1\nmachine A");
		// D's player takes the place B's left, so ids are again 1 to 4, teams alternate 1, 2, 1, 2
		// and all four colours differ.
		Assert.Equal(new[] { 1, 2, 1, 2 }, Teams());
		Assert.Equal(new[] { 1, 2, 3, 4 }, Object.FindObjectsOfType<PlayerMenu>().Select(p => p.playerId).OrderBy(i => i));
		Assert.Equal(4, DistinctColours());
	}
}
