/*
 * Match scenarios on a networked two-machine game or a local one started from the lobby: level
 * setup, HUD timer and scores, movement and aim, shooting from a limited magazine, kills,
 * suicides, team kills and respawns. NetMatch puts player 1 on server A and player 2 on client B,
 * so most checks are repeated on both machines to show that state reaches each. Waits are in
 * seconds, and many assertions depend on them crossing the refill, protection and respawn times.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MatchStartTests : Play
{
	[Fact]
	public void LevelPlayersAtTeamSpawnPointsTimerScoresAndIconsOnEveryMachine()
	{
		NetMatch(modeSteps: 1);
		foreach (string m in new[] { "A", "B" })
		{
			Run("machine " + m);
			Assert.Equal(1, Count("Level(Clone)"));
			// The Team Deathmatch level has no Flags child.
			Assert.Equal(0, Count("Level(Clone)/Flags"));
			// Each player must stand on a spawn point that belongs to its own team.
			Spawnpoint[] points = Get<Level>("Level(Clone)").spawnPoints;
			foreach (int id in new[] { 1, 2 })
				Assert.Contains(points, s => s.teamId == PlayerOf(id).teamId && s.transform.position == PlayerOf(id).transform.position);
			Assert.Equal("2:00", TextOf("Timer(Clone)"));
			Assert.Equal(("00", "00"), (TextOf("TeamScore1(Clone)"), TextOf("TeamScore2(Clone)")));
			// Both players start with three bullets, counted as icon bullet images not drawn in
			// white.
			Assert.Equal((3, 3), (Bullets(1), Bullets(2)));
		}
		Run("wait 5");
		// Five seconds in, each player has one bullet more; by 20 s each has five and the timer
		// has gone from 2:00 to 1:40.
		Assert.Equal((4, 4), (Bullets(1), Bullets(2)));
		Run("wait 15");
		Assert.Equal((5, 5), (Bullets(1), Bullets(2)));
		Assert.Equal("1:40", TextOf("Timer(Clone)"));
	}

	[Fact]
	public void LastManStandingShowsTheRoundWithoutTeamScores()
	{
		LocalMatch(modeSteps: 3, players: 2);
		// Last Man Standing shows the round number in place of the clock and creates no team score
		// objects.
		Assert.Equal("ROUND 1", TextOf("Timer(Clone)"));
		Assert.Equal(0, Count("TeamScore1(Clone)"));
	}

	[Fact]
	public void TimerTextPadsSecondsAndTeamScoresPadToTwoDigits()
	{
		LocalMatch(modeSteps: 1, players: 2);
		HudController hud = Get<HudController>("Logic");
		// 65 seconds shows as 1:05 with padded seconds, and 600 as 10:00, so minutes are not
		// padded.
		hud.SetTimer(65);
		Assert.Equal("1:05", TextOf("Timer(Clone)"));
		hud.SetTimer(600);
		Assert.Equal("10:00", TextOf("Timer(Clone)"));
		// Scores are padded to two digits, but 12 and -1 already have two characters and stay as
		// they are.
		hud.UpdateTeamScore(2, -1);
		hud.UpdateTeamScore(1, 12);
		Assert.Equal(("12", "-1"), (TextOf("TeamScore1(Clone)"), TextOf("TeamScore2(Clone)")));
	}
}

public class MoveAndAimTests : Play
{
	/// <summary>
	/// Z rotation in degrees as 2*atan2(z, w), rounded, which holds only for turns about Z; a
	/// quarter turn clockwise has z = -0.707 and w = 0.707, giving -90.
	/// </summary>
	static float Angle(Transform t) => Mathf.Round(2 * Mathf.Atan2(t.rotation.z, t.rotation.w) * 180 / Mathf.PI);

	[Fact]
	public void AxesMoveTheOwnersPlayerAndTurnThePointerOnEveryMachine()
	{
		NetMatch(modeSteps: 0);
		Run("machine B");
		Vector3 start = PlayerOf(2).transform.position;
		// Holding the horizontal axis for 0.5 s moves player 2 about one unit right, and
		// HorizontalAim 1 then turns its pointer to -90; machine A sees both.
		Run("axis Controls_1_Horizontal 1\nwait 0.5\naxis Controls_1_Horizontal 0\naxis Controls_1_HorizontalAim 1\nwait 0.5");
		Assert.Equal(start.x + 1, PlayerOf(2).transform.position.x, 1);
		Assert.Equal(-90, Angle(PlayerOf(2).transform.Find("Body/Pointer")));
		Run("machine A");
		Assert.Equal(start.x + 1, PlayerOf(2).transform.position.x, 1);
		Assert.Equal(-90, Angle(PlayerOf(2).transform.Find("Body/Pointer")));
		Vector3 p = PlayerOf(1).transform.position;
		// The mouse three units left of player 1 on the server turns that player's pointer to +90.
		Run($"mouse {p.x - 3} {p.y}\nwait 0.1");
		Assert.Equal(90, Angle(PlayerOf(1).transform.Find("Body/Pointer")));
		Run("machine B\naxis Controls_1_HorizontalAim 0\naxis Controls_1_VerticalAim -1\nwait 0.1");
		// Aiming straight down can read as 180 or -180, hence the absolute value.
		Assert.Equal(180, Mathf.Abs(Angle(PlayerOf(2).transform.Find("Body/Pointer"))));
	}
}

public class ShootTests : Play
{
	[Fact]
	public void EachPullFiresOneBulletSeenEverywhereUntilNoneAreLeft()
	{
		NetMatch(modeSteps: 0);
		// Holding Fire for 0.5 s still fires once, leaving one bullet in flight and player 2 with
		// two of three bullets.
		Run("machine B\naxis Controls_1_Fire 1\nwait 0.5\naxis Controls_1_Fire 0\nwait 0.04");
		Assert.Equal(1, Count("Bullet(Clone)"));
		Assert.Equal(2, Bullets(2));
		Run("machine A");
		Assert.Equal(1, Count("Bullet(Clone)"));
		Assert.Equal(2, Bullets(2));
		Run("machine B");
		// Two more pulls use up the last bullets with the "shoot" clip; a further pull plays
		// "empty" and adds no bullet, so three bullets exist.
		Fire(1);
		Fire(1);
		AudioSource audio = PlayerOf(2).GetComponent<AudioSource>();
		Assert.Equal("shoot", audio.clip.name);
		Fire(1);
		Assert.Equal(3, Count("Bullet(Clone)"));
		Assert.Equal("empty", audio.clip.name);
		// Two bullets that collide destroy each other, on B and on A.
		Run("collide Bullet(Clone)#1 Bullet(Clone)#2\nwait 0.1");
		Assert.Equal(1, Count("Bullet(Clone)"));
		Run("machine A");
		Assert.Equal(1, Count("Bullet(Clone)"));
	}
}

public class KillTests : Play
{
	[Fact]
	public void HitAfterProtectionScoresKillsShowsMessageAndRespawns()
	{
		NetMatch(modeSteps: 0);
		Run("machine B");
		Fire(1);
		// A hit right after the match starts changes no score, because new players are protected
		// for about two seconds.
		Run($"collide Bullet(Clone) {Nth(1)}\nwait 0.04");
		Assert.Equal("S0 K0 D0", Icon(1).scoreText.text);
		// After the protection, the kill gives player 2 S1 K1 and player 1 a death, and refills
		// player 2 from two bullets to three.
		Run($"wait 2\ncollide Bullet(Clone) {Nth(1)}\nwait 0.04");
		Assert.Equal(("S1 K1 D0", "S0 K0 D1"), (Icon(2).scoreText.text, Icon(1).scoreText.text));
		Assert.Equal(3, Bullets(2));
		Run("machine A");
		// On the server, icons sit higher for higher scores, so player 2's icon is now above
		// player 1's.
		Assert.Equal(new[] { 2, 1 }, Object.FindObjectsOfType<PlayerIcon>().OrderByDescending(i => i.GetComponent<RectTransform>().anchoredPosition.y).Select(i => i.playerId));
		Assert.Equal(1, Count("Messages/KillMessage(Clone)"));
		Assert.False(PlayerOf(1).IsAlive());
		// Three seconds on, player 1 is alive on a spawn point and marked respawned; about two
		// seconds later the mark clears and the kill message is gone.
		Run("wait 3");
		Assert.True(PlayerOf(1).IsAlive());
		Assert.True(PlayerOf(1).respawned);
		Assert.Contains(Get<Level>("Level(Clone)").spawnPoints, s => s.transform.position == PlayerOf(1).transform.position);
		Run("wait 2.1");
		Assert.False(PlayerOf(1).respawned);
		Assert.Equal(0, Count("Messages/KillMessage(Clone)"));
	}

	[Fact]
	public void OwnBulletIsASuicideAndATeamKillCostsAPoint()
	{
		// Three local players in Team Deathmatch: players 1 and 3 are on team 1 and player 2 on
		// team 2.
		LocalMatch(modeSteps: 1, players: 3);
		Run("wait 2");
		Fire(1);
		// Player 2 hit by its own bullet, fired from controller 1, is a suicide: score -1, one
		// death, and team 2 falls to -1.
		Run($"collide Bullet(Clone) {Nth(2)}\nwait 0.04");
		Assert.Equal("S-1 K0 D1", Icon(2).scoreText.text);
		Assert.Equal(("00", "-1"), (TextOf("TeamScore1(Clone)"), TextOf("TeamScore2(Clone)")));
		Assert.Equal(1, PlayerOf(3).teamId);
		// Player 3 shooting teammate player 1 costs player 3 and team 1 a point and gives player 1
		// a death, with no kill for anyone.
		Fire(2);
		Run($"collide Bullet(Clone) {Nth(1)}\nwait 0.04");
		Assert.Equal(("S-1 K0 D0", "S0 K0 D1"), (Icon(3).scoreText.text, Icon(1).scoreText.text));
		Assert.Equal("-1", TextOf("TeamScore1(Clone)"));
		Run("wait 5.1");
		Fire(1);
		// A kill on an enemy adds one point: player 2 goes from S-1 to S0 with K1, and team 2 from
		// -1 back to 00.
		Run($"collide Bullet(Clone) {Nth(3)}\nwait 0.04");
		Assert.Equal(("S0 K1 D1", "00"), (Icon(2).scoreText.text, TextOf("TeamScore2(Clone)")));
	}

	[Fact]
	public void KillsRefillABulletUpToFive()
	{
		LocalMatch(modeSteps: 0, players: 2);
		// By 12 s of play the magazine has refilled to its cap of five.
		Run("wait 12");
		Assert.Equal(5, Bullets(1));
		PlayerOf(1).AddBullet(1);
		Assert.Equal(5, PlayerOf(1).playerAim.bullets);
		// Four plus three is clamped to five, as is adding one to a full magazine.
		PlayerOf(1).SetBullets(4);
		PlayerOf(1).AddBullet(3);
		Assert.Equal(5, Bullets(1));
	}
}
