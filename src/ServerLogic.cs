/*
 * Starts a match on the server only, using the game mode and player list held by the GameData
 * object. The level is built first because its spawn points must reach PlayerController before
 * SpawnPlayers copies them. Setup is sent buffered so later clients also run it, and then icons
 * are created and the game mode starts.
 */
using UnityEngine;

public class ServerLogic : MonoBehaviour
{
	private PlayerController playerController;
	private LevelController levelController;
	private GameController gameController;
	private HudController hudController;
	private GameInfo gameInfo;

	void Start()
	{
		if(Network.isServer)
		{
			// Get information from gamedata
			gameInfo = GameObject.Find("GameData").GetComponent<GameInfo>();

			playerController = GetComponent<PlayerController>();
			levelController = GetComponent<LevelController>();
			gameController = GetComponent<GameController>();
			hudController = GetComponent<HudController>();

			levelController.SpawnLevel(-1, gameInfo.GetGameMode());

			playerController.SetSpawnPoints(levelController.GetSpawnpointsTeam(1), levelController.GetSpawnpointsTeam(2));
			playerController.SpawnPlayers(gameInfo.GetPlayerList());
			GetComponent<NetworkView>().RPC("Setup", RPCMode.AllBuffered, gameInfo.GetGameMode());

			hudController.CreatePlayerIcons(gameInfo.GetPlayerList());
			gameController.StartGameMode(gameInfo.GetGameMode(), playerController);
		}
	}
}
