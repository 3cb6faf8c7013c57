/*
 * Shows one den in the den picker and switches to it on click. Setup creates an inventory icon,
 * marked active when it is the user's current den and new when the HUD lists it among new dens.
 * Clicking another den sends the current den state if a den manager exists, then requests the
 * change.
 */
using UnityEngine;
using FENSANOR.NGUI;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_DenSelectItem : ManagedBehaviour
{
	private DenRoomItemInfo _denRoomItemInfo;

	public UI_PageSystemItem pageSystemItem { get; private set; }

	public void Setup(PurchasedItemInfo inPurchasedItemInfo, UI_PageSystemItem inPageSystemItem)
	{
		// Any other PurchasedItemInfo type leaves this null, so no icon is made and clicks do
		// nothing.
		_denRoomItemInfo = inPurchasedItemInfo as DenRoomItemInfo;
		pageSystemItem = inPageSystemItem;
		if (_denRoomItemInfo != null)
		{
			bool inIsActive = _denRoomItemInfo.invId == UserInfo.Me.ActiveDenRoomInvId;
			UI_InventoryItem.Create(_denRoomItemInfo.def as PurchasableDef, UI_InventoryItem.Mode.Inventory, "-1", "-1", "-1", "-1", base.gameObject.transform, 0.85f, null, inIsActive, UI_HUD.instance.newDenInfos.Contains(_denRoomItemInfo));
		}
	}

	public void BtnClicked_DenSelectedItem()
	{
		if (_denRoomItemInfo != null && _denRoomItemInfo.invId != UserInfo.Me.ActiveDenRoomInvId)
		{
			if (DenItemManager.instance != null)
			{
				DenItemManager.instance.SendDenStateChange();
			}
			DenXtHandler.RequestChangeDen(_denRoomItemInfo.invId);
			SharedUtils.SetActiveUI(UI_ChatHistory.instance.chatHistory.panelChatHistoryPanel.gameObject, isActive: true);
			UI_InventoryItem componentInChildren = base.gameObject.GetComponentInChildren<UI_InventoryItem>();
			if ((bool)componentInChildren)
			{
				SharedUtils.SetActiveUI(componentInChildren.groupNewInventoryItem, isActive: false);
			}
		}
	}
}
