using System.Collections;
using UnityEngine;

namespace MiniGames
{
	/// <summary>
	/// Base of the minigames played inside a world room (BestGuess, MadLibs, MazeRunner): the
	/// player's avatar stays in the room and the server runs the round. Leaving tells the server
	/// that the player left the game before the room is changed.
	/// </summary>
	public class WorldGameBase<T, U> : MiniGameBase<T, U> where T : WorldGameBase<T, U> where U : MiniGameData, new()
	{
		private bool _leftGame;

		/// <summary>The local player's avatar in the room, once InitializePlayerAvatar found it.</summary>
		protected Avatar_Local LocalAvatar { get; private set; }

		/// <summary>
		/// Waits until the room has spawned the local player's avatar (in the game's own level it
		/// spawns it), which plays the game by walking in the room.
		/// </summary>
		protected IEnumerator InitializePlayerAvatar()
		{
			if (Avatar_Local.instance == null && LevelBase.instance != null)
			{
				// The game's own level (a minigame level holds no world actors): the avatar comes in
				// on its spawn point.
				Transform spawn = LevelBase.instance.defaultSpawnPoint;
				AvatarManager.CreateLocal(spawn.position, spawn.rotation);
			}
			while (Avatar_Local.instance == null)
				yield return null;
			LocalAvatar = Avatar_Local.instance;
			LocalAvatar.gameObject.SetActive(true);
		}

		public override void ExitGame()
		{
			LeaveGame();
			base.ExitGame();
		}

		/// <summary>
		/// Sends "ml" once, even when the exit is asked for twice.
		/// </summary>
		protected void LeaveGame()
		{
			if (_leftGame)
				return;
			_leftGame = true;
			MinigameXtHandler.Leave();
		}
	}
}
