/*
 * Holds the outcome of a PvP minigame until the player loads back into a non-minigame level, then
 * runs follow-ups suited to that outcome. SetPostPVPResult stores the result; the LevelLoaded
 * listener from Init starts a flow that waits for loading to end and half a second more, runs the
 * result's coroutine on GCR and clears the stored result so it runs once. Wins play a trophy
 * emote, losses and quits remove it, and losses and ties offer a popup toward the opponent. A
 * buddy-request handler sends guests to an account upsell and checks the buddy limit and the
 * opponent's name status before requesting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FENSANOR.NGUI;

public class PostPVPManager : SingletonManagerBase<PostPVPManager> {
	/// <summary>
	/// opponentInfo is looked up only when a name is given; when it stays null the popup is
	/// skipped.
	/// </summary>
	public class PostPVPResult {
		public enum PVPResult {
			WON,
			LOST,
			TIED,
			WON_BY_QUIT,
			QUIT
		}

		public UserInfo		opponentInfo;
		public string		miniGameID;
		public string		opponentName;
		public PVPResult	result;

		public PostPVPResult(string inMiniGameID, string inOpponentName, PVPResult inResult) {
			this.miniGameID = inMiniGameID;
			this.opponentName = inOpponentName;
			this.result = inResult;
			if (inOpponentName != null) {
				this.opponentInfo = UserInfo.GetByUserName(inOpponentName);
			}
		}

		/// <summary>
		/// WON and WON_BY_QUIT play the emote; LOST shows the popup and removes the emote; TIED
		/// shows only the popup; QUIT only removes the emote.
		/// </summary>
		public IEnumerator DoPostPVPActions() {
			switch (this.result) {
				case PVPResult.WON:
					yield return GCR.instance.StartCoroutine(this.ShowVictoryEmote());
					break;
				case PVPResult.LOST:
					ShowBuddyInvitePopup();
					yield return GCR.instance.StartCoroutine(this.RemoveVictoryEmote());
					break;
				case PVPResult.TIED:
					ShowBuddyInvitePopup();
					break;
				case PVPResult.WON_BY_QUIT:
					yield return GCR.instance.StartCoroutine(this.ShowVictoryEmote());
					break;
				case PVPResult.QUIT:
					yield return GCR.instance.StartCoroutine(this.RemoveVictoryEmote());
					break;
			}
		}

		// The post-PVP popup: a buddy request and/or a rematch invite to the opponent.
		private void ShowBuddyInvitePopup() {
			if (this.opponentInfo == null) {
				return;
			}
			// Copied into locals so the callback receives these values when the window opens.
			UserInfo opponent = this.opponentInfo;
			string miniGameID = this.miniGameID;
			AJPWWindowManager.QueuePopup(UIWindowId.PostPVP, null, null, null, new string[0]).OnOpenedEvent(w => (w as UI_Popup_PostPVP).Setup(opponent, miniGameID));
		}

		// Show the victory emote for the local user
		private IEnumerator ShowVictoryEmote() {
			// Wait till we know our avatar actually exists and is finished building, otherwise the emote won't be shown
			while (Avatar_Local.instance == null || Avatar_Local.instance.Mesh.finishedBuilding == false) {
				yield return null;
			}

			// Clear out the persistent emote we were using before.
			UserInfo.Me.User.CurrentAvInfo.persistentEmote = null;
			UserInfo.Me.User.CurrentAvInfo.persistentEmoteData = null;

			AvatarEmoteDef emoteDef = ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID("27865", true); //Trophy Dance
			if (emoteDef != null) {
				Avatar_Local.instance.Emote(emoteDef);
			}
		}

		// Remove the victory emote
		private IEnumerator RemoveVictoryEmote() {
			// Wait till we know our avatar actually exists and is finished building, otherwise the emote won't be shown
			while (Avatar_Local.instance == null || Avatar_Local.instance.Mesh.finishedBuilding == false) {
				yield return null;
			}

			// Hides only the emote ShowVictoryEmote plays, leaving any other persistent emote in
			// place.
			if (Avatar_Local.instance.info.persistentEmote == ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID("27865", true)) {
				Avatar_Local.instance.HidePersistentEmote();
				Avatar_Local.instance.info.persistentEmote = null;
			}
		}

	}

	/// <summary>
	/// Pending result; null means nothing waits for the next level load.
	/// </summary>
	private PostPVPResult					   _postPVPResult;
	/// <summary>
	/// Kept so OnUpsellWindowDownloaded can pass it to the window's setup.
	/// </summary>
	private UI_Window_Upsell.ECreateAccountFocus _createAccountfocus;

	public override void Init() {
		CoreMessageManager.AddListener("LevelLoaded", DoPostPVPActions);
	}

	public void SetPostPVPResult(string inMiniGameID, string inOpponentName, PostPVPResult.PVPResult inResult) {
		this._postPVPResult = new PostPVPResult(inMiniGameID, inOpponentName, inResult);
	}

	private void DoPostPVPActions(Message inMessage) {
		// Loading into a minigame leaves the result pending until a non-minigame level loads.
		if (this._postPVPResult != null && RoomManager.instance.CurrentLevelDef.levelType != ELevelType.MINIGAME) {
			GCR.instance.StartCoroutine(this.DoPostPVPActionsFlow());
		}
	}

	private IEnumerator DoPostPVPActionsFlow() {
		// Wait till the level finishes loading
		while (CoreLoadingManager.IsLoading) {
			yield return null;
		}

		// Wait a beat
		yield return new WaitForSeconds(0.5f);
		// Started on its own, not awaited; clearing the field right after keeps later level loads
		// from repeating the actions.
		GCR.instance.StartCoroutine(this._postPVPResult.DoPostPVPActions());
		this._postPVPResult = null;
	}

	private void OnBtnClicked_BuddyRequest(string inButton, UserInfo inOpponentInfo) {
		// Only "btn_yes" does anything; other buttons fall through.
		if (inButton == "btn_yes") {
			if (UserInfo.Me.IsGuest) {
				_createAccountfocus = UI_Window_Upsell.ECreateAccountFocus.BUDDIES_TREASUREHUNTS;
				GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_Upsell", OnUpsellWindowDownloaded));
			}
			else {
				// The buddy limit comes from a global setting, default 0; reaching it shows a
				// message instead.
				if (BuddyManager.instance.Buddies.Count >= GlobalChartData.GetIntWithDefID("17901", 0)) {
					AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("17902"));
					return;
				}
				if (inOpponentInfo.userNameStatus == UserNameStatus.NewJammer) {
					AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("21026"));
					return;
				}
				
				if (AnalyticsManager.instance != null) {
					var analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17474", true); //buddy_request_attempt
					AnalyticsManager.instance.AJEvent(analyticsDef);
				}

				BuddyXtHandler.RequestBuddyAdd(inOpponentInfo.GetUserName());
			}
		}
	}
	private void OnUpsellWindowDownloaded(AJPWWindow inWindow) {
		UI_Window_Upsell upsellWindow = inWindow as UI_Window_Upsell;
		if (upsellWindow != null) {
			// The upsell setup coroutine is started, then the window is queued by its name.
			GCR.instance.StartCoroutine(upsellWindow.Setup(UI_Window_Upsell.ETYPE.CREATEACCOUNT, _createAccountfocus));
		}
		AJPWWindowManager.QueuePopup(upsellWindow.name);
	}

}
