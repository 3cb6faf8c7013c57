/*
 * Builds and drives a paged, swipeable grid of items on an NGUI scroll view. A caller fills a
 * serializable PageSystemInfo and passes it, with a collection, to a static CreatePageSystem
 * overload. That overload loads and instantiates the page system prefab from a bundle, links the
 * clone and the info object to each other, wraps the collection as search items, orders them and
 * starts a coroutine that spawns the first few pages. The info object holds all shared state: item
 * lists, built pages, current and prior page index, and busy flags. The MonoBehaviour forwards
 * scroll and centering events to it; each update it asks it to roll its sorted window of built
 * pages and toggles the arrow buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene references of the instantiated page system prefab. Each clone is configured by
/// InstancePageSystem and points back to its PageSystemInfo through pageSystemInfo.
/// </summary>
public class UI_PageSystem : ManagedBehaviour
{
	/// <summary>
	/// The width of panelPageSystem sets both the grid cell size and the resolution scaling in
	/// GetLimitPerRes. Its depth is the parent panel depth plus PageSystemInfo.depth, with
	/// panelGrid one above it and panelArrows one above that.
	/// </summary>
	[Header("Page System Info")]
	public UIPanel panelPageSystem;
	public UIPanel panelGrid;
	public UIPanel panelArrows;

	public SpringPanel springPanel;
	public UIGrid grid;
	public UIScrollView scrollView;
	public UICenterOnChild centerOnChild;
	/// <summary>
	/// pageSystemItemPrefab is instantiated once per spawned page in SpawnPage. pageCounter is
	/// overwritten from PageSystemInfo.pageCounter during InstancePageSystem.
	/// </summary>
	public UI_PageSystemPage pageSystemItemPrefab;
	public UI_PageSystem_PageCounter pageCounter;

	/// <summary>
	/// MUpdate shows the left and right buttons only for a horizontal page arrangement.
	/// </summary>
	[Header("Page Buttons L/R")] 
	public GameObject btnPageL;
	public GameObject btnPageR;

	/// <summary>
	/// The up and down buttons reuse the left and right visibility rules, but only for a vertical
	/// page arrangement.
	/// </summary>
	[Header("Page Buttons U/D")] 
	public GameObject btnPageU;
	public GameObject btnPageD;

	/// <summary>
	/// Holds inspector configuration plus runtime state, and the same object is shared by the
	/// clone, the search button and the sort menu. pageSystemCloned is set only after the bundle
	/// load succeeds, and most methods return early while it is null.
	/// </summary>
	[Serializable]
	public class PageSystemInfo
	{
		//Internal
		public UI_PageSystem pageSystemCloned { get; private set; }
		public bool draggingPage { get; private set; }
		public bool centeringPage { get; private set; }
		/// <summary>
		/// Set true at the start of SpawnPage and reset before it returns, so it is only true while
		/// a page is being spawned.
		/// </summary>
		public bool spawningPage { get; private set; }
		/// <summary>
		/// Returns false when there is no built page list, or when any built entry is null or not
		/// ready. An empty list yields true.
		/// </summary>
		public bool itemsReady
		{
			get
			{
                if (builtPages == null) {
                    return false;
                }
                for (int i = 0; i < builtPages.Count; i++) {
                    UI_PageSystemPage uiPageSystemPage = builtPages[i];
                    if (uiPageSystemPage == null) {
                        return false;
                    }
                    if(!uiPageSystemPage.itemsReady) {
                        return false;
                    }
                }
				return true;
			}
		}
		public UI_PageSystemPage centeredPage { get; private set; }
		/// <summary>
		/// Half of preloadPageCount, set at the end of SetupCoroutine; with three preloaded pages
		/// it is 1.5. AddPage compares against it to decide when to roll the window.
		/// </summary>
		public float preLoadedSides { get; private set; }
		/// <summary>
		/// Never exceeds the real page count. For example, with 2 total pages only 2 are preloaded
		/// instead of the default 3.
		/// </summary>
		public int preloadPageCount
		{
			get { return Mathf.Min(_defaultPreloadPageCount, totalPageCount); }
		}
		public List<UI_PageSystemPage> builtPages { get; private set; }
		/// <summary>
		/// While true, any further SetupCoroutine waits, so two setups never rebuild the pages at
		/// once. ForceDestroy and SetPageSystemBasicInfo reset it.
		/// </summary>
		public bool settingUp { get; private set; }
		public bool hasSetupSearchItems { get; private set; }
		public bool initialized
		{
			get { return !settingUp && hasSetupSearchItems && pageSystemCloned != null; }
		}

		/// <summary>
		/// AddPage compares the prior index with currentPageIndex to learn the direction of travel,
		/// then copies current into prior so each change is handled once.
		/// </summary>
		public int priorPageIndex { get; private set; }
		public int currentPageIndex { get; private set; }
		/// <summary>
		/// itemCount is the number of searched items, plus one when firstObjectInList is set.
		/// allSearchItems wraps every input item in order. searchedSearchItems is the filtered,
		/// ordered subset that the page count is based on.
		/// </summary>
		public int itemCount { get; private set; }
		public List<UI_SearchItem.SearchItem> allSearchItems { get; private set; }
		public List<UI_SearchItem.SearchItem> searchedSearchItems { get; private set; }
		public GameObject itemPrefab { get; private set; }

		/// <summary>
		/// Looks pages up by their pageIndex, not by list position, because the built list is only
		/// a window. Returns null when the current page is not built.
		/// </summary>
		public UI_PageSystemPage currentPage
		{
			get
			{
                if (builtPages != null) {
                    return builtPages.Find(page => page != null && page.pageIndex == currentPageIndex);
                }
                return null;
			}
		}

		//Inspector

		public UI_PageSystem_PageCounter pageCounter;
        
		/// <summary>
		/// Required. InstancePageSystem destroys the clone and reports failure when it is null. Its
		/// layer is applied to the clone, and its nearest UIPanel gives the base depth.
		/// </summary>
		[Header("Parenting")]
		public Transform pageSystemParent;
		public Vector3 localOffset;

		/// <summary>
		/// These margins go to SetAnchor on both the page panel and the arrow panel, in the order
		/// left, bottom, right, top.
		/// </summary>
		[Header("Anchoring")]
		public GameObject anchor;
		public int anchorLeft;
		public int anchorRight;
		public int anchorBottom;
		public int anchorTop;
        
        
		/// <summary>
		/// prefab is used by the CreatePageSystem overloads that take no prefab argument.
		/// </summary>
		[Header("Page System Info")]
		[Tooltip("Prefab to spawn in PageSystem")]
		public GameObject prefab;

		/// <summary>
		/// Counted as one extra item, so with zero items there is still one page.
		/// </summary>
		[Tooltip("If a specific button or object is needed to be spawned at the beginning of the list. Reference it here.")]
		public GameObject firstObjectInList;

		/// <summary>
		/// Of these three flags, only flipList is read in this class; it is passed to
		/// SetupSearchItemList.
		/// </summary>
		[Tooltip("Highlight first item spawned")]
		public bool highlightFirstItem;

		[Tooltip("Flip order of list in PageSystem")]
		public bool flipList;

		[Tooltip("Highlight current avatar, pet, etc")]
		public bool highlightCurrent;

		/// <summary>
		/// Sets the scroll direction and grid arrangement of the clone, and picks the left/right or
		/// the up/down arrow buttons.
		/// </summary>
		public UIGrid.Arrangement pageArrangment;

		/// <summary>
		/// When true, SetupCoroutine exits at once, so no pages are spawned by it.
		/// </summary>
		[HideInInspector] public bool waitForSortAndSearch;

		/// <summary>
		/// pageArrowTexture, when set, replaces the texture on all four arrow buttons in
		/// SetupCoroutine. pageGridRowLimit is overwritten by itemCountPerPagePerRes, and a value
		/// of 0 or 1 selects its single-line path.
		/// </summary>
		[Header("Page System Page Info")]
		public Texture pageArrowTexture = null;
		public int pageGridRowLimit = 0;
		public int pageMaxHorizontalRows = 0;
		public int pageMaxVerticalColumns = 0;
		public UIGrid.Sorting pageGridSorting = UIGrid.Sorting.None;
		public UIGrid.Arrangement pageGridArrangment;

		[Tooltip("Reference to UI_Btn_InventorySearch found in same UI.")]
		public UI_Btn_InventorySearch uiBtnInventorySearch;

		[Tooltip("Reference to UI_SortMenu found in same UI.")]
		public UI_SortMenu uiSortMenu;

        /// <summary>
        /// When true, SortAllSearchItems puts equipped entries ahead of unequipped ones.
        /// </summary>
        [Tooltip("Equipped items (clothing, den items, etc) will be moved to the front of the listed items")]
        public bool moveEquippedToFront = true;

		/// <summary>
		/// Added to the depth of the nearest parent UIPanel when the clone is placed.
		/// </summary>
		public int depth = 30;
		public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.ConstrainButDontClip;
		public UIWidget.Pivot pagePivot = UIWidget.Pivot.Left;
		public int pageGridWidth = 350;
		public int pageGridHeight = 200;
		public UIWidget.Pivot pageGridPivot = UIWidget.Pivot.Center;

		/// <summary>
		/// itemCountPerPage is the base count at a 2048-wide panel. _defaultPreloadPageCount caps
		/// how many pages exist at once.
		/// </summary>
		[Header("Page System Item Info")]
		public float pageSystemItemSize = 1.0f;
		public int itemCountPerPage = 6;
		int _defaultPreloadPageCount = 3;

		[Header("OLD : Window References")]
		[Tooltip("OLD : Link to pageSystemClass")] public UI_Window_ItemEditor itemEditorWindow;
		[Tooltip("OLD : Link to pageSystemClass")] public UI_Window_EBook ebookWindow;
		[Tooltip("OLD : Link to pageSystemClass")] public UI_Window_Trade tradeWindow;
		[Tooltip("OLD : Link to pageSystemClass")] public UI_Window_RecycleItem recycleWindow;
		[Tooltip("OLD : Link to pageSystemClass")] public UI_Window_AvatarCreate avatarCreateWindow;
		[Tooltip("OLD : Link to pageSystemClass")] public UI_Window_AvatarSwitch avatarSwitchARWindow;
		[Tooltip("OLD : Link to pageSystemClass")] public UI_Window_AnimalSwitch animalSwitchWindow;
		[Tooltip("OLD : Link to pageSystemClass")] public UI_Window_AccountList accountListWindow;
		[Tooltip("OLD : Link to pageSystemClass")] public UI_Shop shopWindow;
		[Tooltip("OLD : Link to pageSystemClass")] public UI_Window_PetShop petShopWindow;
		[Tooltip("OLD : Link to pageSystemClass")] public UI_Window_Trade_List_Mine tradeListMineWindow;
		[Tooltip("OLD : Link to pageSystemClass")] public UI_Window_Trade_List_Request tradeListRequestWindow;
		[Tooltip("OLD : Link to pageSystemClass")] public UI_Window_DenSelection denSelectionWindow;
		[Tooltip("OLD : Link to pageSystemClass")] public UI_Window_DenMusic denMusicWindow;
		[Tooltip("OLD : Link to pageSystemClass")] public UI_Window_DenPets denPetsWindow;
		[Tooltip("OLD : Link to pageSystemClass")] public UI_Inbox inboxWindow;
		[Tooltip("OLD : Link to pageSystemClass")] public UI_Window_HotspotMode hotspotWindow;
		[Tooltip("OLD : Link to pageSystemClass")] public UI_Window_Mail_Compose mailComposeWindow;
		[Tooltip("OLD : Link to pageSystemClass")] public UI_Window_Games gamesWindow;

		//Properties

		public int GetLimitPerRes(int inCount, bool inRound)
		{
			// Scales a count in proportion to the panel width once the width exceeds 2048 and
			// returns it unchanged otherwise. For inCount 6 at width 3000, 6 / 2048 * 3000 = 8.79,
			// so rounding gives 9 and flooring gives 8.
			float referenceWidth = 2048f;
			int limit = inCount;
			if (pageSystemCloned.panelPageSystem.width > referenceWidth) {
				float countPerUnit = inCount / referenceWidth;
				float scaledCount = pageSystemCloned.panelPageSystem.width * countPerUnit;
				if (inRound) {
					limit = Mathf.RoundToInt(scaledCount);
				}
				else {
					limit = Mathf.FloorToInt(scaledCount);
				}
			}
			return limit;
		}

		/// <summary>
		/// Items that fit on one page at the current panel width. As a side effect it writes the
		/// per-row or per-column count into pageGridRowLimit. With itemCountPerPage 12,
		/// pageMaxHorizontalRows 2, no column limit and width 2048, it computes 12 / 2 = 6 per row,
		/// stores 6, and returns 12.
		/// </summary>
		public int itemCountPerPagePerRes
		{
			get
			{
				if (itemCount == 0) {
					return 0;
				}

				// A row limit of 0 or 1 uses the single-line path, scaled with floor so a partial
				// item is dropped.
				int gridLimit = Mathf.Max(1, pageGridRowLimit);
				if (gridLimit == 1) {
					int countResLimit = GetLimitPerRes(itemCountPerPage, false);
					return countResLimit;
				}

				if(pageMaxHorizontalRows >= 1 && pageMaxVerticalColumns == 0)
				{
					// Integer division: 12 items over 5 rows gives 2 per row, which is then scaled
					// with rounding.
					int rows = GetLimitPerRes(itemCountPerPage / pageMaxHorizontalRows, true);
					pageGridRowLimit = rows;
                    rows *= pageMaxHorizontalRows;
                    return rows;
				}
                if(pageMaxVerticalColumns >= 1 && pageMaxHorizontalRows == 0)
				{
					int columns = GetLimitPerRes(itemCountPerPage / pageMaxVerticalColumns, true);
					pageGridRowLimit = columns;
                    columns *= pageMaxVerticalColumns;
                    return columns;
				}
				// When both or neither of the row and column limits are set, the base count is
				// used without scaling.
				return itemCountPerPage;
			}
		}

		/// <summary>
		/// With 13 items and 6 per page, the float division gives 2.17 and the ceiling gives 3
		/// pages. Float math keeps the last partial page from being lost to integer truncation.
		/// </summary>
		public int totalPageCount
		{
			get
			{
				if (itemCount == 0) {
					if (firstObjectInList != null) {
						return 1;
					}
					return 0;
				}

				if (itemCountPerPage > 0) {
					float floatCount = itemCount;
					float floatCountPerPage = floatCount / itemCountPerPagePerRes;

					int totalPages = Mathf.CeilToInt(floatCountPerPage);
					totalPages = Mathf.Max(1, totalPages);
					return totalPages;
				}

				return 0;
			}
		}

		//Private Functions

		private IEnumerator InstancePageSystem(PageSystemInfo inPageSystemInfo, Action<bool> OnComplete) {
			// Destroys any previous clone, then yields a frame because Unity only destroys objects
			// at the end of the frame. OnComplete is invoked once with false on load failure, a
			// missing component or a missing parent, and with true otherwise.
			inPageSystemInfo.ForceDestroy();
			yield return null;

			GameObject pageSystemObject = null;
			string path = "UI/Windows/UI_PageSystem/";
			// Waits for the bundle load. The callback captures the instantiated object.
			yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<GameObject>(path, delegate (GameObject loadedAsset) { pageSystemObject = loadedAsset; }, BundleLoadType.InstantiateAsset, BundleQueue.HighPriority));

			bool cComplete = false;
			if (pageSystemObject != null) {
				UI_PageSystem pageSystem = pageSystemObject.GetComponent<UI_PageSystem>();

				if (pageSystem != null) {
					// The two-way link lets the clone's event handlers and MUpdate reach this
					// object.
					inPageSystemInfo.pageSystemCloned = pageSystem;
					pageSystem.pageSystemInfo = inPageSystemInfo;

					if (pageSystemParent == null) {
						pageSystem.pageSystemInfo.ForceDestroy();
						if (OnComplete != null) {
							OnComplete(cComplete);
						}
						yield break;
					}
					pageSystem.pageSystemInfo.pageSystemCloned.transform.parent = pageSystemParent;

					// Only Horizontal and Vertical change the scroll direction; other arrangement
					// values keep the prefab's setting.
					switch (pageSystem.pageSystemInfo.pageArrangment) {
						case UIGrid.Arrangement.Horizontal:
							pageSystem.scrollView.movement = UIScrollView.Movement.Horizontal;
							break;
						case UIGrid.Arrangement.Vertical:
							pageSystem.scrollView.movement = UIScrollView.Movement.Vertical;
							break;
					}
					pageSystem.grid.arrangement = pageSystem.pageSystemInfo.pageArrangment;
					pageSystem.grid.pivot = pageSystem.pageSystemInfo.pagePivot;
					pageSystem.pageCounter = pageSystem.pageSystemInfo.pageCounter;
					pageSystem.panelPageSystem.depth = GetParentDepth(pageSystemParent) + depth;

					pageSystem.panelPageSystem.SetAnchor(pageSystem.pageSystemInfo.anchor, pageSystem.pageSystemInfo.anchorLeft, pageSystem.pageSystemInfo.anchorBottom, pageSystem.pageSystemInfo.anchorRight, pageSystem.pageSystemInfo.anchorTop);
					pageSystem.panelPageSystem.clipping = clipping;
					pageSystem.panelGrid.depth = pageSystem.panelPageSystem.depth + 1;
					pageSystem.panelArrows.depth = pageSystem.panelGrid.depth + 1;
					pageSystem.panelArrows.SetAnchor(pageSystem.pageSystemInfo.anchor, pageSystem.pageSystemInfo.anchorLeft, pageSystem.pageSystemInfo.anchorBottom, pageSystem.pageSystemInfo.anchorRight, pageSystem.pageSystemInfo.anchorTop);

					pageSystem.transform.localPosition = localOffset;
					pageSystem.transform.localRotation = CoreSharedUtils.Identity;
					pageSystem.transform.localScale = CoreSharedUtils.One;
                    pageSystem.gameObject.SetLayerRecursively(pageSystem.pageSystemInfo.pageSystemParent.gameObject.layer);

                    // Each grid cell is the full panel size, so one page fills the view and
                    // centering moves exactly one page.
                    pageSystem.grid.cellWidth = pageSystem.panelPageSystem.width;
					pageSystem.grid.cellHeight = pageSystem.panelPageSystem.height;

                    // Adds a widget to the grid if it has none. It is anchored to the configured
                    // anchor with zero margins, set to update anchors on enable, and then its
                    // anchor is cleared.
                    UIWidget uiWidget = pageSystem.grid.gameObject.GetComponent<UIWidget>();
					if(uiWidget == null){
						uiWidget = pageSystem.grid.gameObject.AddComponent<UIWidget>();
                    }
                    
					if(uiWidget != null) {
                       	uiWidget.SetAnchor(pageSystem.pageSystemInfo.anchor, 0, 0, 0, 0);
						uiWidget.updateAnchors = UIRect.AnchorUpdate.OnEnable;
						uiWidget.SetAnchor(null);
                    }

					pageSystem.scrollView.dragEffect = UIScrollView.DragEffect.MomentumAndSpring;

					cComplete = true;
				}
			}

			if (OnComplete != null) {
				OnComplete(cComplete);
			}
		}

        /// <summary>
        /// Walks up the parent chain to the first UIPanel and returns its depth, or 0 when no
        /// ancestor has one.
        /// </summary>
        private int GetParentDepth(Transform inParent)
        {
			if(inParent == null)
            {
                return 0;
            }

            UIPanel panel = inParent.GetComponent<UIPanel>();
			if(panel == null)
            {
                return GetParentDepth(inParent.parent);
			}
            return panel.depth;
        }

		
        /// <summary>
        /// Resets the setup flags and points the search button and sort menu at this object. It
        /// clears the two item lists, reusing existing instances so references held elsewhere stay
        /// valid.
        /// </summary>
        private void SetPageSystemBasicInfo(GameObject inPrefab)
        {
			if (inPrefab == null)
			{
                
			}

			hasSetupSearchItems = false;
			settingUp = false;

			itemPrefab = inPrefab;

			if (uiBtnInventorySearch != null) {
				uiBtnInventorySearch.pageSystemInfo = this;
			}
			if (uiSortMenu != null) {
				uiSortMenu.pageSystemInfo = this;
			}

			if (allSearchItems == null) {
				allSearchItems = new List<UI_SearchItem.SearchItem>();
			}
			else {
				allSearchItems.Clear();
			}

			if (searchedSearchItems == null) 
			{
				searchedSearchItems = new List<UI_SearchItem.SearchItem>();
			}
			else {
				searchedSearchItems.Clear();
			}
		}

		/// <summary>
		/// Starts with every item shown, then orders them. Setup starts only when the search button
		/// and sort menu are absent or active; otherwise pages come from a later Search or Refresh.
		/// hasSetupSearchItems is set after StartCoroutine, but the coroutine waits for that flag
		/// across at least one frame.
		/// </summary>
		private void SetupSearchedSearchItems(int inCount)
		{
			searchedSearchItems.Clear();
			
			searchedSearchItems.AddRange(allSearchItems);
            SortAllSearchItems();

			bool searchIsNullOrActive = uiBtnInventorySearch == null || (uiBtnInventorySearch != null && uiBtnInventorySearch.isActiveAndEnabled);
			bool sortIsNullOrActive = uiSortMenu == null || (uiSortMenu != null && uiSortMenu.isActiveAndEnabled);

			if (searchIsNullOrActive && sortIsNullOrActive) {
                GCR.instance.StartCoroutine(SetupCoroutine());
			}
			hasSetupSearchItems = true;
		}

        /// <summary>
        /// Instantiates the page system first and fills the items only if that succeeded. The
        /// ICollection and List overloads differ only in the Setup overload they reach.
        /// </summary>
        private static void SetupPageSystem<T>(PageSystemInfo inPageSystemInfo, ICollection<T> inInfos, GameObject inPrefab) where T : class {
            GCR.instance.StartCoroutine(inPageSystemInfo.InstancePageSystem(inPageSystemInfo, delegate (bool cb) {
                if (cb) {
                    inPageSystemInfo.Setup(inInfos, inPrefab);
                }
            }));
        }
        
        private static void SetupPageSystem<T>(PageSystemInfo inPageSystemInfo, List<T> inInfos, GameObject inPrefab) where T : class {
            GCR.instance.StartCoroutine(inPageSystemInfo.InstancePageSystem(inPageSystemInfo, delegate (bool cb) {
                if (cb) {
                    inPageSystemInfo.Setup(inInfos, inPrefab);
                }
            }));
        }

		//Public Functions

        public static void CreatePageSystem<T>(PageSystemInfo inPageSystemInfo, List<T> inInfos) where T : class {
            // Uses the prefab configured on the info object.
            SetupPageSystem(inPageSystemInfo, inInfos, inPageSystemInfo.prefab);
        }
        
        public static void CreatePageSystem<T>(PageSystemInfo inPageSystemInfo, ICollection<T> inInfos) where T : class {
            SetupPageSystem(inPageSystemInfo, inInfos, inPageSystemInfo.prefab);
		}
		
		/// <summary>
		/// Passes the items through in their original order.
		/// </summary>
		public static void CreatePageSystem<T>(PageSystemInfo inPageSystemInfo, List<T> inInfos, GameObject inPrefab) where T : class {
			CreatePageSystem(inPageSystemInfo, inInfos, inPrefab, false);
		}
        
        /// <summary>
        /// When flipping, builds a reversed copy; otherwise the caller's list itself is handed on.
        /// This reversal is separate from flipList, which SetupSearchItemList receives later.
        /// </summary>
        public static void CreatePageSystem<T>(PageSystemInfo inPageSystemInfo, List<T> inInfos, GameObject inPrefab, bool inFlipOrder) where T : class {
			List<T> flippedOrderList = new List<T>();
			if (inFlipOrder) {
                for (int i = inInfos.Count - 1; i >= 0; i--) {
					flippedOrderList.Add(inInfos[i]);
                }
			}
            else {
				flippedOrderList = inInfos;
            }
			
			SetupPageSystem(inPageSystemInfo, flippedOrderList, inPrefab);
        }
        
		/// <summary>
		/// ICollection variant with an explicit prefab.
		/// </summary>
		public static void CreatePageSystem<T>(PageSystemInfo inPageSystemInfo, ICollection<T> inInfos, GameObject inPrefab) where T : class {
			SetupPageSystem(inPageSystemInfo, inInfos, inPrefab);
		}

        /// <summary>
        /// SetPageSystemBasicInfo must run first because it creates the lists that are filled here.
        /// orderIndex then records each item's input position before any sorting.
        /// </summary>
        protected void Setup<T>(ICollection<T> inInfos, GameObject inPrefab) where T : class
		{
			SetPageSystemBasicInfo(inPrefab);

			allSearchItems.Clear();
			allSearchItems.AddRange(UI_SearchItem.SetupSearchItemList<T>(inInfos, flipList));
            UpdateAllSearchItemsIndexes();

			SetupSearchedSearchItems(inInfos.Count);
		}
        
        /// <summary>
        /// List variant of the same sequence.
        /// </summary>
        protected void Setup<T>(List<T> inInfos, GameObject inPrefab) where T : class
		{
			SetPageSystemBasicInfo(inPrefab);

			allSearchItems.Clear();
			allSearchItems.AddRange(UI_SearchItem.SetupSearchItemList(inInfos, flipList));
            UpdateAllSearchItemsIndexes();

			SetupSearchedSearchItems(inInfos.Count);
		}

        /// <summary>
        /// Stores each entry's position in allSearchItems as its orderIndex.
        /// </summary>
        private void UpdateAllSearchItemsIndexes() {
            for (int i = 0; i < allSearchItems.Count; i++) {
                UI_SearchItem.SearchItem searchItem = allSearchItems[i];
                searchItem.orderIndex = i;
            }
        }

		/// <summary>
		/// Destroys every built page through DestroyPages.
		/// </summary>
		public void ClearAccessories() 
		{
			DestroyPages();
		}

		/// <summary>
		/// Destroys the clone's GameObject. Unity's overloaded null check treats it as null once
		/// destruction completes, which stops pending coroutines at their null checks. The built
		/// page list is not cleared here.
		/// </summary>
		public void ForceDestroy()
		{
			if (pageSystemCloned != null)
			{
				UnityEngine.Object.Destroy(pageSystemCloned.gameObject);
			}

			hasSetupSearchItems = false;
			settingUp = false;
			CoreSharedUtils.ClearAssets();
		}

		/// <summary>
		/// The target index is clamped in SetCurrentPageIndex. CenterOnPage ignores a list position
		/// of -1, which is returned for a page that is not built.
		/// </summary>
		public void NextPage()
		{
            int nextPageIndex = currentPageIndex + 1;
            CreatePage(nextPageIndex);
		}

		/// <summary>
		/// Same as NextPage, one page back.
		/// </summary>
		public void PriorPage()
		{
            int priorPageIndex = currentPageIndex - 1;
            CreatePage(priorPageIndex);
		}

        /// <summary>
        /// Does not spawn anything. It resolves the list position, sets the current index and
        /// centers. AddPage on the next MUpdate rolls the window if needed.
        /// </summary>
        private void CreatePage(int inDesiredPageIndex) {
            int desiredPageIndex = inDesiredPageIndex;
            int desiredPageNumberIndex = GetCurrentPageNumberIndex(desiredPageIndex);
            SetCurrentPageIndex(desiredPageIndex);
            CenterOnPage(desiredPageNumberIndex);
        }

        /// <summary>
        /// Linear search of the built window for a pageIndex. It returns -1 and logs an error when
        /// that page is not built.
        /// </summary>
        private int GetCurrentPageNumberIndex(int inDesiredPageIndex) {
            int desiredPageNumberIndex = -1;
            for (int i = 0; i < builtPages.Count; i++) {
                if(builtPages[i].pageIndex == inDesiredPageIndex) {
                    desiredPageNumberIndex = i;
                    break;
                }
            }

			if (desiredPageNumberIndex == -1) { 
				Dbg.LogError("PageSystem Cannot find built page " + inDesiredPageIndex + "!");
			}
            return desiredPageNumberIndex;
        }

        /// <summary>
        /// Runs every frame from MUpdate and acts only when the current page changed. With 10
        /// pages, built pages 0..2 and preLoadedSides 1.5, moving to page 2 (2 &gt; 1.5) drops page
        /// 0 and spawns page 3. Moving back from 2 to 1 with pages 1..3 built (2 - 1 &lt; 1.5)
        /// drops page 3 and spawns page 0. Either way the window size stays constant.
        /// </summary>
        public void AddPage() {
			if(pageSystemCloned == null) {
				return;
			}
			if (builtPages == null || builtPages.Count == 0) {
				return;
			}
			if (priorPageIndex == currentPageIndex) {
				return;
			}

			int lastPageIndex = builtPages.Count - 1;
			UI_PageSystemPage lastPage = null;
			if (lastPageIndex > 0) {
				lastPage = builtPages[lastPageIndex];
			}

			UI_PageSystemPage firstPage = null;
			if (builtPages.Count > 0) {
				firstPage = builtPages[0];
			}

			if (priorPageIndex < currentPageIndex) {
				bool isLastPage = lastPage.pageIndex >= totalPageCount - 1;
				if (!isLastPage && currentPageIndex > preLoadedSides) {
					AddToEnd();
				}
			}
			else if (priorPageIndex > currentPageIndex) {
				bool isFirstPage = firstPage.pageIndex <= 0;
				float priorPageDifference = Mathf.Abs(priorPageIndex - firstPage.pageIndex);
				if (!isFirstPage && priorPageDifference < preLoadedSides) {
					AddToBeginning();
				}
			}

			priorPageIndex = currentPageIndex;
		}

		/// <summary>
		/// Clamps to the valid range: with 3 pages, -1 becomes 0 and 5 becomes 2. With 0 pages the
		/// range is 0 to -1, and Mathf.Clamp then yields -1 for an index of 0.
		/// </summary>
		private void SetCurrentPageIndex(int inPageIndex) {
            inPageIndex = Mathf.Clamp(inPageIndex, 0, totalPageCount-1);
            currentPageIndex = inPageIndex;
			UpdatePageCount();
        }

		/// <summary>
		/// Passes the zero-based current index and total page count to the counter, if one is
		/// assigned.
		/// </summary>
		public void UpdatePageCount() {
			if (pageCounter == null) {
				return;
			}
			pageCounter.UpdatePageCount(currentPageIndex, totalPageCount);
		}

		/// <summary>
		/// Re-filters the items, then rebuilds the same window of pages. It does nothing before the
		/// first setup has filled the items.
		/// </summary>
		public void Refresh() {
			if (!hasSetupSearchItems) {
				return;
			}
            
            RefreshSearchedItems();
            RefreshBuiltPages();
		}

        /// <summary>
        /// Rebuilds the filtered list in allSearchItems order from each entry's searched flag. The
        /// Contains check keeps an entry from being added twice.
        /// </summary>
        private void RefreshSearchedItems() {
            if (searchedSearchItems == null) {
				searchedSearchItems = new List<UI_SearchItem.SearchItem>();
            }
            else {
                searchedSearchItems.Clear();
            }
            
            for (int i = 0; i < allSearchItems.Count; i++) {
                UI_SearchItem.SearchItem uiSearchItem = allSearchItems[i];
                
                if (uiSearchItem.searched) {
                    if (!searchedSearchItems.Contains(uiSearchItem)) {
                        searchedSearchItems.Add(uiSearchItem);
                    }
                }
            }
            
            SortAllSearchItems();
        }

		/// <summary>
		/// Splits searchedSearchItems into equipped and unequipped lists, keeping relative order
		/// while splitting, and puts equipped first. Each list is sorted by invId only when its
		/// first entry has a purchasable item info. When moveEquippedToFront is false, the filtered
		/// order is left as is.
		/// </summary>
		void SortAllSearchItems() {
			if (moveEquippedToFront) {
				List<UI_SearchItem.SearchItem> equippedItemList = new List<UI_SearchItem.SearchItem>();
				List<UI_SearchItem.SearchItem> unequippedItemList = new List<UI_SearchItem.SearchItem>();
				for (int i = 0; i < searchedSearchItems.Count; i++) {
					if (searchedSearchItems[i].isEquipped) {
						equippedItemList.Add(searchedSearchItems[i]);
					}
					else {
						unequippedItemList.Add(searchedSearchItems[i]);
					}
				}
				if (equippedItemList.Count > 0 && equippedItemList[0] != null && equippedItemList[0].purchasableItemInfo != null) {
					equippedItemList.Sort(Sort_InvId);
				}
				if (unequippedItemList.Count > 0 && unequippedItemList[0] != null && unequippedItemList[0].purchasableItemInfo != null) {
					unequippedItemList.Sort(Sort_InvId);
				}
				searchedSearchItems.Clear();
				searchedSearchItems.AddRange(equippedItemList);
				searchedSearchItems.AddRange(unequippedItemList);
			}
		}

		/// <summary>
		/// Orders by invId, highest first, with a missing item or info counted as 0. For invIds 5
		/// and 9 it returns 1, so 9 comes first.
		/// </summary>
		public int Sort_InvId(UI_SearchItem.SearchItem a, UI_SearchItem.SearchItem b) {
			int aHashIdx = 0;
			int bHashIdx = 0;

			if (a != null && a.purchasableItemInfo != null) {
				aHashIdx = a.purchasableItemInfo.invId;
			}
			else {
			}
			if (b != null && b.purchasableItemInfo != null) {
				bHashIdx = b.purchasableItemInfo.invId;
			}
			else {
			}
            
			if (aHashIdx > bHashIdx) return -1;
			if (aHashIdx < bHashIdx) return 1;
			return 0;
		}

		/// <summary>
		/// Comparison that puts equipped entries before unequipped ones; null entries count as
		/// unequipped.
		/// </summary>
		public int Sort_Equipped(UI_SearchItem.SearchItem a, UI_SearchItem.SearchItem b) {
			bool aEquipped = false;
			bool bEquipped = false;
			
			if (a != null) {
				aEquipped = a.isEquipped;
			}
			if (b != null) {
				bEquipped = b.isEquipped;
			}

			if (!aEquipped && bEquipped) return 1;
			if (aEquipped && !bEquipped) return -1;
			return 0;
		}

        /// <summary>
        /// Snapshots the page indexes before clearing, so the same pages are respawned with the new
        /// item count. If pages 3..5 were built and only 4 pages now remain, only page 3 is spawned
        /// and the current index clamps to 3. With no pages built yet, a full setup runs instead.
        /// </summary>
        private void RefreshBuiltPages() {
            if(builtPages == null || builtPages.Count == 0) {
                GCR.instance.StartCoroutine(SetupCoroutine());
                return;
            }
                        
            List<int> uiPageSystemPageIndexes = new List<int>();
            for (int i = 0; i < builtPages.Count; i++) {
                uiPageSystemPageIndexes.Add(builtPages[i].pageIndex);
            }
            
			ClearAccessories();
            itemCount = searchedSearchItems.Count;
            if (firstObjectInList != null) {
                itemCount++;
            }
            
            for (int i = 0; i < uiPageSystemPageIndexes.Count; i++) {
                SpawnPage(uiPageSystemPageIndexes[i]);
            }

            if (totalPageCount > 0) {
                SetCurrentPageIndex(currentPageIndex);
                int pageNumber = GetCurrentPageNumberIndex(currentPageIndex);
                CenterOnPage(pageNumber);
            }
        }

        /// <summary>
        /// Ignores the call before setup, or when the given list's count differs from
        /// allSearchItems. The filter comes from the searched flag on each entry of allSearchItems,
        /// and a full setup then rebuilds from page 0.
        /// </summary>
        public void Search(List<UI_SearchItem.SearchItem> inUISearchItems, bool inShowOnlyDuplicates) {
			if (!hasSetupSearchItems) {
				return;
			}
			if (allSearchItems != null) {
				if (allSearchItems.Count != inUISearchItems.Count) {
					return;
				}
			}

			//Setup Searched Items
			RefreshSearchedItems();
			GCR.instance.StartCoroutine(SetupCoroutine());
		}

		/// <summary>
		/// Waits until the clone exists and is active, the items are set up and no other setup is
		/// running, then rebuilds from page 0. It gives up if the clone is destroyed while waiting.
		/// </summary>
		private IEnumerator SetupCoroutine()
		{
			if (waitForSortAndSearch) {
				yield break;
			}
			while (pageSystemCloned == null || !pageSystemCloned.gameObject.activeInHierarchy) {
				yield return null;
			}
			while (!hasSetupSearchItems) {
				yield return null;
			}
			while (settingUp) {
                if(pageSystemCloned == null) {
					yield break;
				}
				yield return null;
			}

			settingUp = true;
			
			ClearAccessories();
			
			// One frame lets the destroyed pages go away before new ones are spawned into the
			// grid.
			yield return null;

            if (pageSystemCloned == null) { 
               	yield break;
			}

			itemCount = searchedSearchItems.Count;
			if (firstObjectInList != null) {
				itemCount++;
			}
				
			// Setting prior and current to 0 together keeps AddPage from treating the reset as a
			// page change.
			priorPageIndex = 0;
            SetCurrentPageIndex(0);

			// Reset both before and after spawning so the scroll view starts at the first page for
			// the new content.
			pageSystemCloned.scrollView.ResetPosition();

			SpawnPages();
			pageSystemCloned.scrollView.ResetPosition();
			pageSystemCloned.grid.Reposition();

			if (pageSystemCloned.pageSystemInfo.pageArrowTexture != null)
			{
				UITexture btnPageLUITexture = pageSystemCloned.btnPageL.GetComponentInChildren<UITexture>();
				UITexture btnPageRUITexture = pageSystemCloned.btnPageR.GetComponentInChildren<UITexture>();
				UITexture btnPageUUITexture = pageSystemCloned.btnPageU.GetComponentInChildren<UITexture>();
				UITexture btnPageDUITexture = pageSystemCloned.btnPageD.GetComponentInChildren<UITexture>();

				if (btnPageLUITexture != null) {
					btnPageLUITexture.mainTexture = pageSystemCloned.pageSystemInfo.pageArrowTexture;
				}

				if (btnPageRUITexture != null) {
					btnPageRUITexture.mainTexture = pageSystemCloned.pageSystemInfo.pageArrowTexture;
				}
				
				if (btnPageUUITexture != null) {
					btnPageUUITexture.mainTexture = pageSystemCloned.pageSystemInfo.pageArrowTexture;
				}

				if (btnPageDUITexture != null) {
					btnPageDUITexture.mainTexture = pageSystemCloned.pageSystemInfo.pageArrowTexture;
				}
			}

            // After the grid has been repositioned, waits a frame and checks again for a destroyed
            // clone before centering.
            yield return null;

            if (pageSystemCloned == null) {
                yield break;
            }

            if (builtPages.Count > 0 && pageSystemCloned != null) {
                pageSystemCloned.centerOnChild.CenterOn(builtPages[0].transform);
            }

            // Set last, so the roll threshold matches the number of pages just spawned.
            preLoadedSides = (float)preloadPageCount * .5f;
            settingUp = false;
		}
		
		/// <summary>
		/// Drops the lowest built page and spawns the one after the highest, so the window slides
		/// forward by one.
		/// </summary>
		private void AddToEnd() {
			DestroyPage(0);

			int nextPage = builtPages[builtPages.Count - 1].pageIndex + 1;
			SpawnPage(nextPage);
		}
		
		/// <summary>
		/// Drops the highest built page and spawns the one before the lowest, so the window slides
		/// back by one.
		/// </summary>
		private void AddToBeginning() {
			int index = builtPages.Count - 1;
			DestroyPage(index);
			
			if (builtPages[0] != null) {
				index = builtPages[0].pageIndex-1;
				SpawnPage(index);
			}
		}

		/// <summary>
		/// Clears the flag that SpawnPage raised.
		/// </summary>
		private void ResetPagePositions() {
			spawningPage = false;
		}

		/// <summary>
		/// Takes a list position, not a page index. An out-of-range position or a null entry is
		/// ignored.
		/// </summary>
		private void DestroyPage(int inPageIdx) {
            if (inPageIdx >= builtPages.Count || builtPages[inPageIdx] == null) {
                return;
            }

			UnityEngine.Object.Destroy(builtPages[inPageIdx].gameObject);
			builtPages.RemoveAt(inPageIdx);
            
			CoreSharedUtils.ClearAssets();
		}

		/// <summary>
		/// Page numbers outside 0 to totalPageCount - 1 spawn nothing. New pages appear far below
		/// the view and are inserted so builtPages stays sorted by pageIndex. With [1, 3] built,
		/// spawning 2 inserts it before 3 and spawning 4 appends it. A page number already built is
		/// inserted again after the existing one.
		/// </summary>
		private void SpawnPage(int inPageNumber)
		{
			spawningPage = true;
			
			if (inPageNumber >= 0 && inPageNumber < totalPageCount)
			{
				Vector3 offScreenPos = new Vector3 (0.0f, -10000.0f, 0.0f);
				UI_PageSystemPage newGridItem = (SharedUtils.Instance(pageSystemCloned.pageSystemItemPrefab, offScreenPos, CoreSharedUtils.Identity) as UI_PageSystemPage);
				
				if (builtPages.Count == 0)
				{
					builtPages.Add(newGridItem);
				}
				else
				{
					for (int builtGridIdx = 0; builtGridIdx < builtPages.Count; builtGridIdx++)
					{
						if (inPageNumber < builtPages[builtGridIdx].pageIndex)
						{
							builtPages.Insert(builtGridIdx, newGridItem);
							break;
						}
						else if (builtGridIdx == builtPages.Count - 1)
						{
							builtPages.Add(newGridItem);
							break;
						}
					}
				}

				newGridItem.Setup(this, itemPrefab, inPageNumber);
			}
			
			ResetPagePositions();
		}
		
		/// <summary>
		/// Starts a fresh list and spawns pages 0 to preloadPageCount - 1.
		/// </summary>
		private void SpawnPages()
		{
			builtPages = new List<UI_PageSystemPage>();
			for (int i = 0; i < preloadPageCount; i++)
			{
				SpawnPage(i);
			}
		}


		
		/// <summary>
		/// Destroys every child of the grid and empties the list. It does not change the current
		/// page index.
		/// </summary>
		public void DestroyPages()
		{
			if (pageSystemCloned != null) {
				SharedUtils.DestroyChildren(pageSystemCloned.grid.transform);
			}
			if (builtPages != null) {
				builtPages.Clear();
			}
			CoreSharedUtils.ClearAssets();
		}

		/// <summary>
		/// Each helper from here on forwards to built pages only, so pages outside the window are
		/// untouched.
		/// </summary>
		public void RefreshGridAndSortListOnPages() {
			if (builtPages == null) {
				return;
			}
            for (int i = 0; i < builtPages.Count; i++) {
                builtPages[i].RepositionGrid();
            }
        }

        /// <summary>
        /// Clears the selection on every built page.
        /// </summary>
        public void SetAllUnselected() {
            if (builtPages == null) {
                return;
            }
            for(int i = 0; i < builtPages.Count; i++) {
                builtPages[i].SetAllUnselected();
            }
        }

        /// <summary>
        /// Passes null as the avatar to every built page.
        /// </summary>
        public void UpdateAvatar() {
            if (builtPages == null) {
                return;
            }
            for (int i = 0; i < builtPages.Count; i++) {
                builtPages[i].UpdateAvatar(null);
            }
        }

        /// <summary>
        /// Passes the given avatar to every built page.
        /// </summary>
        public void UpdateAvatar(AvatarInfo inAvatarInfo) {
            if (builtPages == null) {
                return;
            }
            for (int i = 0; i < builtPages.Count; i++) {
                builtPages[i].UpdateAvatar(inAvatarInfo);
            }
        }

        /// <summary>
        /// Deselects on every built page.
        /// </summary>
        public void DeselectAll() {
            if (builtPages == null) {
                return;
            }
            for(int i = 0; i < builtPages.Count; i++) {
                builtPages[i].DeselectAll();
            }
        }
        
        /// <summary>
        /// Forwards the selected account to every built page.
        /// </summary>
        public void UpdateSelected(AccountListItem inAccountItem) {
            if (builtPages == null) {
                return;
            }
            for(int i = 0; i < builtPages.Count; i++) {
                builtPages[i].UpdateSelected(inAccountItem);
            }
        }
        
        /// <summary>
        /// Forwards the account deletion to every built page.
        /// </summary>
        public void DeleteAccount(AccountListItem inAccountItem) {
            if (builtPages == null) {
                return;
            }
            for (int i = 0; i < builtPages.Count; i++) {
                builtPages[i].DeleteAccount(inAccountItem);
            }
        }
        
        /// <summary>
        /// Asks every built page to refresh its shop items.
        /// </summary>
        public void RefreshShopItem() {
            if (builtPages == null) {
                return;
            }
            for (int i = 0; i < builtPages.Count; i++) {
                builtPages[i].RefreshShopItem();
            }
        }

        /// <summary>
        /// Concatenates each built page's assets in window order, so only built pages contribute.
        /// It returns an empty list when none are built.
        /// </summary>
        public List<T> GetPageItemAssets<T>() where T : class {
			List<T> assetList = new List<T>();
			if (builtPages == null) {
				return assetList;
			}
            for (int i = 0; i < builtPages.Count; i++) {
                List<T> pageAssetList = builtPages[i].GetPageItemAssets<T>();
                for (int j = 0; j < pageAssetList.Count; j++) {
					assetList.Add(pageAssetList[j]);
                }
            }
			return assetList;
        }

		/// <summary>
		/// Reads allSearchItems, not the filtered list, and skips entries whose info is missing or
		/// not a T.
		/// </summary>
		public List<T> GetAllPurchasableItemInfosAsType<T>() where T : class 
		{
			List<T> infoList = new List<T>();
			if (allSearchItems == null) {
				return infoList;
			}
			for (int i = 0; i < allSearchItems.Count; i++) {
				if (allSearchItems[i] == null) {
					continue;
				}
				if (allSearchItems[i].purchasableItemInfo != null) {
					T castedInfo = allSearchItems[i].purchasableItemInfo as T;
					if (castedInfo != null) {
						infoList.Add(castedInfo);
					}
                }
			}
			return infoList;
		}

        /// <summary>
        /// Index into allSearchItems. Pages and the filtered list are not updated until Refresh.
        /// </summary>
        public void RemoveSearchItem(int inIdx) {
            allSearchItems.RemoveAt(inIdx);
        }

        /// <summary>
        /// Appends a wrapped item, taking its searched state from the search button when one
        /// exists. orderIndex is not assigned, and nothing appears on screen until Refresh.
        /// </summary>
        public void AddItem<T>(T inItem) where T : class {
            if (allSearchItems == null) {
				allSearchItems = new List<UI_SearchItem.SearchItem>();
			}
			UI_SearchItem.SearchItem searchItem = UI_SearchItem.GetNewSearchItem(inItem);
			if (searchItem != null) {
				if (uiBtnInventorySearch != null) {
					searchItem.searched = uiBtnInventorySearch.IsSearched(searchItem);
				}

				if (!allSearchItems.Contains(searchItem)) {
					allSearchItems.Add(searchItem);
				}
			}
        }

        /// <summary>
        /// Matches the item by the field its type carries and removes only the first match. A type
        /// not listed here removes nothing.
        /// </summary>
        public void RemoveItem<T>(T inItem) where T : class {
            UI_Trade_Item tradeItem = inItem as UI_Trade_Item;
            PurchasedItemInfo itemInfo = inItem as PurchasedItemInfo;
            HotspotItemInfo hotspotInfo = inItem as HotspotItemInfo;
            UI_Inbox_Item uiInboxItem = inItem as UI_Inbox_Item;
            UI_Btn_EBook uiBtnEBook = inItem as UI_Btn_EBook;
            UI_ItemEditor_Btn_ItemSelect uiBtnIEItem = inItem as UI_ItemEditor_Btn_ItemSelect;

			for (int i = 0; i < allSearchItems.Count; i++) {
                if (tradeItem != null) {
                    if (tradeItem.purchasedItemInfo == allSearchItems[i].purchasableItemInfo) {
                        RemoveSearchItem(i);
                        break;
                    }
                }
                else if (itemInfo != null) {
                    if (itemInfo == allSearchItems[i].purchasableItemInfo) {
                        RemoveSearchItem(i);
                        break;
                    }
                }
                else if (hotspotInfo != null) {
                    if (hotspotInfo == allSearchItems[i].hotSpotItemInfo) {
                        RemoveSearchItem(i);
                        break;
                    }
                }
                else if (uiInboxItem != null) {
					var jInfo = uiInboxItem.jagInfo;
					if (jInfo == null) {
						continue;
					}
                    if (jInfo == allSearchItems[i].jagInfo) {
                        RemoveSearchItem(i);
                        break;
                    }
                }
                else if (uiBtnEBook != null) {
                    if (uiBtnEBook.ebookDef == null) {
                        continue;
                    }
                    if (allSearchItems[i].ebookDef == uiBtnEBook.ebookDef) {
                        RemoveSearchItem(i);
                        break;
                    }
                }
                else if (uiBtnIEItem != null) {
                    if (uiBtnIEItem.itemDef == null) {
                        continue;
                    }
                    if (allSearchItems[i].itemEditorDef == uiBtnIEItem.itemDef) {
                        RemoveSearchItem(i);
                        break;
                    }
                }
            }
        }


		//UIGrid Events

		public void OnPageFinished() {
			// Clears the centering flag, then settles the current page.
			centeringPage = false;
			OnSpringFinished();
		}

		/// <summary>
		/// inIdx is a list position in builtPages. Out-of-range values skip centering but still run
		/// the asset cleanup.
		/// </summary>
		public void CenterOnPage(int inIdx) {
            if (builtPages == null) {
                return;
            }
            if (inIdx >= 0 && inIdx < builtPages.Count) {
                pageSystemCloned.centerOnChild.CenterOn(builtPages[inIdx].transform);
			}
            CoreSharedUtils.ClearAssets(false, true);
        }

		/// <summary>
		/// Hides the arrow buttons in MUpdate while a drag is in progress.
		/// </summary>
		public void OnDragStarted()
		{
			draggingPage = true;
		}

		/// <summary>
		/// Lets MUpdate show the arrows again.
		/// </summary>
		public void OnDragFinished()
		{
			draggingPage = false;
		}

		/// <summary>
		/// Adopts the page the scroll view settled on. If it is more than one page from the current
		/// one, it advances only one page and recenters: current 2 and centered 4 gives a
		/// difference of 2, so page 3 becomes current. This keeps the window roll in AddPage to one
		/// step per change.
		/// </summary>
		public void OnSpringFinished()
		{
			if(pageSystemCloned == null || pageSystemCloned.centerOnChild == null || pageSystemCloned.centerOnChild.centeredObject == null) {
                return;
            }
			centeredPage = pageSystemCloned.centerOnChild.centeredObject.GetComponent<UI_PageSystemPage>();
			if (centeredPage == null) {
				return;
			}
			if (centeredPage.pageIndex != currentPageIndex) {
				int pageIndexDifference = centeredPage.pageIndex - currentPageIndex;
				
				//Page halfway in, went to far
				if (pageIndexDifference > 1) {
					int newPageIndex = currentPageIndex + 1;
					SetCurrentPageIndex(newPageIndex);
					int centeredPageIndex = GetCurrentPageNumberIndex(newPageIndex);
					CenterOnPage(centeredPageIndex);
				}
				//Page halfway in, went to far
				else if(pageIndexDifference < -1){
					int newPageIndex = currentPageIndex - 1;
					SetCurrentPageIndex(newPageIndex);
					int centeredPageIndex = GetCurrentPageNumberIndex(newPageIndex);
					CenterOnPage(centeredPageIndex);
				}
				else {
					SetCurrentPageIndex(centeredPage.pageIndex);
				}
			}
		}
	}

	/// <summary>
	/// Assigned by InstancePageSystem. MUpdate does nothing while it is null.
	/// </summary>
	public PageSystemInfo pageSystemInfo { get; set; }

	//Monobehaviour

	public override void MOnEnable()
	{
		// Subscribes to the scroll view and centering events; MOnDisable removes the same
		// handlers.
		base.MOnEnable();
		centerOnChild.onFinished += OnPageFinished;
		scrollView.onDragStarted += OnDragStarted;
		scrollView.onDragFinished += OnDragFinished;
    }
    
	/// <summary>
	/// Unsubscribes the handlers added in MOnEnable.
	/// </summary>
	public override void MOnDisable()
	{
		base.MOnDisable();
		centerOnChild.onFinished -= OnPageFinished;
		scrollView.onDragStarted -= OnDragStarted;
		scrollView.onDragFinished -= OnDragFinished;
	}

	/// <summary>
	/// Runs the shared asset cleanup when the clone is destroyed.
	/// </summary>
	public override void MOnDestroy()
	{
		base.MOnDestroy();

        CoreSharedUtils.ClearAssets(false, false);
	}

	/// <summary>
	/// Rolls the page window, then shows an arrow only when not dragging or centering and a page
	/// exists in that direction. On page 0 of 3 in a horizontal layout, only the right button
	/// shows.
	/// </summary>
	public override void MUpdate()
	{
		base.MUpdate();
		
		if (pageSystemInfo == null)
			return;
		
		pageSystemInfo.AddPage();
		
		bool arrangementIsVertical = pageSystemInfo.pageArrangment == UIGrid.Arrangement.Vertical;
		bool btnPageLActive = !pageSystemInfo.centeringPage &&
				              !pageSystemInfo.draggingPage &&
		                      pageSystemInfo.currentPageIndex > 0;
		
		bool btnPageRActive = !pageSystemInfo.centeringPage &&
		                      !pageSystemInfo.draggingPage &&
		                      pageSystemInfo.currentPageIndex < pageSystemInfo.totalPageCount - 1;

		bool isLPageHorizontal = btnPageLActive && !arrangementIsVertical;
		bool isRPageHorizontal = btnPageRActive && !arrangementIsVertical;
		bool isLPageVertical = btnPageLActive && arrangementIsVertical;
		bool isRPageVertical = btnPageRActive && arrangementIsVertical;

		SharedUtils.SetActiveUI(btnPageL, isLPageHorizontal);
		SharedUtils.SetActiveUI(btnPageR, isRPageHorizontal);
		SharedUtils.SetActiveUI(btnPageU, isLPageVertical);
		SharedUtils.SetActiveUI(btnPageD, isRPageVertical);
	}

	//Buttons and Events

	public void OnClick_NextPage() {
		// Forwards to NextPage.
		pageSystemInfo.NextPage();
	}
	
	/// <summary>
	/// Forwards to PriorPage.
	/// </summary>
	public void OnClick_PriorPage() {
		pageSystemInfo.PriorPage();
	}

	/// <summary>
	/// Forwards to the info object; inIdx is a built-list position.
	/// </summary>
	private void CenterOnPage(int inIdx) {
		pageSystemInfo.CenterOnPage(inIdx);
	}

	/// <summary>
	/// Event handler forwarding to the info object.
	/// </summary>
	private void OnDragStarted()
	{
		pageSystemInfo.OnDragStarted();
	}

	/// <summary>
	/// Event handler forwarding to the info object.
	/// </summary>
	private void OnDragFinished()
	{
		pageSystemInfo.OnDragFinished();
	}

	/// <summary>
	/// Runs when centerOnChild finishes moving to a page.
	/// </summary>
	private void OnPageFinished()
	{
		pageSystemInfo.OnPageFinished();
	}
}
