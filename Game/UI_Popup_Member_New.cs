/*
 * Welcomes a new member with a table of membership benefits and pack buttons. The benefits are
 * spawned on every enable, and each frame the start and join buttons are hidden while the player
 * is in a pack. Joining opens the pack search window for any allegiance. Creating a pack sends
 * non-members to an upsell, picks a random allegiance in level "45959", and otherwise starts a
 * pack.
 */
using System;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_Member_New : UIPopup
{
	[Header("SHARED")]
	public GameObject groupLoading;
	public GameObject groupNotLoading;
	
	[Header("01")]
	public GameObject groupSection01;
	public UITable tableBenefits;
	public GameObject benefitObjectPrefab;

	public GameObject grpBtnStartPack;
	public GameObject grpBtnJoinPack;

	//=============ACTION=============//
	static Action<UI_Window_PackSearch> bun;

	//=============OVERRIDE=============//
	public override void MOnEnable()
	{
		base.MOnEnable();
		SharedUtils.SpawnMembershipBenefits(tableBenefits, benefitObjectPrefab, 90, true, null);
	}

	//=============MISC=============//
	void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
		SharedUtils.SetActiveUI(groupNotLoading, !inValue);
	}

	//=============MONOBEHAVIOUR=============//
	public override void MUpdate()
	{
		base.MUpdate();

		SharedUtils.SetActiveUI(grpBtnStartPack, !PackManager.inPack);
		SharedUtils.SetActiveUI(grpBtnJoinPack, !PackManager.inPack);
	}

	//=============BUTTONS=============//
	public void BtnClicked_JOinPack()
	{
		AJPWWindow searchWindow = AJPWWindowManager.GetWindow("UI_Window_PackSearch");

		// Opens a search window only when none exists or the existing one is neither open nor
		// opening, so a second one is never stacked. This popup closes in either case.
		if (searchWindow == null || !searchWindow.IsOpenOrOpening)
		{
			UI_HUD.instance.Loading(true);

			AJPWWindowManager.OpenWindow<UI_Window_PackSearch>
				(
					"UI_Window_PackSearch",
					(window) =>
					{
				        window.Setup(PackAlpha.ANY);
				    }
				);
        }

		Close(true, false);
	}

	public void BtnClicked_CreatePack()
	{
		if(UserInfo.Me.User.isMember == false)
		{
			PackUtils.ShowPackUpsell();
		}
		else if (SingletonManagerBase<RoomManager>.instance.CurrentLevelID == "45959")
		{
			// The int overload of Range excludes its upper bound, so this yields 0 to 4, which is
			// cast directly to PackAlpha. This popup stays open in this branch and in the upsell
			// branch.
			int random = UnityEngine.Random.Range(0, 5);
			PackUtils.SelectPackAllegiance((PackAlpha)(random));
		}
		else
		{
			PackUtils.StartPack();
			Close(true, false);
		}
	}

	public void BtnClicked_Close()
	{
		Close(true, false);
	}
}
