/*
 * Intro popup that sets user variable "20515" to 3 when opened. It reveals its done-loading group
 * once its loading group goes inactive, and it unloads the logo texture when destroyed.
 */
using FENSANOR.NGUI;
using UnityEngine;
public class UI_Popup_Lore_Introduction : UIPopup
{
	public UITexture textureLogo;
	public GameObject groupLoading;
	public GameObject groupDoneLoading;

	private bool _loading = true;

	//=============METHODS=============//
	protected override void OnOpen()
	{
		base.OnOpen();

		//set the tutorial event     
		UserInfo.Me.SetUserVar("20515", 3, true, false);
	}

	//=============MONOBEHAVIOUR=============//
	public override void MOnDestroy()
	{
		base.MOnDestroy();
		
		// The texture is unloaded from memory and the reference is then cleared, so the widget no
		// longer points at the unloaded asset.
		Resources.UnloadAsset(textureLogo.mainTexture);
		textureLogo.mainTexture = null;
	}

	public override void MUpdate()
	{
		base.MUpdate();

		// One-way latch: once the loading group has been inactive in any frame, _loading stays
		// false even if the group is shown again.
		if(!groupLoading.activeSelf && _loading)
		{
			_loading = false;
		}

		SharedUtils.SetActiveUI(groupDoneLoading, !_loading);
	}

	//=============BUTTONS=============//
	public void BtnClicked_Close()
	{
		Close();
	}

	protected override void OnClose()
	{
		base.OnClose();
	}
}
