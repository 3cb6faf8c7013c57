/*
 * Popup that leads the player into one store. MAwake hides the salesman and chat bubble at zero
 * scale. OnOpenComplete or OnImageDownloaded activates them again. Setup must supply the StoreDef
 * before the shopping button does anything. Going shopping shows the HUD loading state, opens a
 * new 2D store with that def's skin, records in local save that the popup was shown, and closes.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class UI_Popup_TravelingSalesman : FENSANOR.NGUI.AJPWWindow
{
	public GameObject groupSalesman;
	public GameObject groupChatBubble;

	private string 			_popupSave = "TravelingSalesmanPopup";
	private StoreDef		_storeDef;


	public override void MAwake()
	{
		base.MAwake();

		// These groups are zero-scaled as well as hidden, and the later activation calls do not
		// restore their scale.
		groupSalesman.transform.localScale = CoreSharedUtils.Zero;
		groupChatBubble.transform.localScale = CoreSharedUtils.Zero;

		SharedUtils.SetActiveUI(groupSalesman, false);
		SharedUtils.SetActiveUI(groupChatBubble, false);
	}

	public void Setup(StoreDef inStoreDef)
	{
		_storeDef = inStoreDef;
	}

	protected override void OnOpenComplete()
	{
		base.OnOpenComplete();

		SharedUtils.SetActiveUI(groupSalesman, true);
		SharedUtils.SetActiveUI(groupChatBubble, true);
	}

	public void BtnClicked_GoShopping()
	{
		// Without a prior Setup the click is ignored and the popup stays open.
		if (_storeDef == null)
		{
			return;
		}

		UI_HUD.instance.Loading(true);

		StoreManager2D storeManager = null;
		storeManager = StoreManager2D.OpenNewStore(_storeDef.defID, StoreManager.GetStoreSkin(_storeDef.defID), null);

		// The shown flag is saved only when a store was created, but Close runs in both cases.
		if (storeManager != null)
		{
			storeManager.BtnClicked_Open();
			// store in local save that we have shown this popup
			CoreLocalSaveManager.instance.SetBool(_popupSave, true, true, true);
		}

		Close();
	}

	public void OnImageDownloaded()
	{
		SharedUtils.SetActiveUI(groupSalesman, true);
		SharedUtils.SetActiveUI(groupChatBubble, true);
	}
}
