/*
 * One slot in a trade window page, showing either a traded item or an empty placeholder. Setup
 * stores the slot's purchase info, page item and index, and applies the mode, which sets the
 * button and the close icon. It then sends clicks to the trade window's OnItemSelected and assigns
 * the item built from the purchase info. SetAssigned looks up the item's definition in the chart
 * that matches its type, replaces the inventory-item visual, and shows the assigned or unassigned
 * group. BtnClicked_Item may show a popup instead of calling the listener. MAwake caches the
 * UIButton that the mode setter relies on; before that, button handling is skipped.
 */
using UnityEngine;
using System;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Trade_Item : ManagedBehaviour{
	private UIButton _button;
	public UISprite				spriteCloseIcon					= null;
	public GameObject 			groupAssigned					= null;
	public GameObject			groupUnasssigned				= null;
	
	private Mode 				_mode							= Mode.None; 	// Mode trade item is in
	private UI_InventoryItem 	_invItem 						= null;
	public float				inventoryItemScale				= 0.5f;

	private Action<UI_Trade_Item> _onClickEvent;

	public int index {
		get;
		private set;
	}

	public UI_PageSystemItem pageSystemItem { 
		get;
		private set;
	}

	public PurchasedItemInfo purchasedItemInfo {
		get;
		set;
	}

	public TradeItem item {
		get;
		private set;
	}

	public PurchasableDef def {
		get;
		private set;
	}

	// Did you artisticly assign it?
	public bool assigned {
		get {return item != null;}
	}

	/// <summary>
	/// Each SetMode helper is told whether its own mode is the active one, so setting a mode also
	/// undoes the others. For example, setting Edit re-enables the button and shows the close icon.
	/// </summary>
	public Mode mode { 
		get {return _mode;}
		set {
			_mode = value;
			SetModeNoButton(_mode == Mode.NoButton);
			SetModeRequest(_mode == Mode.Request);
			SetModeEdit(_mode == Mode.Edit);
		}
	}
	
	public enum Mode
	{
		None,
		NoButton,
		Request,
		Edit,
	}


	public void Setup(PurchasedItemInfo inPurchasedItemInfo, int inIdx, UI_PageSystemItem inPageSystemItem, Mode inMode)
	{
		purchasedItemInfo = inPurchasedItemInfo;
		pageSystemItem = inPageSystemItem;
		// The mode must be set before SetAssigned, because the unassigned group is shown only in
		// Request mode.
		mode = inMode;
		index = inIdx;

		var window = inPageSystemItem.pageSystemPage.pageSystemInfo.tradeWindow;
		SetListener(window.OnItemSelected);

		SetAssigned(TradeItem.CreateFromInfo(inPurchasedItemInfo));
	}

	public override void MAwake()
	{
		base.MAwake();
		_button = GetComponent<UIButton>();
	}

	private void SetModeNoButton(bool inNoButton)
	{
		if (_button)
		{
			// The component is toggled only when isEnabled disagrees with the requested no-button
			// state.
			if (_button.isEnabled && inNoButton)
				_button.enabled = false;
			else if (!_button.isEnabled && !inNoButton)
				_button.enabled = true;
		}
	}

	private void SetModeRequest(bool inRequest)
	{
	}

	private void SetModeEdit(bool inEdit)
	{
		SharedUtils.SetActiveUI(spriteCloseIcon.gameObject, inEdit);
	}
	
	public void SetListener(Action<UI_Trade_Item> onClick)
	{
		_onClickEvent = onClick;
	}

	/// <summary>
	/// Untradeable items show a notice and stop here, before any server check; an empty slot has
	/// no def and skips this check.
	/// </summary>
	public void BtnClicked_Item()
	{
		if (def != null && !def.canTrade)
		{
			AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("26657"), LocalizationChartData.GetString("17640"));
			return;
		}

		// When the buddy card is open for someone on another server, a yes/no prompt replaces the
		// listener call.
		if (UI_BuddyCard.instance != null && UI_BuddyCard.instance.IsOnMyServer == false)
		{
			string body = LocalizationChartData.GetString("21558");
			string title = LocalizationChartData.GetString("17640");

			string actiondefid = LocalizationChartData.GetString("21560");
			string cancel = LocalizationChartData.GetString("21561");

			AJPWWindowManager.QueuePopupYesNo(body, title, TradeNotMyServer, actiondefid, cancel);
		}
		else
		{
			if (_onClickEvent != null)
				_onClickEvent(this);
		}
	}

	void TradeNotMyServer(string inButton)
	{
		// Only the yes button joins the room. Any other button just closes the prompt.
		if (inButton == "btn_yes")
		{
			UI_BuddyCard.instance.BtnClicked_JoinRoom();
		}
	}
	
	public void SetUnassigned()
	{
		SetAssigned(null);
	}
	
	/// <summary>
	/// Passing null clears the slot, its def and the created inventory item; any previous inventory
	/// item is destroyed before a new one is created.
	/// </summary>
	public void SetAssigned(TradeItem inTradeItem)
	{
		item = inTradeItem;
		if (_invItem != null)
		{
			Destroy(_invItem.gameObject);
			_invItem = null;
		}
		if (assigned)
		{
			// For a type outside these four, def keeps whatever value it held before.
			if (inTradeItem.type == TradeItemType.AvatarAccessory)
				def = AvatarAccessoryChartData.GetDefWithDefID(inTradeItem.defId);
			else if (inTradeItem.type == TradeItemType.DenAccessory)
				def = DenAccessoryChartData.GetDefWithDefID(inTradeItem.defId);
			else if (inTradeItem.type == TradeItemType.DenAudio)
				def = DenAudioChartData.GetDefWithDefID(inTradeItem.defId);
			else if (inTradeItem.type == TradeItemType.PetAccessory)
				def = PetAccessoryChartData.GetDefWithDefID(inTradeItem.defId);
			
			// Create inventory item
			_invItem = UI_InventoryItem.Create(def, UI_InventoryItem.Mode.Trade, inTradeItem.color1DefID, inTradeItem.color2DefID, inTradeItem.color3DefID, inTradeItem.color4DefID, transform, inventoryItemScale);
			_invItem.SetWidgetSize();
		}
		else
			def = null;
		
		SharedUtils.SetActiveUI(groupAssigned, assigned);
		// An empty slot shows the unassigned placeholder only in Request mode. In the other modes
		// it shows neither group.
		SharedUtils.SetActiveUI(groupUnasssigned, !assigned && mode == Mode.Request);
	}


}
