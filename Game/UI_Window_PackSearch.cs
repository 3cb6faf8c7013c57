/*
 * Shows pack search results in a scrolling grid, with a row of allegiance filter buttons, a text
 * search and two sort buttons. Every search goes through PackManager.SearchForPacks. The reply
 * arrives as a PackSearchMessage, which starts the DisplayPacks coroutine to rebuild the list.
 * Setup stores the starting allegiance before MStart sends the first search. MUpdate passes later
 * allegiance changes to the filter buttons by comparing the desired and current values, and the
 * sort buttons re-run DisplayPacks on a copy of the last results without a new request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using FENSANOR.NGUI;

public class UI_Window_PackSearch : AJPWWindow
{
    public UI_Btn_PackAllegianceFilter packAllegianceFilterPrefab;
    public UI_Btn_PackAvailable packAvailablePrefab;

    public UIGrid packAllegianceGrid;
    public UIGrid packAvailableGrid;
    List<UI_Btn_PackAllegianceFilter> _packAllegianceFilters = new List<UI_Btn_PackAllegianceFilter>();
    List<UI_Btn_PackAvailable> _packsAvailable = new List<UI_Btn_PackAvailable>();

    public UI_UserInput inputSearch;

    /// <summary>
    /// _initialAllegiance is restored by BtnClicked_Back. _desiredAllegiance is written by Setup
    /// and by filter clicks. _currentAllegiance trails it until MUpdate pushes the change to the
    /// filter buttons.
    /// </summary>
    PackAlpha _initialAllegiance;
    PackAlpha _desiredAllegiance;
    PackAlpha _currentAllegiance;

    /// <summary>
    /// True while DisplayPacks is running; a reply that arrives during that time is dropped, not
    /// queued.
    /// </summary>
    bool _refreshingPackSearch;
    public UIScrollView packAvailableScroll;

    /// <summary>
    /// Static, so it is shared by every instance and outlives the window; it is null until the
    /// first reply and afterwards holds the last displayed results, unlocked packs first.
    /// </summary>
    static public List<PackInfo> searchedPackInfos { get; private set; }

    // Filtering options for UI_Window_PackSearch
    public enum ESortType
    {
        ALPHABETIC, // Search by name alphabetically (default)
        SIZE // Search by size
    }
    ESortType _sortType;

    #region Setup
    /// <summary>
    /// Must run before MStart, whose first search uses _initialAllegiance; without it that search
    /// uses the default PackAlpha value.
    /// </summary>
    public void Setup(PackAlpha inAlpha)
    {
        _initialAllegiance = inAlpha;
        _desiredAllegiance = inAlpha;
    }
    #endregion

    #region Unity Calls
    public override void MStart()
    {
        base.MStart();
        _sortType = ESortType.ALPHABETIC;

        // Registered before the first search is sent so that its reply is handled; MOnDestroy
        // removes it with the same key.
        CoreMessageManager.AddListener<PackSearchMessage>("Network.#ps", OnPackSearch);
        GetFilters();
        SingletonManagerBase<PackManager>.instance.SearchForPacks(_initialAllegiance, string.Empty, true);
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        CoreMessageManager.RemoveListener<PackSearchMessage>("Network.#ps", OnPackSearch);
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        UI_HUD.instance.Loading(false);
    }

    #region buttons
    public void BtnClicked_OnInputSubmit()
    {
        // A text search always uses PackAlpha.ANY and leaves _desiredAllegiance and the
        // highlighted filter unchanged.
        SingletonManagerBase<PackManager>.instance.SearchForPacks(PackAlpha.ANY, inputSearch.Text);
    }
    #endregion

    #region Search
    public void OnPackSearch(PackSearchMessage msg)
    {
        StartCoroutine(DisplayPacks(msg.Packs));
    }

    /// <summary>
    /// Splits the reply into unlocked and locked packs, sorts each part by _sortType, and stores
    /// unlocked then locked in searchedPackInfos. It then spawns one row per non-null entry.
    /// Example, alphabetic: locked B, unlocked C, unlocked A gives A, C, B.
    /// </summary>
    public IEnumerator DisplayPacks(PackInfo[] inPackInfos)
    {
        if (_refreshingPackSearch)
        {
            yield break;
        }
        _refreshingPackSearch = true;


        // The static list is cleared here, so a caller that wants to redisplay it must pass a
        // copy, as the sort buttons do.
        if (searchedPackInfos != null)
            searchedPackInfos.Clear();
        else
            searchedPackInfos = new List<PackInfo>();

        // generate locked and unlocked lists from reply
        List<PackInfo> lLockedPacks = new List<PackInfo>();
        List<PackInfo> lUnlockedPacks = new List<PackInfo>();
        for (int i = 0; i < inPackInfos.Length; i++)
        {
            if (inPackInfos[i].locked)
            {
                lLockedPacks.Add(inPackInfos[i]);
            }
            else
            {
                lUnlockedPacks.Add(inPackInfos[i]);
            }
        }

        // destroy any current spawned/available packs and clear
        _packsAvailable.Clear();
        SharedUtils.DestroyChildren(packAvailableGrid.transform);

        // create the master list for the window
        if (_sortType == ESortType.SIZE)
        {
            lLockedPacks.Sort(Sort_Size);
            lUnlockedPacks.Sort(Sort_Size);
        }
        else
        {
            lLockedPacks.Sort(Sort_Alphabetic);
            lUnlockedPacks.Sort(Sort_Alphabetic);
        }

        searchedPackInfos.AddRange(lUnlockedPacks);
        searchedPackInfos.AddRange(lLockedPacks);

        // Waits one frame between destroying the old rows and spawning the new ones.
        yield return null;

        // Reset this scroll list in case it was at a lower position
        packAvailableScroll.ResetPosition();

        // create our new collection
        for (int i = 0; searchedPackInfos != null && i < searchedPackInfos.Count; i++)
        {
            PackInfo pi = searchedPackInfos[i];

            if (pi == null)
                continue;

            // spawn the new pack UI object
            GameObject goClone = (GameObject)SharedUtils.Instance(packAvailablePrefab.gameObject);
            goClone.transform.parent = packAvailableGrid.transform;
            goClone.transform.localScale = packAvailablePrefab.transform.localScale;
            goClone.transform.localPosition = Vector3.zero;
            UI_Btn_PackAvailable uih = goClone.GetComponent<UI_Btn_PackAvailable>();
            if (uih != null)
            {
                uih.Setup(pi);
                _packsAvailable.Add(uih);
            }
        }

        // reset the table display
        packAvailableGrid.Reposition();
        // reset the scroll view
        packAvailableScroll.ResetPosition();

        _refreshingPackSearch = false;
    }

    /// <summary>
    /// Re-sorts the current results locally; ToArray takes the copy before DisplayPacks clears the
    /// list. Clicking the sort that is already active does nothing.
    /// </summary>
    public void BtnClicked_SortPackName() // Initial Sort Type
    {
        if (_sortType == ESortType.ALPHABETIC)
        {
            // Already sorted by this setting, nothing to do
            return;
        }

        _sortType = ESortType.ALPHABETIC;

        StartCoroutine(DisplayPacks(searchedPackInfos.ToArray()));
    }

    public void BtnClicked_SortPackSize() // Optional Sort Type
    {
        if (_sortType == ESortType.SIZE)
        {
            // Already sorted by this setting, nothing to do
            return;
        }

        _sortType = ESortType.SIZE;
        StartCoroutine(DisplayPacks(searchedPackInfos.ToArray()));
    }

    #region Sort
    public int Sort_Alphabetic(PackInfo a, PackInfo b)
    {
        string aStr = string.Empty; string bStr = string.Empty;
        if (a != null) aStr = a.NameForDisplay;
        if (b != null) bStr = b.NameForDisplay;
        // string.Compare is culture-sensitive; a null pack compares as an empty name, so it sorts
        // first.
        return string.Compare(aStr, bStr);
    }

    public int Sort_Size(PackInfo a, PackInfo b)
    {
        int aSize = 0; int bSize = 0;
        if (a != null) aSize = a.MemberCount;
        if (b != null) bSize = b.MemberCount;
        // Example: for packs with 3 and 7 members this returns a positive value, so the 7-member
        // pack comes first; a null pack counts as 0 members and sorts last.
        return bSize.CompareTo(aSize);  // swapped order to do decreasing order
    }
    #endregion
    #endregion
    #endregion

    #region Filter
    /// <summary>
    /// The loop includes count, so it creates six filter buttons for the PackAlpha values 0 through
    /// 5.
    /// </summary>
    void GetFilters()
    {
        int count = 5;
        for (int i = 0; i <= count; i++)
        {
            GameObject goClone = (GameObject)SharedUtils.Instance(packAllegianceFilterPrefab.gameObject);
            goClone.transform.parent = packAllegianceGrid.transform;
            goClone.transform.localScale = packAllegianceFilterPrefab.transform.localScale;
            UI_Btn_PackAllegianceFilter uih = goClone.GetComponent<UI_Btn_PackAllegianceFilter>();
            if (uih != null)
            {
                uih.Setup((PackAlpha)i);
                _packAllegianceFilters.Add(uih);
            }
        }
        packAllegianceGrid.Reposition();
    }

    public void BtnClicked_Allegiance(PackAlpha inAllegiance)
    {
        // Clicking the filter that is already selected switches back to ANY.
        if (inAllegiance == _currentAllegiance)
        {
            inAllegiance = PackAlpha.ANY;
        }

        _desiredAllegiance = inAllegiance;
        PackUtils.SetChildAllegianceColorWidgets(gameObject, inAllegiance);

        // Keeps any typed text in the new search; when inputSearch is null, the search uses the
        // allegiance only.
        if (inputSearch != null && inputSearch.Text.Length > 0)
        {
            SingletonManagerBase<PackManager>.instance.SearchForPacks(inAllegiance, inputSearch.Text);
        }
        else
        {
            SingletonManagerBase<PackManager>.instance.SearchForPacks(inAllegiance, string.Empty);
        }
    }
    #endregion

    public void BtnClicked_JoinPack(PackInfo inPackInfo)
    {
        PackManager.OpenPackInfo(inPackInfo);
    }

    #region Updates
    public override void MUpdate()
    {
        base.MUpdate();

        // Runs once per change: updates every filter button, then records the new value so later
        // frames skip this block.
        if (_currentAllegiance != _desiredAllegiance)
        {
            for (int i = 0; i < _packAllegianceFilters.Count; i++)
            {
                if (_packAllegianceFilters[i] == null)
                    continue;

                _packAllegianceFilters[i].SetSelected(_desiredAllegiance);
            }
            _currentAllegiance = _desiredAllegiance;
        }
    }
    #endregion

    public void BtnClicked_Back()
    {
        // Restores the allegiance that was passed to Setup before closing.
        PackUtils.SelectPackAllegiance(_initialAllegiance);
        Close();
    }

    public void BtnClicked_ClearSearch()
    {
        // Both branches search _currentAllegiance with empty text; the first branch also empties
        // the field.
        if (inputSearch != null && inputSearch.Text.Length > 0)
        {
            inputSearch.Text = string.Empty;
            SingletonManagerBase<PackManager>.instance.SearchForPacks(_currentAllegiance, string.Empty);
        }
        else
        {
            SingletonManagerBase<PackManager>.instance.SearchForPacks(_currentAllegiance, string.Empty);
        }
    }
}
