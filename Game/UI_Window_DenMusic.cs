/*
 * Shows the player's den music in a paged item list, keeps the den's current track highlighted,
 * and offers buying and recycling of music. OnOpen starts BuildList and registers the buy and
 * recycle listeners. BuildList feeds UI_PageSystem the owned tracks plus an entry for def 30209 at
 * the front, waits until the page system is ready, then caches its item views and infos. MUpdate
 * re-reads those caches every frame and calls FindAndSelectCurrentSong; HighlightSong is where the
 * selection changes and where it is passed to DenItemManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Window_DenMusic : FENSANOR.NGUI.AJPWWindow
{
	public UI_PageSystem.PageSystemInfo pageSystemInfo;
	public UI_DenMusicItem musicItemPrefab;
	public GameObject groupRecycleButton;
	public GameObject groupInventoryCount;
	public GameObject groupPlaylistToggleOn;
	public GameObject groupPlaylist;
	public UILabel labelInventoryCount;
	public UIGrid playlistGrid;
	public UIScrollView playlistScrollView;

	[RootSelector("Store Def", "StoreChartData", false, false)] 
	public string storeChartDefID = "30150";

	private List<UI_DenMusicItem> _musicItems = new List<UI_DenMusicItem>();
	private List<DenAudioItemInfo> _denAudioItemInfos = new List<DenAudioItemInfo>();

	private StoreManager2D _musicStoreManager;

	private UI_DenMusicItem currentItemSelected;
	private bool _playlistMode = false;

	public UI_DenMusicItem CurrentItemSelected
	{
		get
		{
			return this.currentItemSelected;
		}
	}

	public bool PlaylistMode
	{
		get
		{
			return this._playlistMode;
		}
	}

	public override void MUpdate()
	{
		base.MUpdate();
		// The recycle button is visible only while the user owns at least one den audio item.
		SharedUtils.SetActiveUI(groupRecycleButton, UserInfo.Me.User != null && UserInfo.Me.User.denAudio.Count > 0);

		// Rebuilt every frame from the page system, so the lists match whatever page items exist
		// at that moment.
		_musicItems = pageSystemInfo.GetPageItemAssets<UI_DenMusicItem>();
		_denAudioItemInfos = pageSystemInfo.GetAllPurchasableItemInfosAsType<DenAudioItemInfo>();

		FindAndSelectCurrentSong();
	}

	protected override void OnOpen()
	{
		base.OnOpen();
		GCR.instance.StartCoroutine(BuildList());
		RegisterEvents();

		UI_HUD.instance.Loading(false);
	}

	protected override void OnClose()
	{
		base.OnClose();
		UnregisterEvents();
		ClearButtons();
	}

	private void RegisterEvents()
	{
		CoreMessageManager.AddListener<DenAudioRecycleMessage>("Network.dmr", OnDenAudioBuyOrRecycle, string.Empty);
		CoreMessageManager.AddListener<DenAudioBuyMessage>("Network.dmb", OnDenAudioBuyOrRecycle, string.Empty);
	}

	private void OnDenAudioBuyOrRecycle(ISuccessMessage inMsg)
	{
		// A successful buy or recycle rebuilds the whole list, so owned tracks are re-read from
		// UserInfo.
		if (inMsg.Success)
		{
			GCR.instance.StartCoroutine(BuildList());
		}
	}

	private void UpdateInventoryCount()
	{
		labelInventoryCount.text = SharedUtils.GetInventoryCountString(SharedUtils.EInventoryType.DEN_AUDIO);
	}

	private void UnregisterEvents()
	{
		CoreMessageManager.RemoveListener<DenAudioRecycleMessage>("Network.dmr", OnDenAudioBuyOrRecycle, string.Empty);
		CoreMessageManager.RemoveListener<DenAudioBuyMessage>("Network.dmb", OnDenAudioBuyOrRecycle, string.Empty);
	}

	private void ClearButtons()
	{
		pageSystemInfo.ClearAccessories();
	}

	private IEnumerator BuildList()
	{
		List<DenAudioItemInfo> denAudio = new List<DenAudioItemInfo>();
		// Copies into a new list, so inserting the 30209 entry leaves the user's own denAudio list
		// unchanged.
		denAudio.AddRange(UserInfo.Me.User.denAudio.ToArray());

		DenAudioItemInfo fakeInfo = new DenAudioItemInfo();
		fakeInfo.def = DenAudioChartData.GetDefWithDefID("30209");
		denAudio.Insert(0, fakeInfo);

		// turn on internal search to show everything
		if (pageSystemInfo.uiBtnInventorySearch != null)
		{
			pageSystemInfo.uiBtnInventorySearch.External_ShowAll(true);
		}

		UI_PageSystem.PageSystemInfo.CreatePageSystem<DenAudioItemInfo>(
			pageSystemInfo
			, denAudio
			, musicItemPrefab.gameObject
			, true);

		// Waits frame by frame until the page system is both cloned and initialized, then one more
		// frame before reading its item assets.
		while(pageSystemInfo.pageSystemCloned == null
			|| pageSystemInfo.initialized == false)
		{
			yield return null;
		}

		// collect all the item assets
		yield return null;
		_musicItems = pageSystemInfo.GetPageItemAssets<UI_DenMusicItem>();
		_denAudioItemInfos = pageSystemInfo.GetAllPurchasableItemInfosAsType<DenAudioItemInfo>();

		FindAndSelectCurrentSong();

		UpdateInventoryCount();
	}

	#region BuyMusic BtnOptions
	public void BtnClicked_BuyMusic()
	{
		GCR.instance.StartCoroutine(OpenStore());
	}

	private IEnumerator OpenStore()
	{
		if (_musicStoreManager != null)
		{
			Destroy(_musicStoreManager.gameObject);
		}
		// Any store opened earlier is destroyed first, so this window holds at most one music
		// store.
		_musicStoreManager = StoreManager2D.OpenNewStore(storeChartDefID, UI_Shop.EStoreSkin.SAPPHIRE, gameObject.transform);

		while (!_musicStoreManager.storeInitialized)
		{
			yield return null;
		}

		if (_musicStoreManager != null)
		{
			_musicStoreManager.BtnClicked_Open();
		}

		// wait for stuff to spawn so we can use inventory search
		yield return null;
		yield return null;
		yield return null;
		
		// tell the search to clear all new artifacts
		if (pageSystemInfo != null && pageSystemInfo.uiBtnInventorySearch != null)
		{
			pageSystemInfo.uiBtnInventorySearch.BtnClicked_ClearSearch();
		}
	}
	#endregion

	#region RecycleMusic BtnOption
	public void BtnClicked_RecycleMusic()
	{
		GCR.instance.StartCoroutine(RecycleMusic());
	}

	private IEnumerator RecycleMusic()
	{
		AJPWWindowManager.OpenWindow<UI_Window_RecycleItem>("UI_Window_RecycleItem");

		// Polls each frame until the recycle window has set its instance, then switches it to den
		// audio recycling.
		while(UI_Window_RecycleItem.instance == null)
		{
			yield return null;
		}

		UI_Window_RecycleItem.instance.Setup(UI_Window_RecycleItem.ERecycleType.DEN_AUDIO);
	}
	#endregion

	public void ClickedMusic(UI_DenMusicItem inMusicItem)
	{
		HighlightSong(inMusicItem);
	}

	private void HighlightSong(UI_DenMusicItem inMusicItem)
	{
		// Clicking the item that is already selected returns early, so DenItemManager is not told
		// again.
		if (currentItemSelected == inMusicItem)
		{
			return;
		}

		currentItemSelected = inMusicItem;
		if(DenItemManager.instance != null)
			DenItemManager.instance.SetDenAudio(inMusicItem);

		for (int i = 0; i < _musicItems.Count; i++)
		{
			// Only the clicked item is marked selected; every other item is deselected.
			bool selected = inMusicItem == _musicItems[i];
			_musicItems[i].SetSelected(selected);
		}
	}

	private void FindAndSelectCurrentSong()
	{
		bool currentStillValid = false;
		// A selection that is still among the page items is kept, and no search runs.
		if (currentItemSelected != null)
		{
			for (int i = 0; i < _musicItems.Count; i++)
			{
				if (currentItemSelected == _musicItems[i])
				{
					currentStillValid = true;
					break;
				}
			}
		}

		if (!currentStillValid && DenItemManager.instance != null)
		{
			string da = string.Empty;
			int denAudioInvId = -1;

			if (DenItemManager.instance.denAudio != null)
			{
				da = DenItemManager.instance.denAudio.defID;
			}

			// The den's track is matched by defID to an owned info to get its invId, then by invId
			// to an item view; the first match wins at each step. Example: a track owned as invId
			// 12 highlights the view whose denAudioInfo.invId is 12.
			if (!string.IsNullOrEmpty(da))
			{
				for (int i = 0; i < _denAudioItemInfos.Count; i++)
				{
					if (da == _denAudioItemInfos[i].def.defID)
					{
						denAudioInvId = _denAudioItemInfos[i].invId;
						break;
					}
				}
			}

			if (denAudioInvId >= 0)
			{
				for (int i = 0; i < _musicItems.Count; i++)
				{
					UI_DenMusicItem _musicItem = _musicItems[i];
					if (_musicItem == null ||
						_musicItem.denAudioDef == null)
					{
						continue;
					}


					int itemInvId = _musicItem.denAudioInfo.invId;
					if (itemInvId == denAudioInvId)
					{
						HighlightSong(_musicItem);
						break;
					}
				}
			}
			else
			{
				// With no den track, or no owned info matching it, the item whose defID is 30209
				// is highlighted instead.
				for (int i = 0; i < _musicItems.Count; i++)
				{
					UI_DenMusicItem _musicItem = _musicItems[i];
					if (_musicItem == null ||
						_musicItem.denAudioDef == null)
					{
						continue;
					}


					string itemDefID = _musicItem.denAudioDef.defID;
					if (itemDefID == "30209")
					{
						HighlightSong(_musicItem);
						break;
					}
				}
			}
		}
	}

	public void RemoveSongFromPlaylist(UI_DenMusicItem inMusicItem)
	{
		if (inMusicItem != null)
		{
			// Destroys only the item's game object; the cached lists and the page system are not
			// changed here.
			Destroy(inMusicItem.gameObject);
		}
	}
}
