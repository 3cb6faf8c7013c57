/*
 * Shows an incoming pack invitation that closes itself after ten seconds. OpenWindow loads the
 * bundled window and passes the invite message to Setup, which starts the countdown, shows loading
 * and asks PackManager for the pack's info. The info callback colours the widgets, sets the badge
 * and crest, and writes the invite text with the pack and sender names tinted. MUpdate counts the
 * timer down, and the view button opens the packs window.
 */
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_PackInvite : UIPopup
{
	//=============APWW=============//
	const string 				_windowId = "UI_Popup_PackInvite";

	[Header("_")]
	public UITexture			textureCrest;
	public UITexture			textureAllegianceBadge;
	public GameObject			groupLoading;
	public UILabel				labelInviteText;
	
	private float				_timer;
	private float				_timeToClose = 10f;

	//=============METHODS=============//
	public static void OpenWindow(PackInviteInfoMessage inMsg)
	{
		GCR.instance.StartCoroutine(
			AJPWWindowManager.OpenBundledWindow(
				_windowId,
				(window) =>
				{
					UI_Popup_PackInvite newWindow = window as UI_Popup_PackInvite;
					newWindow.Setup(inMsg);
				}));
	}

	public static void CloseWindow()
	{
		AJPWWindowManager.CloseWindow(_windowId);
	}

	private void Setup(PackInviteInfoMessage inMsg)
	{
		labelInviteText.text = string.Empty;

		// The countdown starts when Setup runs rather than when the info arrives, so a slow lookup
		// uses up part of the ten seconds.
		_timer = _timeToClose;

		Loading(true);
		SingletonManagerBase<PackManager>.instance.GetPackInfo(inMsg.info.packId,
		(PackInfo info) =>
		{
			PackUtils.SetChildAllegianceColorWidgets(gameObject, info.packAllegiance);
			PackUtils.SetAllegianceBadge(info.packAllegiance, textureAllegianceBadge);
			PackUtils.SetPackCrest(info.crestInfo, textureCrest);

			// A bracketed colour code opens a tint in the label and "[-]" ends it, so each name is
			// wrapped separately and the surrounding text keeps its own colour.
			string packColor = "[D4D4D4FF]";

			string packName = packColor + info.NameForDisplay + "[-]";
			string memberName = packColor + SharedUtils.GetDisplayUserName(inMsg.info.otherUsername, inMsg.info.otherUsernameStatus) + "[-]";
			labelInviteText.text = LocalizationChartData.Format("45626", packName, memberName);

			Loading(false);
		});
	}

	public void BtnClicked_View()
	{
		UI_Window_Packs.OpenWindow();
		CloseWindow();
	}

	//=============MONOBEHAV====================//
	public override void MUpdate()
	{
		base.MUpdate();

		// The timer only counts while positive, so CloseWindow fires once, when it first reaches
		// zero or below. Before Setup the timer is 0 and nothing happens.
		if (_timer > 0)
		{
			_timer -= Time.deltaTime;

			if (_timer <= 0)
			{
				CloseWindow();
			}
		}
	}

	//=============ANIMATION=============//
	protected override void OnOpen()
	{
		base.OnOpen();
	}

	protected override void OnClose()
	{
		base.OnClose();
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
	}

	//=============MISC=============//
	void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
	}
}
