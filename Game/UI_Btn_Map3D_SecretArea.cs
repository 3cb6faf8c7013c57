/*
 * Map button for a gated secret area, driven by a LevelGate on the same object. On awake it looks
 * up the gate's first secret avatar, hides the button when that avatar has no definition, and
 * otherwise loads the avatar's icon once the avatar and image charts exist. A click loads the
 * gate's target level if the user owns any listed avatar; if not, it opens the required-avatar
 * popup set up with the gate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_Map3D_SecretArea : ManagedBehaviour
{
	LevelGate _parentGate;
	
	public UITexture avatarIcon;
	string _primaryID;
	AvatarDef _primaryDef;
	
	public override void MOnEnable ()
	{
		base.MOnEnable ();
	}

	
	public override void MOnDisable ()
	{
		base.MOnDisable ();
	}

	
	public override void MAwake ()
	{
		base.MAwake ();
		
		_parentGate = gameObject.GetComponent<LevelGate>();
		
		if (_parentGate != null)
		{
			
			// Only the first ID decides visibility and icon; the ownership check on click uses the
			// whole list.
			_primaryID = _parentGate.secretAvatarIds[0];
			
			_primaryDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(_primaryID);
			
			bool hasDef = _primaryDef != null;
			
			SharedUtils.SetActiveUI(gameObject, hasDef);
			
			if (hasDef)
			{
				SetIcon();
			}
		}
	}
	
	void SetIcon()
	{
		StartCoroutine(SetAvatarIcon());
	}
	
	IEnumerator SetAvatarIcon()
	{
		// Skips loading when the texture already holds an image.
		if (avatarIcon.mainTexture == null)
		{
			// Polls once per frame until both chart singletons exist.
			while (ChartDataObject<AvatarDef, AvatarChartData>.instance == null || ChartDataObject<ImageDef, ImageChartData>.instance == null)
			{
				yield return null;
			}
			
			if (_primaryDef == null)
			{
				SharedUtils.SetActiveUI(gameObject, false);
				yield break;
			}
			
			ImageDef imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(_primaryDef.iconDefID);
			
			if (imageDef == null)
			{
				yield break;
			}
			
			SharedUtils.SetIconUsingImageDef(imageDef, avatarIcon);
		}
	}
	
	public void BtnClicked()
	{
		bool isOwned = UserInfo.Me.HasAvatarOfAnyType(_parentGate.secretAvatarIds);
		
		if (isOwned)
		{
			GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel(_parentGate.toLevelID));
		}
		else
		{
			AJPWWindowManager.OpenWindow<UI_Popup_RequiredAvatar>("UI_Popup_RequiredAvatar", OnRequiredPopupDownloaded);
		}
	}
	void OnRequiredPopupDownloaded(FENSANOR.NGUI.AJPWWindow inWindow)
	{
		UI_Popup_RequiredAvatar window = inWindow as UI_Popup_RequiredAvatar;
		window.Setup(_parentGate);
	}
	
	/// <summary>
	/// Only the "btn_yes" message shows the loading indicator and opens the avatar creation window.
	/// </summary>
	void GotoAvatarStore(string inMessage)
	{
		if (inMessage == "btn_yes")
		{
			UI_HUD.instance.Loading (true);
			AJPWWindowManager.OpenWindow<UI_Window_AvatarCreate>("UI_Window_AvatarCreate", SetupAvatarCreate);
		}
	}
	
	/// <summary>
	/// Puts the creation window in purchase mode and fills it with the gate's secret avatars.
	/// </summary>
	void SetupAvatarCreate(FENSANOR.NGUI.AJPWWindow window)
	{
		if (UI_Window_AvatarCreate.instance != null)
		{
			List<AvatarDef> defs = new List<AvatarDef>();
			
			UI_Window_AvatarCreate.instance.selectionMode.mode = UI_Window_AvatarCreate.SelectionMode.Mode.Purchase;
			UI_Window_AvatarCreate.instance.ApplyModeBasedSettings();
			
			defs = ChartDataObject<AvatarDef, AvatarChartData>.GetDefsWithDefIDs(_parentGate.secretAvatarIds);
			
			UI_Window_AvatarCreate.instance.BuildButtons(defs);
		}
	}
}
