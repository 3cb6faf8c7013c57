/*
 * Maps the shared popup's three buttons to this game: green restarts, red exits, and X resumes
 * with the close button back; each one unpauses first.
 */
namespace MiniGames.HotCocoaMachine
{
	public class HCMUIActions : MiniGameUIActions
	{
		HCMGameManager _game;

		// -------------------------------------------------
		void Start()
		{
			// Cached in Start from the manager's static instance.
			_game = HCMGameManager.instance;
		}

		// -------------------------------------------------
		public override void ButtonGreen(MiniGamePopupType inType)
		{
			_game.UnPause();
			_game.RestartGame();
		}

		// -------------------------------------------------
		public override void ButtonRed(MiniGamePopupType inType)
		{
			_game.UnPause();
			_game.ExitGame();
		}
			
		// -------------------------------------------------
		public override void ButtonX(MiniGamePopupType inType)
		{
			_game.UnPause();
			_game.ShowCloseButton ();
		}
	}
}
