/*
 * Links the MazeRunner close button to ExitGame on the game instance fetched in MStart.
 */
using UnityEngine;

namespace MiniGames.MazeRunner
{
    public class MazeRunnerUI : WorldGameUIManager
    {
        private MazeRunnerGame _game ;

        public override void MStart() 
        {
            _game = MiniGameBase<MazeRunnerGame, MazeRunnerData>.instance;
        }

		public void BtnClicked_Close()
		{
			_game.ExitGame();
		}
	}
}
