/*
 * Drives the jag inbox window: it builds one list item per jag from JagManager's list, keeps the
 * items sorted by object name, and shows the selected one in a message pane. OnOpen registers four
 * message listeners and requests the jag list, and OnClose removes them, so pushes, updates and
 * deletions are handled only between those two calls. Selection goes through the selectedInboxItem
 * setter and UpdateMessage, which loads the card and stamp textures and, for buddy requests, a
 * spinning avatar preview. Single and bulk deletion share _toDelete; both only send IDs to the
 * server, and items are removed when the delete message comes back.
 */
using FENSANOR.NGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_Inbox : AJPWWindow
{
	/// <summary>
	/// Set in OnOpen and cleared in OnClose and MOnDestroy, so it is null whenever the window is
	/// closed.
	/// </summary>
	public static UI_Inbox instance = null;
	
	//Inbox
	public UIGrid inboxGrid;
	/// <summary>
	/// Cloned once per jag by CreateInboxItem; the template itself is never added to
	/// _inboxItemList.
	/// </summary>
	public UI_Inbox_Item inboxItemTemplate;
	public UIScrollView inboxScroll;

	//Message Window
	public UILabel userNameLabel;
	public UILabel messageTextLabel;
	public GameObject groupYesNoButtons;
	public GameObject groupNotYesNo;

	//Buddy Request Jag
	public UITexture renderTexture;
	public UILabel labelBuddyRequestFrom;

	//Normal Jag
	public UITexture backgroundTexture;
	public UITexture stampTexture;
	private delegate void OnBGImageLoaded(UI_Inbox_Item inInboxItem);
	private delegate void OnStampImageLoaded(UI_Inbox_Item inIboxItem);

	//Loading Icons
	public GameObject loadingInboxGroup;
	public GameObject loadingMessageGroup;
	public GameObject messageWindow;

	public GameObject groupTrashButton_Inbox;

	//Message Different Styles
	public UIButton buttonReport;
	public UIButton buttonReply;
	public UIButton buttonFrom;

	//Texture Browser
	public UI_SpinWithMouse spinScript;
	public UI_SpinWithMouse spinScriptPet;

	/// <summary>
	/// Filled by the LoadIcons coroutine started in OnOpen, so each stays null until its load
	/// finishes, and is null again after MOnDestroy.
	/// </summary>
	public Texture2D nonBuddyIcon {get;private set;}
	public Texture2D buddyIcon {get;private set;}
	public Texture2D buddyRequestIcon {get;private set;}

	//New Inbox
	public UILabel labelBuddyRequest;
	public UILabel labelInboxInventory;
	public GameObject groupInboxEmpty;
	public List<UIButton>trashButtons;
	/// <summary>
	/// Items in display order, sorted by GameObject name after every fill or push; index 0 is what
	/// MarkFirstSelected picks.
	/// </summary>
	private List<UI_Inbox_Item> _inboxItemList = new List<UI_Inbox_Item>();
	/// <summary>
	/// Items marked for deletion, by bulk selection or the single delete button; entries leave when
	/// a delete message confirms them, when bulk mode is entered, or when the inbox is cleared.
	/// </summary>
	private List<UI_Inbox_Item> _toDelete = new List<UI_Inbox_Item>();
	public GameObject groupInboxButtonsReg;
	public GameObject[] groupInboxButtonsBulkDelete;
	public GameObject groupBulkDeleteMessage;
	public UI_Btn_Master btnMasterSelectAll;
	public UI_Btn_Master btnMasterBulkDelete;

	public CoreAudioSource jagInboxOpenSound;

	/// <summary>
	/// Sender of the message on screen, looked up in UpdateMessageCoroutine and used by Reply,
	/// Report and the buddy preview.
	/// </summary>
	private UserInfo userInfo;

	/// <summary>
	/// While true, the message pane stays hidden and server deletions move the selection without
	/// highlighting or showing it.
	/// </summary>
	private bool _bulkDeleteMode;
	public bool BulkDeleteMode
	{
		get
		{
			return _bulkDeleteMode;
		}
	}


	/// <summary>
	/// Loads the three icons one after another through the object cache, run on the GCR coroutine
	/// host; a missing image definition leaves that icon null. myTex is reset before each load so a
	/// skipped load cannot reuse the previous icon.
	/// </summary>
	private IEnumerator LoadIcons()
	{
		Texture2D myTex = null;

		var textureDef = ImageDef.GetDefWithDefID("18989");
		if(textureDef != null)
		{
			yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(textureDef.bundleID, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, (loadedTexture) => myTex = loadedTexture));
		}
		nonBuddyIcon = myTex;

		myTex = null;
		textureDef = ImageDef.GetDefWithDefID("18991");
		if(textureDef != null)
		{
			yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(textureDef.bundleID, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, (loadedTexture) => myTex = loadedTexture));
		}
		buddyIcon = myTex;

		myTex = null;
		textureDef = ImageDef.GetDefWithDefID("18990");
		if(textureDef != null)
		{
			yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(textureDef.bundleID, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, (loadedTexture) => myTex = loadedTexture));
		}
		buddyRequestIcon = myTex;

	}
	
	
	/// <summary>
	/// Runs every update: the trash group needs at least one item, the empty notice shows only with
	/// zero items outside bulk mode, and the bulk notice follows the mode.
	/// </summary>
	public override void MUpdate() 
	{
		base.MUpdate();

		SharedUtils.SetActiveUI(groupTrashButton_Inbox, _inboxItemList.Count > 0);
		SharedUtils.SetActiveUI(groupInboxEmpty, _inboxItemList.Count == 0 && !_bulkDeleteMode);
		SharedUtils.SetActiveUI(groupBulkDeleteMessage, _bulkDeleteMode);
	}

	
	public override void MStart()
	{
		base.MStart();
		
		// Culling while dragging skips off-screen items during scrolling; the grid may carry no
		// panel, hence the null check.
		UIPanel panel = inboxGrid.GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.cullWhileDragging = true;
		}
	}

	[HideInInspector]
	public UI_Inbox_Item selectedInboxItem
	{
		get
		{
			return _selectedInboxItem;

		}

		set
		{
			_selectedInboxItem = value;
			
			//disable jag recycle button only for selected jag so the recycle button doesn't toggle selected jag
			DisableJagRecycleButtons(!_toDelete.Contains(value));
		}
	}

	private UI_Inbox_Item _selectedInboxItem;
	
	//Inbox Loading Stuff
	
	private ICollection<JagInfo> _jagList;
	
	/// <summary>
	/// Selects and shows item 0, or clears the pane when the list is empty; assigning through the
	/// property keeps the trash buttons in step.
	/// </summary>
	private void MarkFirstSelected()
	{
		if (_inboxItemList.Count > 0)
		{
			selectedInboxItem = _inboxItemList[0];
			if (selectedInboxItem != null)
			{
				selectedInboxItem.MarkSelected();
			}
			UpdateMessage(selectedInboxItem);
		}
		else
		{
			ClearMessageWindow();
		}
	}
	
	/// <summary>
	/// The loading indicator shows first; if a list was requested before, the cached list fills the
	/// grid at once, and a new request is sent every time so OnJagListUpdated refills it when the
	/// reply arrives.
	/// </summary>
	protected override void OnOpen()
	{
		base.OnOpen();
		
		LoadingInbox(true);

		StartCoroutine(LoadIcons());
		
		if (JagXtHandler.HasRequestedJagList)
		{
			FillInbox();
		}
		
		JagXtHandler.RequestJagList();
		
		//Add Message Listeners
		CoreMessageManager.AddListener<JagListUpdatedMessage>("OnJagListUpdated", OnJagListUpdated);
		CoreMessageManager.AddListener<JagDeleteMessage>("OnJagDelete", OnJagDelete);
		CoreMessageManager.AddListener<JagPushXtMessage>("Network.ep", OnJagPush);
		CoreMessageManager.AddListener<JagUpdateXtMessage>("Network.eu", OnJagUpdate);

		instance = this;
		UI_HUD.instance.TweenOut();
		
		if (UI_DenCustomize.instance != null)
		{
			UI_DenCustomize.instance.TweenOut();
		}

		UI_HUD.instance.Loading(false);

		// Every grid reposition resets the scroll view to its start; OnClose removes this handler
		// again.
		inboxGrid.onReposition += OnGridReposition;
	}

	/// <summary>
	/// Reverses OnOpen and also removes any buddy card player left by a buddy-request preview.
	/// ClearMessageWindow resets the current ID to -1, so reopening reloads the message even for
	/// the same jag.
	/// </summary>
	protected override void OnClose()
	{
		base.OnClose();

		//Remove Event Listeners When Window Closes to Avoid Memory/Event Leaks
		CoreMessageManager.RemoveListener<JagListUpdatedMessage>("OnJagListUpdated", OnJagListUpdated);
		CoreMessageManager.RemoveListener<JagDeleteMessage>("OnJagDelete", OnJagDelete);
		CoreMessageManager.RemoveListener<JagPushXtMessage>("Network.ep", OnJagPush);		
		CoreMessageManager.RemoveListener<JagUpdateXtMessage>("Network.eu", OnJagUpdate);

		instance = null;
		UI_HUD.instance.TweenIn();
		
		if (UI_DenCustomize.instance != null)
		{
			UI_DenCustomize.instance.TweenIn();
		}
		
		if (UI_BuddyViewer.instance != null)
		{
			UI_BuddyViewer.instance.DestroyBuddyCardPlayer();
		}	
		
		if (UI_HUD.instance != null)
		{
			UI_HUD.instance.UpdateUnreadJags();
		}	
		
		inboxGrid.onReposition -= OnGridReposition;

		ClearMessageWindow();		
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		
		// clean up memory while in instance context
		instance = null;
		nonBuddyIcon = null;
		buddyIcon = null;
		buddyRequestIcon = null;
	}
		
	private void CreateInboxItem(Transform parent, JagInfo jagInfo)
	{
		// Setup parents the clone, links it to the scroll view and passes this window so the item
		// can reach it.
		var item = Instantiate(inboxItemTemplate) as UI_Inbox_Item;
		item.Setup(parent, inboxScroll, jagInfo, this);

		_inboxItemList.Add(item);
	}	
	
	/// <summary>
	/// The new jag is appended and the whole list resorted by name, so its place follows its name,
	/// not arrival order. It is selected only when it is the sole item; otherwise the current
	/// selection stays.
	/// </summary>
	private void OnJagPush(JagPushXtMessage inMessage)
	{
		CreateInboxItem(inboxGrid.transform, inMessage.Jag);	
		
		_inboxItemList.Sort((l, r) => l.name.CompareTo(r.name));
		inboxGrid.Reposition();
		
		UpdateInventoryCount();
		
		if (_inboxItemList.Count == 1)
		{
			MarkFirstSelected();
		}
	}
	
	private void OnJagDelete(JagDeleteMessage inMessage)
	{
		// The old index is kept so the selection stays near its place: with [A,B,C] and B
		// selected, deleting B gives index 1, now C; with C selected and deleted, Min(2,1) picks
		// B.
		int selectedIndex = _inboxItemList.IndexOf(selectedInboxItem);
		
        for (int i = 0; i < inMessage.DeletedMessageIDs.Length; i++)         
		{
            // Items are matched by MessageID; each ID removes one item from both lists and
            // destroys its GameObject.
            var itemToDelete = _inboxItemList.Find((item) => item.jagInfo.MessageID == inMessage.DeletedMessageIDs[i]); 
			_inboxItemList.Remove(itemToDelete);
			_toDelete.Remove(itemToDelete);	// in case is already selected to delete in bulk deletion mode
			Destroy(itemToDelete.gameObject);
        }				
		
		if (_inboxItemList.Count == 0)
		{
			selectedInboxItem = null;
		}
		else
		{
			selectedInboxItem = _inboxItemList[Mathf.Min(selectedIndex, (_inboxItemList.Count - 1))];
		}
		
		// In bulk mode the new selection is neither highlighted nor shown, since the pane is
		// closed there.
		if (!_bulkDeleteMode)
		{
			if (selectedInboxItem != null)
			{
				selectedInboxItem.MarkSelected();
				UpdateMessage(selectedInboxItem);
			}
			else
			{
				ClearMessageWindow();
			}			
		}
		
		// The NGUI flag lays out the remaining items on the grid's next update rather than at
		// once.
		inboxGrid.repositionNow = true;
		
		UpdateInventoryCount();				
	}
	
	/// <summary>
	/// Only the preview text changes, plus the pane text when this jag is the one on screen; the
	/// item keeps its sort place.
	/// </summary>
	private void OnJagUpdate(JagUpdateXtMessage inMessage)
	{
		UpdateInventoryCount();
		
		UI_Inbox_Item updatedJagItem = _inboxItemList.Find((i) => i.jagInfo.MessageID == inMessage.MessageID);
		if (updatedJagItem != null)
		{
			updatedJagItem.labelMessagePreview.text = inMessage.NewMessage;
			
			if (_currMessageID == inMessage.MessageID)
			{
				messageTextLabel.text = inMessage.NewMessage;
			}
		}
	}
	
	private void OnJagListUpdated(JagListUpdatedMessage inMessage)
	{
		FillInbox();
	}
	
	/// <summary>
	/// Rebuilds the list from JagManager's current list: old items are destroyed and pending marks
	/// dropped, then one item per jag is created, sorted, and item 0 selected. The open sound plays
	/// only for a non-empty list.
	/// </summary>
	private void FillInbox()
	{
		ClearInbox();
		inboxScroll.ResetPosition();
		
		_jagList = JagManager.instance.JagList;
	
		foreach(JagInfo jagInfo in _jagList)
		{
			CreateInboxItem(inboxGrid.transform, jagInfo);
		}
		
		if (_jagList.Count > 0)
		{
			CoreAudioManager.PlayUISound(jagInboxOpenSound);
		}
		
		_inboxItemList.Sort((l, r) => l.name.CompareTo(r.name));

		MarkFirstSelected();
		
		LoadingInbox(false);
		
		UpdateInventoryCount();
		
		inboxGrid.repositionNow = true;
	}
	
	private void OnGridReposition ()
	{
		inboxScroll.ResetPosition();
	}
	
	/// <summary>
	/// _toDelete is cleared too, because its entries point at the items just destroyed.
	/// </summary>
	private void ClearInbox()
	{
		for (int i = 0; i < _inboxItemList.Count; i++) 
		{
			Destroy(_inboxItemList[i].gameObject);
		}
		_inboxItemList.Clear();
		_toDelete.Clear();
	}
	
	//Message Window
	
	public void UpdateMessage(UI_Inbox_Item inJag)
	{
		// Runs as a coroutine because a buddy request waits for the sender's avatar info before
		// finishing.
		StartCoroutine(UpdateMessageCoroutine(inJag));
	}
	
	/// <summary>
	/// Identify the message on screen; empty and -1 mean none, which BtnClicked_Yes and
	/// BtnClicked_No check before acting.
	/// </summary>
	private string _currMessageSenderUserName = string.Empty;
	private int _currMessageID = -1;
	/// <summary>
	/// Stops at once on null input, and does nothing when the same message ID is already on screen,
	/// so clicking the shown item again does not reload textures.
	/// </summary>
	private IEnumerator UpdateMessageCoroutine(UI_Inbox_Item inJag)
	{
		if (inJag == null || inJag.jagInfo == null)
		{
			yield break;
		}
		
		if (_currMessageID != inJag.jagInfo.MessageID)
		{
			bool isBuddyRequest = inJag.jagInfo.Type == JagInfo.JagMessageType.BUDDY;
			bool isFromAJHQ = inJag.jagInfo.Type == JagInfo.JagMessageType.AJHQ;

			// OnTextureDownloaded hides this indicator as soon as any one texture callback fires.
			LoadingMessage(true);
			
			SharedUtils.SetActiveUI(messageWindow, true);
			
			// Old textures are cleared so the previous card does not show while the new one loads.
			backgroundTexture.mainTexture = null;
			stampTexture.mainTexture = null;

			userInfo = UserInfo.GetByUserName(inJag.jagInfo.SenderUserName);
			userNameLabel.text = userInfo.GetUserName(true);
			SharedUtils.SetActiveUI(messageTextLabel.gameObject, !isBuddyRequest && !isFromAJHQ);
			messageTextLabel.text = BubbleChat.Jag.GetString(inJag.jagInfo.MessageText);
			buttonReport.isEnabled = !isFromAJHQ;
			buttonReply.isEnabled = !isFromAJHQ;
			buttonFrom.isEnabled = !isFromAJHQ;

			_currMessageSenderUserName = inJag.jagInfo.SenderUserName;
			// Stored before any yield, so a later selection overwrites them and the avatar reply
			// is matched against the newest sender.
			_currMessageID = inJag.jagInfo.MessageID;
			
			SharedUtils.SetActiveUI(groupYesNoButtons, isBuddyRequest);
			SharedUtils.SetActiveUI(groupNotYesNo, !isBuddyRequest);			
	
			if (isBuddyRequest)
			{
				//Request From Buddy
				
				OnBuddyRequestJagSelected();		
				
				labelBuddyRequest.text = LocalizationChartData.GetString("22090");//"wants to be your Buddy.";
				labelBuddyRequestFrom.text = userInfo.GetUserName(true);
				
				// Waits one frame at a time with no limit; the pet check and background load run
				// only once the avatar info exists.
				while (userInfo.CurrentAvInfo == null)
				{
					yield return null;
				}
				bool hasActivePet = (userInfo.CurrentPetInfo != null);				
				SharedUtils.SetActiveUI(spinScriptPet.gameObject, hasActivePet);
				
				SharedUtils.SetIconUsingImageDefID("26392", backgroundTexture, 
					SharedUtils.EImageQuality.DeviceHigh, OnTextureDownloaded, false, true, true);
			}
			else
			{
				//Regular Jag 
			    SharedUtils.SetIconUsingImageDefID(inJag.jagInfo.CardImageDefId, backgroundTexture, 
								SharedUtils.EImageQuality.DeviceHigh, OnTextureDownloaded, 
								false, true, true);
			}
			
			// The stamp loads for both kinds of jag and is sized to its texture's pixels once
			// downloaded.
			SharedUtils.SetIconUsingImageDefID(inJag.jagInfo.StampImageDefId, stampTexture, 
				SharedUtils.EImageQuality.DeviceHigh, 
				delegate(Texture2D inTexture) { 
							OnTextureDownloaded(inTexture); 
							stampTexture.MakePixelPerfect();
						}, 
				false, true, false);
			
		}
	}
	
	private void OnTextureDownloaded(Texture2D inTexture)
	{
		LoadingMessage(false);
	}
	
	/// <summary>
	/// Points the render texture and both spin controls at the buddy viewer's card objects, removes
	/// the previous card player, then shows the sender's avatar: directly when cached info has
	/// data, otherwise after a server request.
	/// </summary>
	private void OnBuddyRequestJagSelected()
	{
		renderTexture.mainTexture = UI_BuddyViewer.instance.renderTextureBuddyCard;
		spinScript.target = UI_BuddyViewer.instance.buddyCardParent;
		spinScriptPet.target = UI_AvatarViewer.instance.petParentCard;

		UI_BuddyViewer.instance.DestroyBuddyCardPlayer();

		// Falls back to the stored sender name when no user has been looked up.
		if (userInfo == null)
		{
			userInfo = UserInfo.GetByUserName(_currMessageSenderUserName);
		}

		ActorInfo avInfo = null;
		if (userInfo != null)
		{
			avInfo = userInfo.CurrentAvInfo;
		}
		
		if (avInfo == null || !avInfo.HasData)
		{
			AvatarXtHandler.RequestAvatarGet(_currMessageSenderUserName);
			// Declared before it is assigned so the lambda can unregister itself; replies for
			// other users are ignored and the listener stays until the matching one arrives.
			Action<AvatarGetMessage> callback = null;
			callback = (AvatarGetMessage inMessage) =>
			{
				if (inMessage.AvatarInfo.userName == _currMessageSenderUserName)
				{
					avInfo = inMessage.AvatarInfo;
					_currMessageSenderUserName = userInfo.GetUserName();
					userNameLabel.text = userInfo.GetUserName(true);
					selectedInboxItem.jagInfo.SenderUserName = userInfo.GetUserName();
					selectedInboxItem.jagInfo.UserNameStatus = userInfo.userNameStatus;
					selectedInboxItem.labelMessageFrom.text = userInfo.GetUserName(true);

					UI_BuddyViewer.instance.Refresh(avInfo, true, false, false, DeviceQualityLevel.High, DeviceQualityLevel.High, 
					                                UI_BuddyViewer.SpawnedPlayerTransform.buddyCard,
						delegate()
						{
							// Once the card avatar is spawned, the spin control moves from the
							// parent to the spawned avatar's transform.
							spinScript.target = UI_BuddyViewer.instance.spawnedBuddyCardAvatar.transform;
						});
					CoreMessageManager.RemoveListener<AvatarGetMessage>("Network.ag", callback);
				}
			};
			CoreMessageManager.AddListener<AvatarGetMessage>("Network.ag", callback);
		}
		else
		{
			UI_BuddyViewer.instance.Refresh(avInfo, true, false, false, DeviceQualityLevel.High, DeviceQualityLevel.High, 
			                                	UI_BuddyViewer.SpawnedPlayerTransform.buddyCard,
				delegate()
				{
					spinScript.target = UI_BuddyViewer.instance.spawnedBuddyCardAvatar.transform;
				});
		}
	}
	
	/// <summary>
	/// Hides and empties the pane and resets the ID to -1, so the next UpdateMessage reloads even
	/// the same jag.
	/// </summary>
	public void ClearMessageWindow()
	{
		SharedUtils.SetActiveUI(messageWindow, false);
		
		LoadingMessage(false);
		
		backgroundTexture.mainTexture = null;
		stampTexture.mainTexture = null;
		userNameLabel.text = string.Empty;
		messageTextLabel.text = string.Empty;

		_currMessageSenderUserName = string.Empty;
		_currMessageID = -1;
	}
	
	/// <summary>
	/// Opens the compose window only for buddies, filled with the sender name when one is set;
	/// other senders get a notice popup.
	/// </summary>
	public void BtnClicked_Reply()
	{
		if (SharedUtils.IsBuddy(userInfo))
			{
			GCR.instance.StartCoroutine( AJPWWindowManager.OpenBundledWindow("UI_Window_Mail_Compose",
					delegate(FENSANOR.NGUI.AJPWWindow window) {
					UI_Window_Mail_Compose mailComposeWindow = window as UI_Window_Mail_Compose;
					if ( mailComposeWindow && _currMessageSenderUserName != string.Empty )
					{
						mailComposeWindow.SetMailComposeInfo(_currMessageSenderUserName);
					}
			}));
		}
		else
		{
			AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("20445"), string.Empty);
		}
	}
	
	/// <summary>
	/// Marks the item and disables the trash buttons; the list itself changes only when the
	/// server's delete message arrives.
	/// </summary>
	public void BtnClicked_DeleteMessage()
	{
		if (selectedInboxItem != null && selectedInboxItem.jagInfo != null)
		{
			DisableJagRecycleButtons(false);
			_toDelete.Add(selectedInboxItem);
			JagXtHandler.RequestDeleteJags(new int[] { selectedInboxItem.jagInfo.MessageID }); 
		}
	}
	
	public void BtnClicked_OpenBuddyCard()
	{	
		UI_BuddyCard.Open(_currMessageSenderUserName);				
	}
	
	public void BtnClicked_Report()
	{
		UI_Window_Report.Open(userInfo);
	}
	
	/// <summary>
	/// Answers the request on the server and deletes the jag locally through JagManager; the check
	/// skips this when no message is shown.
	/// </summary>
	public void BtnClicked_Yes()
	{
		if (_currMessageID >= 0)
		{
			JagXtHandler.RequestBuddyJag(_currMessageID, true);
			JagManager.instance.DeleteJags(new int[] { _currMessageID });
		}
	}
	
	public void BtnClicked_No()
	{
		if (_currMessageID >= 0)
		{
			JagXtHandler.RequestBuddyJag(_currMessageID, false);
			JagManager.instance.DeleteJags(new int[] { _currMessageID });
		}
	}
	
	//Loading Pieces
	
	public void LoadingInbox(bool inBool)
	{
		SharedUtils.SetActiveUI(loadingInboxGroup, inBool);
	}
	
	public void LoadingMessage(bool inBool)
	{
		SharedUtils.SetActiveUI(loadingMessageGroup, inBool);
	}

	/// <summary>
	/// The argument is applied as is: true enables the buttons. Each button is deactivated and
	/// reactivated in the same call, so its enable handlers run again with the new isEnabled value.
	/// </summary>
	private void DisableJagRecycleButtons(bool enabled)
	{
        foreach (UIButton btn in trashButtons)
        {                        
            btn.isEnabled = enabled;
            SharedUtils.SetActiveUI(btn.gameObject, false);
            SharedUtils.SetActiveUI(btn.gameObject, true);
        } 
	}

	/// <summary>
	/// The label is optional, hence the null check.
	/// </summary>
	private void UpdateInventoryCount()
	{
		if (labelInboxInventory != null)
		{
			labelInboxInventory.text = SharedUtils.GetInventoryCountString(SharedUtils.EInventoryType.JAGS);
		}
	}

    /// <summary>
    /// Entering bulk mode clears the pane and every pending mark, including one from the single
    /// delete button, swaps the button groups and unmarks each item so selection starts empty.
    /// </summary>
    public void BtnClicked_OpenBulkDeletion()
    {
        ClearMessageWindow();
        _toDelete.Clear();
        SharedUtils.SetActiveUI(groupInboxButtonsReg, false);
        for (int i=0; i < groupInboxButtonsBulkDelete.Length; i++)
        {
            SharedUtils.SetActiveUI(groupInboxButtonsBulkDelete[i], true);
        }

        _bulkDeleteMode = true;

		for (int i=0; i < _inboxItemList.Count; i++)
		{
			_inboxItemList[i].MarkUnselected();
		}
    }

    /// <summary>
    /// Only calls MarkSelected on each item; nothing is added to _toDelete here.
    /// </summary>
    public void BtnClicked_SelectAll()
    {
		for (int i=0; i < _inboxItemList.Count; i++)
		{
			_inboxItemList[i].MarkSelected();
		}
    }

    /// <summary>
    /// The count in the prompt is taken from _toDelete at click time.
    /// </summary>
    public void BtnClicked_DoBulkDeletion()
    {
        AJPWWindowManager.ShowPopupNowYesNo(string.Format("Are you sure you want to delete {0} Jags?", _toDelete.Count),
            ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID("2696", true).localizedString,
            BulkDeletionConfirmationCallback, null, null);
    }

    /// <summary>
    /// Leaving bulk mode unmarks items and reselects item 0; _toDelete is not cleared here, only on
    /// the next entry or inbox clear.
    /// </summary>
    public void BtnClicked_CloseBulkDeletion()
    {
        for (int i=0; i < _inboxItemList.Count; i++)
        {
            _inboxItemList[i].MarkUnselected();
        }

        SharedUtils.SetActiveUI(groupInboxButtonsReg, true);
        for (int i=0; i < groupInboxButtonsBulkDelete.Length; i++)
        {
            SharedUtils.SetActiveUI(groupInboxButtonsBulkDelete[i], false);
        }

        _bulkDeleteMode = false;

		MarkFirstSelected();
    }


    /// <summary>
    /// Each change recounts the delete label and the button states.
    /// </summary>
    public void OnBulkDeletionSelection(UI_Inbox_Item inItem)
    {
        _toDelete.Add(inItem);
        UpdateBulkDeletionButtons();
    }

    public void OnBulkDeletionDeselection(UI_Inbox_Item inItem)
    {
        _toDelete.Remove(inItem);
        UpdateBulkDeletionButtons();
    }

    /// <summary>
    /// Only the exact result "btn_yes" deletes; any other result keeps the marks.
    /// </summary>
    private void BulkDeletionConfirmationCallback(string inResult)
    {
        if (inResult == "btn_yes")
        {
            DoBulkDeletion();
        }
    }

    /// <summary>
    /// Example: 3 marked jags, 2 of them unread, lower NumUnreadJags by 2 and send one request with
    /// 3 IDs. Marks are cleared right away, but items disappear only when the delete message
    /// arrives.
    /// </summary>
    private void DoBulkDeletion()
    {
        int[] jagIDsToDelete = new int[_toDelete.Count];
        for (int i=0; i < _toDelete.Count; i++)
        {
            jagIDsToDelete[i] = _toDelete[i].jagInfo.MessageID;

            if ( !_toDelete[i].jagInfo.IsRead )
            {
				UserInfo.Me.NumUnreadJags--;
			}
        }

        JagXtHandler.RequestDeleteJags(jagIDsToDelete);
        _toDelete.Clear();
        UpdateBulkDeletionButtons();
        UI_HUD.instance.UpdateUnreadJags();
    }

    /// <summary>
    /// Delete is enabled from one mark up and its label shows the count; select-all stays enabled
    /// while fewer items are marked than listed, such as 3 of 5.
    /// </summary>
    private void UpdateBulkDeletionButtons()
    {
        btnMasterBulkDelete.button.enabled = (_toDelete.Count > 0);
        btnMasterBulkDelete.labelButton.text = string.Format(ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID("38341", true).localizedString, _toDelete.Count); //"Delete {0}";
		btnMasterSelectAll.button.enabled = _toDelete.Count < _inboxItemList.Count;
    }
}
