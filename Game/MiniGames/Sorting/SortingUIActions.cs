/*
 * Handles the sorting game's popup buttons: both unpause the game, and the green button also exits
 * it.
 */
#region Using Statements
using UnityEngine;
#endregion

namespace MiniGames.Sorting
{
	/// <summary>
	/// The callbacks for popup buttons.
	/// </summary>
	public class SortingUIActions : MiniGameUIActions
	{
		#region Members
		private SortingGameManager _game;
		#endregion

        #region Init
		private void Start()
		{
			_game = SortingGameManager.instance;
		}

		#endregion
		/// <summary>
		/// Does nothing if Start found no manager instance.
		/// </summary>
		private void PopupClosed()
		{
			if((bool)_game)
			{
				_game.UnPause();
			}
		}

		public override void ButtonGreen(MiniGamePopupType inType)
		{
			PopupClosed();
			//Exit on green
			_game.ExitGame();
		}

		public override void ButtonRed(MiniGamePopupType inType)
		{
			PopupClosed();
		}
	}
}
