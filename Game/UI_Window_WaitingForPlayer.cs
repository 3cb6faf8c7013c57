/*
 * Shows who the player is waiting on after sending a PvP minigame invite. It closes when the match
 * starts, the invite fails or the player cancels. Setup registers listeners for two network
 * messages, and HandleClose removes both before closing; the cancel button, the start message and
 * both failure popups all close through HandleClose.
 */
using System.Text;
using UnityEngine;

/* using declarations */
using FENSANOR.NGUI;
/* member declarations */

public class UI_Window_WaitingForPlayer : AJPWWindow
{
	public UILabel labelWaitingFor;

    private MiniGameDef def;

#region UI_Window_WaitingForPlayer

	/// <summary>
	/// Setup
	/// </summary>
    public void Setup(MiniGameDef inDef, UserInfo inUser)
    {
		CoreMessageManager.AddListener("Nework.mpic", OnPvpCancel); // Message something went wrong with the invitation
		CoreMessageManager.AddListener("Network.ms", OnPvpStart);	// Message PVP is starting
		def = inDef;

		string str = LocalizationChartData.GetString("19022");
		string final = string.Format(str, inUser.GetUserName(true));
		labelWaitingFor.text = final;
    }

	/// <summary>
	/// Handles the close.
	/// </summary>
	public void HandleClose()
	{
		CoreMessageManager.RemoveListener("Network.ms", OnPvpStart);
		// These names must match the ones given to AddListener in Setup exactly, or the listener
		// stays registered.
		CoreMessageManager.RemoveListener("Nework.mpic", OnPvpCancel);

		Close();
	}

	/// <summary>
	/// Buttons clicked
	/// </summary>
	public void BtnClicked_Cancel()
	{
		MinigameXtHandler.sendMinigamePvpInviteCancel(def.defID);
		HandleClose();
	}

	private void OnPvpStart(Message inMessage)
	{
		HandleClose();
	}

	private void OnPvpCancel(Message inMessage)
	{
		string reason = inMessage.GetParam<string>("message");

		// Reason "2" gets its own popup text, and any other value, null included, takes the
		// default; both popups close the window from their callback.
		switch (reason)
		{
		case "2":

			AJPWWindowManager.QueuePopupOK(
				LocalizationChartData.GetString("21559"),
				string.Empty,

				(string button) => {
					HandleClose();
				});

			break;

		default:

			AJPWWindowManager.QueuePopupOK(
				LocalizationChartData.GetString("19731"),
				string.Empty,

				(string button) => {
					HandleClose();
				});

			break;
		}
	}

#endregion
}
