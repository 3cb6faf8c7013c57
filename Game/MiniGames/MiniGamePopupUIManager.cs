/*
 * Keeps one scene-wide instance so the static calls can find this scene's popups by their type.
 * Open hides every other popup in the list except the HUD close button and the HUD timer, then
 * shows the requested popup with its title, text and button callbacks. The typed helpers then fill
 * in extra labels or result rows. When there is no manager, or it has no popup of that type, a
 * call logs and returns, so games can make these calls in any scene. Buttons shown without a
 * callback reach the game through ForwardButton and uiActions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames
{
	/// <summary>
	/// The shared popups of a minigame scene (results, alerts, rematch, 3-2-1 countdown). The
	/// static calls show the popup of the asked type from the scene's set; without a popup set in
	/// the scene they show nothing.
	/// </summary>
	public class MiniGamePopupUIManager : ManagedBehaviour
	{
		/// <summary>
		/// Selects which uiActions method ForwardButton calls for a popup's button.
		/// </summary>
		public enum ButtonKind
		{
			Green,
			Red,
			Blue,
			X,
		}

		/// <summary>
		/// Each UAwake overwrites this, so a newer manager replaces an older one. It is cleared
		/// only by the destroy of the same object that holds it.
		/// </summary>
		public static MiniGamePopupUIManager Instance { get; private set; }

		/// <summary>The game's handler for buttons shown without a callback.</summary>
		public MiniGameUIActions uiActions;
		/// <summary>The camera drawing the minigame's own UI layer.</summary>
		public Camera miniGameUICamera;
		/// <summary>
		/// GetPopup searches this list in order, so with two entries of one type the first one
		/// wins. Null entries are skipped by every loop here.
		/// </summary>
		public List<MiniGamePopupUI> popups = new List<MiniGamePopupUI>();

		/// <summary>
		/// Static, so a request made through UseMiniGameUICamera while no manager exists still
		/// applies when the next manager awakes.
		/// </summary>
		private static bool _useMiniGameUICamera;

		public MiniGamePopupUI popupAlertChoiceRematch
		{
			get { return GetPopup(MiniGamePopupType.AlertChoiceRematch); }
		}

		public MiniGamePopupUI popupAlertWaitingForRematch
		{
			get { return GetPopup(MiniGamePopupType.AlertWaitingForRematch); }
		}

		public override void UAwake()
		{
			base.UAwake();
			Instance = this;
			// Here the flag can only switch the camera on: a camera already enabled in the scene
			// stays on even when the flag is false.
			if (miniGameUICamera != null)
				miniGameUICamera.enabled = _useMiniGameUICamera || miniGameUICamera.enabled;
		}

		public override void MOnDestroy()
		{
			base.MOnDestroy();
			// Without this check, an older manager destroyed after a newer one has awoken would
			// clear the newer one's Instance.
			if (Instance == this)
				Instance = null;
		}

		/// <summary>
		/// A linear scan that returns null when no non-null entry has the requested type.
		/// </summary>
		public MiniGamePopupUI GetPopup(MiniGamePopupType inType)
		{
			for (int i = 0; i < popups.Count; i++)
			{
				if (popups[i] != null && popups[i].type == inType)
					return popups[i];
			}
			return null;
		}

		/// <summary>
		/// Hides every other popup and shows this type's; null when the scene has none.
		/// </summary>
		private static MiniGamePopupUI Open(MiniGamePopupType inType, string inTitle, string inDescription, EventDelegate.Callback inOnGreen = null, EventDelegate.Callback inOnRed = null, EventDelegate.Callback inOnX = null)
		{
			// Logs instead of throwing, so every public helper becomes a no-op that returns
			// quietly.
			if (Instance == null)
			{
				Dbg.Log("MiniGamePopupUIManager: no popup set in the scene for " + inType);
				return null;
			}
			MiniGamePopupUI popup = Instance.GetPopup(inType);
			if (popup == null)
			{
				Dbg.Log("MiniGamePopupUIManager: no popup " + inType);
				return null;
			}
			// The HUD close button and timer stay visible while other popups change. Everything
			// else is hidden first, including a running 3-2-1 countdown.
			for (int i = 0; i < Instance.popups.Count; i++)
			{
				if (Instance.popups[i] != null && Instance.popups[i] != popup && Instance.popups[i].type != MiniGamePopupType.HUDCloseButton && Instance.popups[i].type != MiniGamePopupType.HUDTimer)
					Instance.popups[i].Hide();
			}
			popup.Show(inTitle, inDescription, inOnGreen, inOnRed, inOnX);
			return popup;
		}

		/// <summary>
		/// Hides only this one popup and, unlike Open, leaves the others alone and logs nothing
		/// when the popup is missing.
		/// </summary>
		private static void Close(MiniGamePopupType inType)
		{
			if (Instance == null)
				return;
			MiniGamePopupUI popup = Instance.GetPopup(inType);
			if (popup != null)
				popup.Hide();
		}

		/// <summary>
		/// A popup button without a callback goes to the game's MiniGameUIActions.
		/// </summary>
		public static void ForwardButton(MiniGamePopupType inType, ButtonKind inKind)
		{
			// Ignored when there is no manager or no uiActions has been assigned.
			if (Instance == null || Instance.uiActions == null)
				return;
			switch (inKind)
			{
				case ButtonKind.Green: Instance.uiActions.ButtonGreen(inType); break;
				case ButtonKind.Red: Instance.uiActions.ButtonRed(inType); break;
				case ButtonKind.Blue: Instance.uiActions.ButtonBlue(inType); break;
				case ButtonKind.X: Instance.uiActions.ButtonX(inType); break;
			}
		}

		/// <summary>
		/// Unlike UAwake, this sets the camera directly, so it can also switch the camera off.
		/// </summary>
		public static void UseMiniGameUICamera(bool inUse)
		{
			_useMiniGameUICamera = inUse;
			if (Instance != null && Instance.miniGameUICamera != null)
				Instance.miniGameUICamera.enabled = inUse;
		}

		// RESULTS

		public static void PopupResultSimplePVP(int inGems, string inTitle, string inMessage)
		{
			MiniGamePopupUI popup = Open(MiniGamePopupType.ResultSimplePVP, inTitle, inMessage);
			if (popup != null)
				MiniGamePopupUI.SetLabel(popup.labelGems, inGems.ToString());
		}

		public static void PopupResultMultiRound(int inGems, int inScore, bool inIsHighScore)
		{
			MiniGamePopupUI popup = Open(MiniGamePopupType.ResultMultiRound, null, null);
			if (popup != null)
				popup.SetResult(inGems, inScore, inIsHighScore);
		}

		public static void PopupResultSingleRound(int inGems, int inScore, bool inIsHighScore)
		{
			MiniGamePopupUI popup = Open(MiniGamePopupType.ResultSingleRound, null, null);
			if (popup != null)
				popup.SetResult(inGems, inScore, inIsHighScore);
		}

		/// <summary>
		/// inNoQuit picks the variant without the quit button.
		/// </summary>
		public static void PopupResultMultiLevel(int inGems, int inScore, bool inIsHighScore, string inTitle, bool inNoQuit)
		{
			// There is no fallback here. With inNoQuit true in a scene that only has
			// ResultMultiLevel, Open logs and nothing is shown.
			MiniGamePopupUI popup = Open(inNoQuit ? MiniGamePopupType.ResultMultiLevelNoQuit : MiniGamePopupType.ResultMultiLevel, inTitle, null);
			if (popup != null)
				popup.SetResult(inGems, inScore, inIsHighScore);
		}

		public static void PopupResultSimpleMultiLevel(int inGems, string inDescription, string inButtonLabel)
		{
			MiniGamePopupUI popup = Open(MiniGamePopupType.ResultSimpleMultiLevel, null, inDescription);
			if (popup != null)
			{
				MiniGamePopupUI.SetLabel(popup.labelGems, inGems.ToString());
				MiniGamePopupUI.SetLabel(popup.labelButtonGreen, inButtonLabel);
			}
		}

		/// <summary>
		/// One row per player, in the given order; the local player's row is highlighted.
		/// </summary>
		public static void PopupResultSingleRoundMultiplayer(int[] inRewards, string[] inPlayers, int[] inRanks, int inPlayerIndex)
		{
			// More than four players picks the 8up layout; for example, 6 players gives
			// ResultSingleRoundMultiplayer8up. If the scene lacks that popup, the four-row popup
			// is tried next.
			MiniGamePopupType type = inPlayers.Length > 4 ? MiniGamePopupType.ResultSingleRoundMultiplayer8up : MiniGamePopupType.ResultSingleRoundMultiplayer;
			MiniGamePopupUI popup = Open(type, null, null);
			if (popup == null)
				popup = Open(MiniGamePopupType.ResultSingleRoundMultiplayer, null, null);
			if (popup == null)
				return;
			// Rows past the player count are switched off, and players past the row count get no
			// row. For example, 3 players and 4 rows fill rows 0 to 2 and hide row 3. inRewards
			// and inRanks need an entry for every filled row, or the indexing throws.
			for (int i = 0; i < popup.resultRows.Count; i++)
			{
				if (i < inPlayers.Length)
					popup.resultRows[i].SetRowValues(inPlayers[i], inRewards[i], inRanks[i], i == inPlayerIndex);
				else
					popup.resultRows[i].gameObject.SetActive(false);
			}
			// The gems label shows only the local player's reward. It is left untouched when
			// inPlayerIndex is out of range, for example -1.
			if (inPlayerIndex >= 0 && inPlayerIndex < inRewards.Length)
				MiniGamePopupUI.SetLabel(popup.labelGems, inRewards[inPlayerIndex].ToString());
		}

		public static void PopupResultSingleLevelFunFact()
		{
			MiniGamePopupUI popup = Open(MiniGamePopupType.ResultSingleRoundFunFact, null, null);
			// factUI is optional on this popup; without it, the popup opens and no fact is
			// advanced.
			if (popup != null && popup.factUI != null)
				popup.factUI.ShowNextFact();
		}

		// ALERTS

		public static void PopupAlertSimple(string inTitle, string inMessage, EventDelegate.Callback inOnOk = null)
		{
			Open(MiniGamePopupType.AlertSimple, inTitle, inMessage, inOnOk);
		}

		public static void PopupAlertChoice(string inTitle, string inDescription, string inButtonGreen, EventDelegate.Callback inOnGreen = null, EventDelegate.Callback inOnRed = null)
		{
			MiniGamePopupUI popup = Open(MiniGamePopupType.AlertChoice, inTitle, inDescription, inOnGreen, inOnRed);
			if (popup != null)
				MiniGamePopupUI.SetLabel(popup.labelButtonGreen, inButtonGreen);
		}

		/// <summary>
		/// Green = retry, red = back to the menu.
		/// </summary>
		public static void PopupAlertChoiceRetryMenu(EventDelegate.Callback inOnRetry = null, EventDelegate.Callback inOnMenu = null)
		{
			Open(MiniGamePopupType.AlertChoiceRetryMenu, null, null, inOnRetry, inOnMenu);
		}

		public static void PopupAlertChoiceRetryMenuX(EventDelegate.Callback inOnRetry = null, EventDelegate.Callback inOnMenu = null, EventDelegate.Callback inOnX = null)
		{
			Open(MiniGamePopupType.AlertChoiceRetryMenuX, null, null, inOnRetry, inOnMenu, inOnX);
		}

		/// <summary>
		/// Green asks the opponent for a rematch, red leaves.
		/// </summary>
		public static void PopupAlertRematch(EventDelegate.Callback inOnRematch, EventDelegate.Callback inOnLeave)
		{
			// inOnLeave serves both the red button and X, so closing the popup counts as leaving.
			Open(MiniGamePopupType.AlertChoiceRematch, null, null, inOnRematch, inOnLeave, inOnLeave);
		}

		public static void PopupAlertWaitingForRematch(EventDelegate.Callback inOnCancel)
		{
			// All three buttons cancel the wait through the same callback.
			Open(MiniGamePopupType.AlertWaitingForRematch, null, null, inOnCancel, inOnCancel, inOnCancel);
		}

		// HUD

		public static void Show321Countdown()
		{
			// Like any Open, this hides every other popup except the HUD close button and the
			// timer.
			Open(MiniGamePopupType.HUDCountdown321, null, null);
		}

		public static void Hide321Countdown()
		{
			// Hides the countdown only; popups that Show321Countdown hid are not shown again.
			Close(MiniGamePopupType.HUDCountdown321);
		}
	}
}
