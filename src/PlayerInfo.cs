/*
 * Holds one player's identity (network owner, ids, team, colour index) and match counters, which
 * PlayerController changes on the server and ranks for the score list.
 */
using UnityEngine;

public class PlayerInfo
{
	public NetworkPlayer networkPlayer;
	public int playerId, controllerId, teamId, playerColor;
	public int kills, teamkills, deaths, suicides, bullets, score;

	public PlayerInfo(int pid, int cid, int tid, int c, NetworkPlayer np)
	{
		// Creating a new player
		Debug.Log("Player id=" + pid + " joined with controller " + cid);
		playerId = pid;
		controllerId = cid;
		teamId = tid;
		playerColor = c;
		networkPlayer = np;
	}

	/// <summary>
	/// Zeros the counters but keeps the identity fields.
	/// </summary>
	public void Reset()
	{
		// Reset all scores
		kills = 0;
		teamkills = 0;
		deaths = 0;
		suicides = 0;
		bullets = 0;
		score = 0;
	}

	public void AddScore(int value)
	{
		score += value;
	}

	public string GetScoreText()
	{
		// For example, score 3, kills 2, deaths 1 gives "S3 K2 D1"; teamkills, suicides and
		// bullets are left out.
		return string.Format("S{0} K{1} D{2}", score, kills, deaths);
	}
}
