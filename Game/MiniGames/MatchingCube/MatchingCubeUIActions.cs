/*
 * Makes the popup green button exit the MatchingCube game, using the manager instance fetched in
 * Start.
 */
using UnityEngine;

namespace MiniGames.MatchingCube
{
	public class MatchingCubeUIActions : MiniGameUIActions
	{
		private MatchingCubeGameManager _game;

		void Start() 
		{
			_game = MiniGameBase<MatchingCubeGameManager, MatchingCubeData>.instance;
		}

		public override void ButtonGreen(MiniGamePopupType inType)
		{
			_game.ExitGame();
		}
	}
}
