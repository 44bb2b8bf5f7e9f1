/*
 * Plays the end of a match through scripted frames: each test starts a local or networked match
 * from the shared Play base, passes command strings (waits, triggers, collisions, axis input,
 * clicks, machine switches) to Run, and asserts on the resulting scene objects and their texts.
 * The cases cover flag capture, last-man-standing rounds, the clock running out with the ranked
 * score list, the delayed buttons on server and clients, restarting or leaving afterward, and
 * disconnects. Several checks bracket a delay from both sides, so the waits in the scripts are
 * tight.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CaptureTheFlagTests : Play
{
	[Fact]
	public void CarryDropReturnAndCaptureTheEnemyFlag()
	{
		LocalMatch(modeSteps: 2, players: 2);
		Run("wait 2\ntrigger Flag2 Player(Clone)/Body#1\nwait 0.04");
		// A hidden Flag2 sprite is how the test sees that player 1 now carries the enemy flag.
		Assert.False(Get<SpriteRenderer>("Level(Clone)/Flags/Flag2").enabled);
		Run("axis Controls_0_Horizontal 1\nwait 0.5\naxis Controls_0_Horizontal 0");
		// Player 1's position after half a second of rightward input is where the flag must
		// reappear once that player is shot.
		Vector3 fell = PlayerOf(1).transform.position;
		Fire(1);
		Run($"collide Bullet(Clone) {Nth(1)}\nwait 0.04");
		Assert.True(Get<SpriteRenderer>("Level(Clone)/Flags/Flag2").enabled);
		Assert.Equal(fell, GameObject.Find("Level(Clone)/Flags/Flag2").transform.position);
		Run("trigger Flag2 Player(Clone)/Body#2\nwait 0.04");
		// Player 2 touching the dropped flag returns it to (7, 0).
		Assert.Equal(new Vector3(7, 0), GameObject.Find("Level(Clone)/Flags/Flag2").transform.position);
		Run("wait 5.1\ntrigger Flag2 Player(Clone)/Body#1\ntrigger Flag1 Player(Clone)/Body#1\nwait 0.04");
		// After the capture the team score reads "01" and player 1's icon shows D1, the one death
		// from the earlier shot.
		Assert.Equal(("01", "S3 K0 D1"), (TextOf("TeamScore1(Clone)"), Icon(1).scoreText.text));
		Assert.True(Get<SpriteRenderer>("Level(Clone)/Flags/Flag2").enabled);
	}
}

public class LastManStandingTests : Play
{
	[Fact]
	public void NoRespawnUntilOneIsLeftWhoScoresAndANewRoundBringsEveryoneBack()
	{
		LocalMatch(modeSteps: 3, players: 3);
		Run("wait 2");
		Fire(1);
		Run($"collide Bullet(Clone) {Nth(1)}\nwait 4");
		Assert.False(PlayerOf(1).IsAlive());
		Assert.Equal("ROUND 1", TextOf("Timer(Clone)"));
		Fire(1);
		Run($"collide Bullet(Clone) {Nth(3)}\nwait 0.04");
		// Player 2, the only one left, gets the round's point (S1) and both kills, and the round
		// counter moves on.
		Assert.Equal(("ROUND 2", "S1 K2 D0"), (TextOf("Timer(Clone)"), Icon(2).scoreText.text));
		Run("wait 3");
		Assert.True(new[] { 1, 2, 3 }.All(id => PlayerOf(id).IsAlive()));
	}

	[Fact]
	public void TheMatchEndsAfterRoundFifteen()
	{
		LocalMatch(modeSteps: 3, players: 2);
		// Each pass waits until everyone is back and kills once more, so fourteen passes lead into
		// round 15 with no score list yet.
		for (int round = 1; round <= 14; round++)
		{
			Run("wait 5.1");
			Fire(1);
			Run($"collide Bullet(Clone) {Nth(1)}\nwait 0.04");
		}
		Assert.Equal("ROUND 15", TextOf("Timer(Clone)"));
		Assert.Equal(0, Count("ScoreList(Clone)"));
		Run("wait 5.1");
		Fire(1);
		Run($"collide Bullet(Clone) {Nth(1)}\nwait 0.04");
		Assert.Equal(1, Count("ScoreList(Clone)"));
		// The winner's 15 is one point per round.
		Assert.Equal("15", TextOf("ScoreList(Clone)/ScoreListPlayer(Clone)/Score"));
	}
}

public class MatchEndTests : Play
{
	/// <summary>Runs the frames up to the one in which the clock reaches 0:00.</summary>
	void EndOfMatch()
	{
		while (Get<Text>("Timer(Clone)").enabled) Run("wait 0.02");
	}

	/// <summary>
	/// Reads one column of the score list, one text per ScoreListPlayer row in the order FindAll
	/// returns them, which the assertions take as rank order.
	/// </summary>
	static string[] Column(string name) => Machine.Current.FindAll("ScoreListPlayer(Clone)/" + name).Select(g => g.GetComponent<Text>().text).ToArray();

	[Fact]
	public void AtZeroBulletsGoTimerAndIconsHideScoreListRanksAndButtonsComeUp()
	{
		LocalMatch(modeSteps: 1, players: 2);
		Run("wait 2");
		Fire(1);
		Run($"collide Bullet(Clone) {Nth(1)}\nwait 5.1");
		Fire(0);
		// By now 2 + 5.1 + 110 = 117.1 seconds of the two-minute clock have passed and the last
		// bullet is still in flight, so its removal at 0:00 can be checked.
		Run("wait 110");
		Assert.Equal(1, Count("Bullet(Clone)"));
		EndOfMatch();
		Assert.Equal(0, Count("Bullet(Clone)"));
		Assert.False(Get<Text>("Timer(Clone)").enabled);
		Assert.Equal(0, Count("PlayerIcon(Clone)"));
		Assert.Equal("Blue team wins!", TextOf("ScoreList(Clone)/HEAD"));
		Assert.Equal(new[] { "1", "0" }, Column("Score"));
		// The buttons must be absent 4.8 seconds after the end and present at 5.0.
		Run("wait 4.8");
		Assert.Equal(0, Count("Buttons"));
		Run("wait 0.2");
		Assert.Equal(1, Count("Buttons/Restart"));
		Assert.True(Get<UnityEngine.EventSystems.EventSystem>("EventSystem").enabled);
	}

	[Fact]
	public void ScoreListRanksByScoreThenKillsThenFewerDeathsThenFewerSuicidesAndNamesTheTeamOrATie()
	{
		LocalMatch(modeSteps: 1, players: 4);
		// Tuples are (score, kills, deaths, suicides) per player id; with all scores at 1, player
		// 3 leads on kills, then among players 1, 2 and 4 (two kills each) player 1 falls last on
		// deaths, and player 4 beats player 2 on fewer suicides, giving the order 3, 4, 2, 1.
		var stats = new[] { (1, 2, 1, 0), (1, 2, 0, 1), (1, 3, 5, 5), (1, 2, 0, 0) };
		foreach (PlayerInfo p in Get<GameInfo>("GameData").GetPlayerList())
			(p.score, p.kills, p.deaths, p.suicides) = stats[p.playerId - 1];
		Get<PlayerController>("Logic").GenerateScoreList();
		Assert.Equal(new[] { "3", "2", "2", "2" }, Column("Kills"));
		Assert.Equal(new[] { "5", "0", "0", "1" }, Column("Deaths"));
		Assert.Equal(new[] { "5", "0", "1", "0" }, Column("Suicides"));
		NetworkView logic = Get<NetworkView>("Logic");
		// Equal team totals give the tie heading; unequal ones name the winning team.
		logic.RPC("SetHeadScorelist", RPCMode.All, "Team Deathmatch", 2, 2);
		Assert.Equal("It's a tie!", TextOf("ScoreList(Clone)/HEAD"));
		logic.RPC("SetHeadScorelist", RPCMode.All, "Capture the flag", 3, 2);
		Assert.Equal("Red team wins!", TextOf("ScoreList(Clone)/HEAD"));
	}

	[Fact]
	public void ServerGetsItsButtonsAfterFiveSecondsAndClientsAfterThree()
	{
		NetMatch(modeSteps: 0);
		Run("wait 119");
		EndOfMatch();
		Run("machine B\nwait 2.9");
		Assert.Equal(0, Count("ButtonsClient"));
		Run("wait 0.2");
		Assert.Equal(1, Count("ButtonsClient/Menu"));
		Assert.Equal("", TextOf("ScoreList(Clone)/HEAD"));
		// Counting from the end, the server is checked at 3.1, 4.9 and 5.1 seconds, while the
		// client's buttons came between 2.9 and 3.1.
		Run("machine A");
		Assert.Equal(0, Count("ButtonsServer"));
		Run("wait 1.8");
		Assert.Equal(0, Count("ButtonsServer"));
		Run("wait 0.2");
		Assert.Equal(1, Count("ButtonsServer/Restart"));
	}
}

public class AfterTheMatchTests : Play
{
	[Fact]
	public void RestartReplaysLocallyAndMenuLeavesTheSession()
	{
		LocalMatch(modeSteps: 0, players: 2);
		Run("wait 10\nclick Logic Restart false\nwait 0.1");
		// The clock reading 2:00 shows a fresh match rather than the one ten seconds in.
		Assert.Equal(("game", "2:00"), (Application.loadedLevelName, TextOf("Timer(Clone)")));
		Assert.Equal(2, Count("Player(Clone)"));
		Run("click Logic BackToMenu false\nwait 0.1");
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.False(Network.isServer);
	}

	[Fact]
	public void RestartInMultiplayerTakesEveryMachineBackToTheLobbyWithItsPlayers()
	{
		NetMatch(modeSteps: 1);
		Run("click Logic Restart true\nwait 0.2");
		foreach (string m in new[] { "A", "B" })
		{
			Run("machine " + m);
			Assert.Equal("Lobby", Application.loadedLevelName);
			Assert.Equal(new[] { 1, 2 }, Object.FindObjectsOfType<PlayerMenu>().Select(p => p.teamId).OrderBy(t => t));
		}
		// The loop leaves machine B selected, so this checks the client's lobby.
		Assert.Equal(0, Count("Lobby/StartGame"));
	}
}

public class DisconnectTests : Play
{
	[Fact]
	public void ServerLeavingSendsClientsToTheMenuWithAMessage()
	{
		NetMatch(modeSteps: 0);
		// Leaving is clicked on the server before switching, and the checks then run on client B.
		Run("click Logic BackToMenu false\nmachine B\nwait 0.1");
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.Equal(1, Count("ServerDisconnectMessage(Clone)"));
		Assert.False(Network.isClient);
	}

	[Fact]
	public void ClientLeavingDropsItsPlayersAndTheLastOneGoesBackToTheLobby()
	{
		NetMatch(modeSteps: 1);
		Run("machine B\nclick Logic BackToMenu true\nmachine A\nwait 0.1");
		Assert.Equal("Lobby", Application.loadedLevelName);
		Assert.Equal(1, Count("NoEnoughPlayersMessage(Clone)"));
		Assert.Single(Get<GameInfo>("GameData").GetPlayerList());
		Assert.Equal(1, Count("MenuPlayer(Clone)"));
		// A new machine C joining and pressing Start fills team 2 again.
		Join("C");
		Run("press Controls_0_Start\nwait 0.1");
		Assert.Equal(new[] { 1, 2 }, Object.FindObjectsOfType<PlayerMenu>().Select(p => p.teamId).OrderBy(t => t));
	}
}
