/*
 * A popup that shows by activating its object and hides by deactivating it. Show stores per-button
 * callbacks, which replace those from any earlier Show. Each button press hides the popup first,
 * then runs its callback; with no callback set, it forwards the press with the popup type to
 * MiniGamePopupUIManager.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames
{
	/// <summary>
	/// One popup of the minigame popup set (results, alerts, HUD pieces). Its buttons call the
	/// callback given when it was shown, or else the game's MiniGameUIActions handler with this
	/// popup's type; any button closes it.
	/// </summary>
	public class MiniGamePopupUI : MonoBehaviour
	{
		public MiniGamePopupType type;
		public UILabel labelTitle;
		public UILabel labelDescription;
		public UILabel labelGems;
		public UILabel labelScore;
		public UILabel labelButtonGreen;
		public GameObject groupHighScore;
		public MiniGameFactUI factUI;
		public List<MiniGamePopupUI_MPResultRow> resultRows = new List<MiniGamePopupUI_MPResultRow>();

		private EventDelegate.Callback _onGreen;
		private EventDelegate.Callback _onRed;
		private EventDelegate.Callback _onX;

		/// <summary>
		/// Checks activeSelf only, so it can be true while a parent is inactive.
		/// </summary>
		public bool IsShowing
		{
			get { return gameObject.activeSelf; }
		}

		public void Show(string inTitle, string inDescription, EventDelegate.Callback inOnGreen = null, EventDelegate.Callback inOnRed = null, EventDelegate.Callback inOnX = null)
		{
			SetLabel(labelTitle, inTitle);
			SetLabel(labelDescription, inDescription);
			_onGreen = inOnGreen;
			_onRed = inOnRed;
			_onX = inOnX;
			gameObject.SetActive(true);
		}

		public void SetResult(int inGems, int inScore, bool inIsHighScore)
		{
			SetLabel(labelGems, inGems.ToString());
			SetLabel(labelScore, inScore.ToString());
			if (groupHighScore != null)
				groupHighScore.SetActive(inIsHighScore);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// A null label or null text leaves the label unchanged; an empty string still clears it.
		/// </summary>
		public static void SetLabel(UILabel inLabel, string inText)
		{
			if (inLabel != null && inText != null)
				inLabel.text = inText;
		}

		public void BtnClicked_Green()
		{
			Press(_onGreen, MiniGamePopupUIManager.ButtonKind.Green);
		}

		public void BtnClicked_Red()
		{
			Press(_onRed, MiniGamePopupUIManager.ButtonKind.Red);
		}

		/// <summary>
		/// Blue has no stored callback, so its press is always forwarded.
		/// </summary>
		public void BtnClicked_Blue()
		{
			Press(null, MiniGamePopupUIManager.ButtonKind.Blue);
		}

		public void BtnClicked_X()
		{
			Press(_onX, MiniGamePopupUIManager.ButtonKind.X);
		}

		private void Press(EventDelegate.Callback inCallback, MiniGamePopupUIManager.ButtonKind inKind)
		{
			// Hiding comes first, so a callback that shows this popup again leaves it shown.
			Hide();
			if (inCallback != null)
			{
				inCallback();
				return;
			}
			MiniGamePopupUIManager.ForwardButton(type, inKind);
		}
	}
}
