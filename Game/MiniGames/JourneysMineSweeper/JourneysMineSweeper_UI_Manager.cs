/*
 * Holds the minigame's UI references, including the gem label the game manager writes to. Clicking
 * the close button hides it and calls the manager's ExitGame, which unsubscribes from messages and
 * ends the play loop.
 */
using UnityEngine;


namespace MiniGames.JourneysMineSweeper
{
	public class JourneysMineSweeper_UI_Manager : MonoBehaviour
	{
		public UIRoot uiRoot;
		public Camera uiCamera;

		private JourneysMineSweeperGameManager _game;

		public UIButton closeButton;
		public UILabel labelGems;
		public GameObject groupHeartsContainer;
		public GameObject graphic_heart1;
		public GameObject graphic_heart2;
		public GameObject graphic_heart3;

		private void Start()
		{
			this._game = JourneysMineSweeperGameManager.instance;
		}

		private void Update()
		{
		}

		public void HideCloseButton()
		{
			this.closeButton.gameObject.SetActive(false);
		}

		public void ShowCloseButton()
		{
			this.closeButton.gameObject.SetActive(true);
		}

		public void BtnClicked_Closed()
		{
			this.HideCloseButton();
			this._game.ExitGame();
		}
	}
}
