/*
 * Starts the MazeRunner world game and loads the player avatar. It does this when the server's
 * start message is handled, or directly from StartGame when NetworkManager.IsFakeServerMode is
 * set.
 */
using UnityEngine;

namespace MiniGames.MazeRunner
{
	public class MazeRunnerGame : WorldGameBase<MazeRunnerGame, MazeRunnerData> 
	{
		// Game UI
		[SerializeField]
		private	MazeRunnerUI _uiManager ;

		public override void MStart() 
		{
			base.MStart();
		}
		
		protected override void StartGame()
		{
			base.StartGame();
			
			// Initialize mock data for testing
			if(NetworkManager.IsFakeServerMode)
			{
				StartCoroutine(InitializePlayerAvatar());
			}
		}

		protected override void HandleStartMessage(string[] inParams)
		{
			base.HandleStartMessage(inParams);
			StartCoroutine(InitializePlayerAvatar());
		}

	}
}
