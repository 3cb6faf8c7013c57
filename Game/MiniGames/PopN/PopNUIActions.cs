/*
 * Connects the shared popup buttons to the PopN game: both buttons unpause it, and the green
 * button also exits the game.
 */
namespace MiniGames.PopN
{
	using UnityEngine;
	
	public class PopNUIActions : MiniGameUIActions
	{
		PopNGameManager _game;
		
		private void Start()
		{
			_game = PopNGameManager.instance;
		}
		
		private void PopupClosed()
		{
			_game.UnPause();
		}
		
		public override void ButtonGreen( MiniGamePopupType inType )
		{
			PopupClosed();
			_game.ExitGame();
		}
		
		public override void ButtonRed( MiniGamePopupType inType )
		{
			PopupClosed();
		}
	}
}
