/*
 * Shows the player's den rooms in a paged list and opens the den store or the recycle window.
 * Opening builds the list, closes chat history and listens for den buy and recycle messages, both
 * routed to one handler that rebuilds the list; closing clears the buttons, re-shows the chat
 * history panel, sends an inventory-menu message and removes the listeners. The build coroutine
 * orders the dens so the active den comes last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;

public class UI_Window_DenSelection : AJPWWindow
{
	public UI_PageSystem.PageSystemInfo pageSystemInfo = null;
	public UI_Btn_DenSelectItem btnDenSelectionPrefab = null;

	public GameObject groupRecycleButton;
	
	public GameObject groupInventoryCount;
	public UILabel labelInventoryCount;
	
	protected override void OnOpen()
	{
		base.OnOpen();		
		
		// The first build is started before the listeners are added below.
		BuildDenButtons();
		
		//Setup opening groups
		SharedUtils.SetActiveUI(groupRecycleButton, UserInfo.Me.User.denRooms.Count > 0);
	
		// Both message types reach the same handler through its ICurrencyMessage parameter.
		CoreMessageManager.AddListener<DenRoomRecycleMessage>("Network.drr", OnDenBuyOrRecycle);
		CoreMessageManager.AddListener<DenRoomBuyMessage>("Network.drb", OnDenBuyOrRecycle);

		if(UI_ChatHistory.instance != null)
		{
			UI_ChatHistory.instance.CloseChatHistory();
		}
	}
	
	protected override void OnClose()
	{
		base.OnClose();
			
		ClearButtons();	
		
		// Checks UI_ChatHistory.instance for null on close, as OnOpen does.
		if(UI_ChatHistory.instance != null)
		{
			SharedUtils.SetActiveUI(UI_ChatHistory.instance.chatHistory.panelChatHistoryPanel.gameObject, true);
		}
		

		// Sent on every close through the older object-array message call.
		CoreMessageManager.SendMessageOld("OnInventoryMenuOpened", new object[]{"message", "den"});
				
		CoreMessageManager.RemoveListener<DenRoomRecycleMessage>("Network.drr", OnDenBuyOrRecycle);
		CoreMessageManager.RemoveListener<DenRoomBuyMessage>("Network.drb", OnDenBuyOrRecycle);
	}

	void OnDenBuyOrRecycle(ICurrencyMessage inMsg)
	{
		BuildDenButtons();
	}
	
	void UpdateInventoryCount()
	{
		// Finds the label among the group's children, inactive ones included, when it was not
		// assigned.
		if(labelInventoryCount == null)
			labelInventoryCount = groupInventoryCount.GetComponentInChildren<UILabel>(true);
		
		labelInventoryCount.text = SharedUtils.GetInventoryCountString(SharedUtils.EInventoryType.DEN);
	}
	
	void ClearButtons()
	{
		pageSystemInfo.ClearAccessories();
	}
	
	System.Collections.IEnumerator BuildDenButtonsCoroutine()
	{
		// Waits until the window is active in the hierarchy, then one more frame, before clearing
		// and rebuilding.
		while (!gameObject.activeInHierarchy)
		{
			yield return null;
		}
		yield return null;
		
		ClearButtons();
		
		//Setup the den info
		List<DenRoomItemInfo> denRoomInfos = new List<DenRoomItemInfo>();	
		// Two passes put the active den last: for dens A (active), B, C the list becomes B, C, A.
		// If no den matches ActiveDenRoomInvId the list keeps the plain order.
		for(int i=0; i<UserInfo.Me.User.denRooms.Count; i++)
		{
			 DenRoomItemInfo denInfo = UserInfo.Me.User.denRooms[i];
			 
			 //Dont add the active Den again
			 if(denInfo.invId == UserInfo.Me.ActiveDenRoomInvId)
			 {
				 continue;
			 }
			 
			denRoomInfos.Add(denInfo);
		}
		
		//Add the active den
		for(int i=0; i<UserInfo.Me.User.denRooms.Count; i++)
		{
			 DenRoomItemInfo denInfo = UserInfo.Me.User.denRooms[i];
			 //Only add the active den
			 if(denInfo.invId != UserInfo.Me.ActiveDenRoomInvId)
			 {
				continue;
			 }
			
			denRoomInfos.Add(denInfo);
		}
				
		//Make sure search panel is visible
		if(pageSystemInfo.uiBtnInventorySearch != null)
		{
			pageSystemInfo.uiBtnInventorySearch.External_ShowAll(true);
		}
		
		//Create our page system
		UI_PageSystem.PageSystemInfo.CreatePageSystem<DenRoomItemInfo>(pageSystemInfo, denRoomInfos, btnDenSelectionPrefab.gameObject, true);
		
		UpdateInventoryCount();
	}
	
	void BuildDenButtons()
	{
		StartCoroutine(BuildDenButtonsCoroutine());
	}
	
	public void BtnClicked_Close()
	{
		Close();
	}

	public void BtnClicked_VisitDenStore()
	{
		StartCoroutine(OpenDenStore());
	}	
	
	System.Collections.IEnumerator OpenDenStore()
	{
		//Wait for shop
		while (UI_Shop.instance != null)
		{
			yield return null;
		}
		
		
		AJPWWindowManager.OpenWindow<UI_Shop>("UI_Window_Shop", StoreOpened);
		
		//Clear Search
		if (pageSystemInfo != null && pageSystemInfo.uiBtnInventorySearch != null)
		{
			// The search is cleared right after the open request, not after the shop has opened.
			pageSystemInfo.uiBtnInventorySearch.BtnClicked_ClearSearch();
		}
	}
	
	/// <summary>
	/// Looks up each store accessory ID as a den def, skips IDs with no def, and opens the shop
	/// only when at least one def was found.
	/// </summary>
	void StoreOpened(AJPWWindow inWindow)
	{
		List<PurchasableDef> petList = new List<PurchasableDef>();
		List<string> defList = StoreManager.GetAccessories("20366", StoreManager.EStoreType.DEN);
		for (int i = 0; i < defList.Count; i++)
		{
			string currentDef = defList[i];
			PurchasableDef pDef = ChartDataObject<DenDef,DenChartData>.GetDefWithDefID(currentDef, true);
			if (pDef != null)
				petList.Add(pDef);
		}
		
		if(petList.Count > 0)
		{
			UI_Shop.Open (petList, "20366", UI_Shop.EStoreSkin.GEM);
		}
	}
	
	public void BtnClicked_OpenIAP()
	{
	}
	
	public void BtnClicked_RecycleDen()
	{
		GCR.instance.StartCoroutine(OpenRecycleWindow(UI_Window_RecycleItem.ERecycleType.DEN));
	}
	
	/// <summary>
	/// Order matters: the den state is sent first and a frame's worth of time passes before the
	/// recycle window opens; the den item is reset only once the window's instance exists, just
	/// before Setup.
	/// </summary>
	IEnumerator OpenRecycleWindow(UI_Window_RecycleItem.ERecycleType inType)
	{
		SendDenStateChange();
		yield return GCR.instance.StartCoroutine(UpdateServer());		
		
		//Open Window
		AJPWWindowManager.OpenWindow<UI_Window_RecycleItem>("UI_Window_RecycleItem");    
		
		//wait for window to open
		while (UI_Window_RecycleItem.instance == null)
		{
			yield return null;
		}
		
		DenItemManager.ResetDenItem();
		UI_Window_RecycleItem.instance.Setup(inType);
		
		if (pageSystemInfo != null && pageSystemInfo.uiBtnInventorySearch != null)
		{
			
			pageSystemInfo.uiBtnInventorySearch.BtnClicked_ClearSearch();
		}
	}
	
	private void SendDenStateChange()
	{
		if (SingletonManagerBase<DenItemManager>.instance != null)
		{
			SingletonManagerBase<DenItemManager>.instance.SendDenStateChange();
		}
	}
	
	IEnumerator UpdateServer()
	{
		// Waits for the length of the last frame, roughly one frame.
		yield return new WaitForSeconds(Time.deltaTime);
	}
}
