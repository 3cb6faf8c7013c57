/*
 * Runs a search text field that filters a paged item list. It uses whichever of UIInputAJ or
 * UIInput it finds, and prefers UIInputAJ. Every search goes through Search, which starts
 * SearchCoroutine on the shared GCR runner. The coroutine waits until a page system or an
 * onSearchManual listener exists, reads the selected sort tag, and skips the work when the text
 * has not changed in a useful way. It then hands the matching items to pageSystemInfo and fires
 * onSearchManual. MUpdate keeps search mode in step with input focus each frame. The localized
 * placeholder string is tracked so that a user who types it exactly still gets it treated as a
 * query.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_InventorySearch : ManagedBehaviour
{
    /// <summary>
    /// Supplies allSearchItems and applies filtered results; SearchCoroutine waits frame by frame
    /// until it is assigned.
    /// </summary>
    public UI_PageSystem.PageSystemInfo pageSystemInfo { get; set; }

    /// <summary>
    /// Whether search mode is open (offset position moved, object groups swapped); MUpdate flips it
    /// to match input focus.
    /// </summary>
    private bool _searchOn;
    /// <summary>
    /// Text of the last finished search pass, recorded even when filtering was skipped. It is used
    /// to skip repeats, to spot one appended character, and to rerun after sort or duplicate
    /// changes.
    /// </summary>
    private string _lastSearchString = string.Empty;
    /// <summary>
    /// Starts at -1, so the zero-result shortcut cannot fire before the first real search.
    /// </summary>
    private int resultCount = -1;
    /// <summary>
    /// Localized placeholder, reloaded by Setup on every enable.
    /// </summary>
    private string defaultSearchString = string.Empty;
    private UIInputAJ _inputAJ;
    private UIInput _input;
    /// <summary>
    /// Sort ID captured by the last search, reused by IsSearched.
    /// </summary>
    private string _lastSortTag = string.Empty;
    private bool _isSearching;

    public string CurrentSearchString { get { return _lastSearchString; } }

    public Transform searchOffsetObject;
    public GameObject[] objectsOffDuringSearch;
    public GameObject[] objectsOnDuringSearch;
    public Vector3 searchingPosition;
    /// <summary>
    /// Position of searchOffsetObject saved when search opens and restored when it closes.
    /// </summary>
    private Vector3 defaultOffsetPosition = Vector3.zero;

    public UIButton buttonClear;

    /// <summary>
    /// True only when the user typed the placeholder text themselves, so it counts as a query
    /// instead of as an empty field.
    /// </summary>
    private bool defaultStringTyped;

    /// <summary>
    /// Set by BtnClicked_ClearSearch on the UIInput path; MUpdate consumes it on its next run.
    /// </summary>
    private bool refocusInput;

    public GameObject groupInput;

    /// <summary>
    /// Only when no UIInputAJ exists does it look for UIInput, so at most one of the two fields is
    /// non-null. Both receive characterLimit.
    /// </summary>
    public override void MAwake()
    {
        base.MAwake();
        _inputAJ = gameObject.GetComponent<UIInputAJ>();

        if (_inputAJ != null)
            _inputAJ.characterLimit = characterLimit;

        if (_inputAJ == null)
        {
            _input = gameObject.GetComponent<UIInput>();
            if (_input != null)
                _input.characterLimit = characterLimit;
        }

        // Resets the duplicates toggle and queues a forced search of the current last string.
        DisableShowDups();

        //Make clear button larger
        
        if (buttonClear != null)
            buttonClear.GetComponent<BoxCollider>().size = new Vector3(100, 100);

        //Make BoxCollider deeper
        BoxCollider boxCollider = GetComponent<BoxCollider>();
        // Only the height is raised to 100 and the width is kept; the two-argument Vector3 also
        // sets depth to 0.
        if (boxCollider)
        {
            if (boxCollider.size.y < 100)
                boxCollider.size = new Vector3(boxCollider.size.x, 100);
        }
    }

    public override void MOnEnable()
    {
        base.MOnEnable();
      
        // The sort-change listener is registered only when a sort list is assigned, mirroring the
        // removal in MOnDisable.
        if (sortList != null)
            CoreMessageManager.AddListener("SortListFilterItems", OnFilterItems);

        Setup();

        // If the field still holds real text when re-enabled, _lastSearchString is set to it
        // first. The forced Search then matches the last string, so it neither waits nor gets
        // skipped.
        if (_inputAJ != null && _inputAJ.text != defaultSearchString && !string.IsNullOrEmpty(_inputAJ.text))
        {
            _lastSearchString = _inputAJ.text;
            Search(_lastSearchString, true);
        } 
        else if (_input != null && _input.value != defaultSearchString && !string.IsNullOrEmpty(_input.value))
        {
            _lastSearchString = _input.value;
            Search(_lastSearchString, true);
        }

    }

    public override void MOnDisable()
    {
        base.MOnDisable();
        if (sortList != null)
            CoreMessageManager.RemoveListener("SortListFilterItems", OnFilterItems);
    }

    public override void MUpdate()
    {
        base.MUpdate();

        // Refocusing is deferred to here and run on the GCR runner rather than on this component.
        if (refocusInput)
        {
            GCR.instance.StartCoroutine(RefocusInput());
            refocusInput = false;
        }

        bool isEmpty = false;

        if (_inputAJ != null)
        {
            // Gaining focus opens search mode and losing it closes it, so the toggle fires once
            // per focus change.
            if (isFocused && !_searchOn)
                BtnCLicked_ToggleSearch();
            else if (!isFocused && _searchOn)
                BtnCLicked_ToggleSearch();

            // Say the placeholder were "Search": an untyped "Search" counts as empty and hides the
            // clear button, while a typed one keeps the button shown.
            isEmpty = (string.IsNullOrEmpty(_inputAJ.text)) || (!defaultStringTyped && _inputAJ.text == defaultSearchString);
        }
        else if (_input != null)
        {
            if (isFocused && !_searchOn)
                BtnCLicked_ToggleSearch();
            else if (!isFocused && _searchOn)
                BtnCLicked_ToggleSearch();

            isEmpty = (string.IsNullOrEmpty(_input.value)) || (!defaultStringTyped && _input.value == defaultSearchString);
        }

       
        SharedUtils.SetActiveUI(buttonClear.gameObject, !isEmpty);
    }

    private void Setup()
    {
        if (_inputAJ != null)
            defaultSearchString = LocalizationChartData.GetString(_inputAJ.defaultTextDefID);
        else if (_input != null)
            defaultSearchString = LocalizationChartData.GetString(_input.defaultTextDefID);
    }

    /// <summary>
    /// Sort order changed: force a rerun with the same text so the new sort tag applies.
    /// </summary>
    private void OnFilterItems(Message inMessage)
    {
        Search(_lastSearchString, true);
    }

    public void OnSearchChanged()
    {
        if (_inputAJ != null)
        {
            // Treats the placeholder as typed only when the previous search was the placeholder
            // minus its last letter, as with "Searc" then "Search". Reaching the placeholder any
            // other way clears the flag.
            if (_inputAJ.text == defaultSearchString && _lastSearchString == defaultSearchString.Substring(0, defaultSearchString.Length - 1))
                defaultStringTyped = true;
            else if (_inputAJ.text == defaultSearchString)
                defaultStringTyped = false;

            Search(_inputAJ.text);
        }
        else if (_input != null)
        {
            if (_input.value == defaultSearchString && _lastSearchString == defaultSearchString.Substring(0, defaultSearchString.Length - 1))
                defaultStringTyped = true;
            else if (_input.value == defaultSearchString)
                defaultStringTyped = false;

            Search(_input.value);
        }
    }

    /// <summary>
    /// Shows the placeholder while focused and an empty field otherwise.
    /// </summary>
    private void SetSearchToDefault()
    {
        if (_inputAJ != null)
        {
            if (isFocused)
                _inputAJ.text = defaultSearchString;
            else
                _inputAJ.text = string.Empty;
        }
        else if (_input != null)
        {
            if (isFocused)
                _input.value = defaultSearchString;
            else
                _input.value = string.Empty;
        }
    }

    /// <summary>
    /// Tests one item against the last search text and sort tag, so items built later can apply the
    /// current filter.
    /// </summary>
    public bool IsSearched(UI_SearchItem.SearchItem inSearchItem)
    {
        return UI_SearchItem.FoundSearchItem(inSearchItem, _lastSearchString, _lastSortTag);
    }

    private void Search(string inString, bool inForceSearch = false)
    {
        // ShowDups is read now, at call time, not when the coroutine resumes.
        GCR.instance.StartCoroutine(SearchCoroutine(inString, inForceSearch, this.ShowDups));
    }

    private IEnumerator SearchCoroutine(string inString, bool inForceSearch, bool inShowOnlyDuplicates)
    {
        if (this == null || gameObject == null || !gameObject.activeInHierarchy)
            yield break;

        if (_isSearching)
        {
        }

        _isSearching = true;

        // Waits frame by frame until pageSystemInfo or onSearchManual is set, and gives up if the
        // object goes inactive during the wait. A forced search of the string already searched
        // (queued on awake) does not wait: a list built later starts with every item shown.
        while (pageSystemInfo == null && (onSearchManual == null || onSearchManual.Count == 0) && !(inForceSearch && inString == _lastSearchString))
        {
            if (this == null || gameObject == null || !gameObject.activeInHierarchy)
            {
                _isSearching = false;
                yield break;
            }               

            yield return null;
        }

        string sortTag = string.Empty;

        if (sortList != null)
        {
            if(sortList!= null && sortList.sortInfos.Count > 0)
            {
                // IndexOf gives -1 when the selected button is not in the list; the clamp turns
                // that into 0 and caps the index at the last sort entry.
                int index = sortList.SortButtons.IndexOf(sortList.selectedButton);
                index = Mathf.Clamp(index, 0, sortList.sortInfos.Count -1);

                if(index < sortList.sortInfos.Count)
                {
                    sortTag = sortList.sortInfos[index].sortID;
                }
            }

            _lastSortTag = sortTag;
        }

        bool addedToLast = false;
        // With the last search "ca", input "cat" sets this flag; a single character never does
        // because the length must exceed 1.
        if (inString.Length > 1 && _lastSearchString == inString.Substring(0, inString.Length - 1))
            addedToLast = true;

        bool doSearch = true;
        // && binds tighter than ||, giving four skip cases: empty text after an untyped
        // placeholder, an untyped placeholder, unchanged text, or one appended character after
        // zero results. Any of them filters only when forced.
        if (string.IsNullOrEmpty(inString)
            && _lastSearchString == defaultSearchString
            && !defaultStringTyped
            || inString == defaultSearchString
            && !defaultStringTyped
            || inString == _lastSearchString
            || (addedToLast && resultCount == 0))
        {
            doSearch = inForceSearch;
        }

        if (doSearch)
        {
            // Stays 0 when no page system exists, so later appended characters are skipped.
            resultCount = 0;

            if (pageSystemInfo != null)
            {
                List<UI_SearchItem.SearchItem> items = UI_SearchItem.UpdateSearchItems(pageSystemInfo.allSearchItems, inString, sortTag);
                resultCount = items.Count;

                pageSystemInfo.Search(items, inShowOnlyDuplicates);
            }
        }

        // Recorded even when filtering was skipped, so the next call compares against this text.
        _lastSearchString = inString;

        // Listeners run after every pass that gets this far, skipped or not.
        EventDelegate.Execute(this.onSearchManual);

        _isSearching = false;
    }

    /// <summary>
    /// UIInputAJ: empties the text and hides the input group unless the field is focused. UIInput:
    /// empties it and schedules a refocus through MUpdate.
    /// </summary>
    public void BtnClicked_ClearSearch()
    {
        if (_inputAJ != null)
        {
            _inputAJ.text = string.Empty;
            if (_inputAJ.isFocused)
            {

            }
            else
                ShowInput(false);
        }
        else if(_input != null)
        {
            _input.value = String.Empty;
            refocusInput = true;
        }

        defaultStringTyped = false;     
    }

    /// <summary>
    /// Selects the field, waits one frame and selects it again, so a selection change made later in
    /// the same frame is overridden.
    /// </summary>
    private IEnumerator RefocusInput()
    {
        if (_inputAJ != null)
            UICamera.selectedObject = _inputAJ.gameObject;
        else if (_input != null)
            UICamera.selectedObject = _input.gameObject;

        yield return null;

        if (_inputAJ != null)
            UICamera.selectedObject = _inputAJ.gameObject;
        else if (_input != null)
            UICamera.selectedObject = _input.gameObject;
    }

    /// <summary>
    /// Searches the empty string; unless forced, it is skipped when the last search was already
    /// empty.
    /// </summary>
    public void External_ShowAll(bool inForce)
    {
        SearchShowAll(inForce);
    }

    public UIButton buttonShowDuplicates;
    public GameObject groupShowDuplicatesDisabled;

    private void SearchShowAll(bool inForce = false)
    {
        Search(string.Empty, inForce);
    }

    /// <summary>
    /// UIInput has no focus flag here, so being the UICamera selected object counts as focus.
    /// </summary>
    private bool isFocused
    {
        get
        {
            if (_inputAJ != null)
                return _inputAJ.isFocused;
            else if (_input != null)
                return (UICamera.selectedObject == _input.gameObject);
            else
                return false;
        }
    }

    /// <summary>
    /// On the UIInput path only focusing is applied; passing false leaves the selection as it is.
    /// </summary>
    private void SetFocused(bool inFocused)
    {
        if (_inputAJ != null)
            _inputAJ.isFocused = inFocused;
        else if (_input != null)
        {
            if (inFocused)
                UICamera.selectedObject = _input.gameObject;
        }
            
    }

    public void BtnCLicked_FocusInput()
    {
        GCR.instance.StartCoroutine(RefocusInput());
    }

    /// <summary>
    /// forceClose always closes; otherwise the mode flips. The input group is shown in both
    /// directions.
    /// </summary>
    public void BtnCLicked_ToggleSearch(bool forceClose = false)
    {
        if (forceClose)
            _searchOn = false;
        else
            _searchOn = !_searchOn;

        SetFocused(_searchOn);

        ShowInput(true);

        if (!_searchOn)
        {
            // An empty field on close restores the full list and the placeholder.
            // SetSearchToDefault reads the focus state that SetFocused just changed.
            if (_inputAJ != null && string.IsNullOrEmpty(_inputAJ.text))
            {
                SearchShowAll();
                SetSearchToDefault();
            }
            else if (_input != null && string.IsNullOrEmpty(_input.value))
            {
                SearchShowAll();
                SetSearchToDefault();
            }

            searchOffsetObject.localPosition = defaultOffsetPosition;
        }
        else
        {
            //emptify the input if no text was typed
            if (_inputAJ != null && _inputAJ.label.text == defaultSearchString && !defaultStringTyped)
                _inputAJ.text = string.Empty;
            else if (_input != null && _input.label.text == defaultSearchString && !defaultStringTyped)
                _input.value = string.Empty;

            // Saved before moving, so closing returns the object to where it was when search
            // opened.
            defaultOffsetPosition = searchOffsetObject.localPosition;
            searchOffsetObject.localPosition = searchingPosition;
        }

        // Hides one group and shows the other to match the new mode.
        for (int i = 0; i < objectsOffDuringSearch.Length; i++)
        {
            SharedUtils.SetActiveUI(objectsOffDuringSearch[i], !_searchOn);
        }

        for (int i = 0; i < objectsOnDuringSearch.Length; i++)
        {
            SharedUtils.SetActiveUI(objectsOnDuringSearch[i], _searchOn);
        }
    }
    private bool _showDups;

    /// <summary>
    /// Always false while buttonShowDuplicates is unassigned, whatever _showDups holds.
    /// </summary>
    public bool ShowDups
    {
        get
        {
            return buttonShowDuplicates != null && _showDups;
        }
    }

    /// <summary>
    /// Called after each search pass; a non-empty list also releases SearchCoroutine from waiting
    /// for pageSystemInfo.
    /// </summary>
    public List<EventDelegate> onSearchManual = new List<EventDelegate>();

    /// <summary>
    /// The disabled group is visible while duplicates are off; the last search is forced to rerun
    /// with the new setting.
    /// </summary>
    public void BtnClicked_ToggleShowDups()
    {
        if (buttonShowDuplicates == null)
            return;

        _showDups = !_showDups;
        SharedUtils.SetActiveUI(groupShowDuplicatesDisabled, !_showDups);

        Search(_lastSearchString, true);
    }

    public void BtnCLicked_HideInput()
    {
        BtnClicked_ClearSearch();
    }


    /// <summary>
    /// Same reset as the toggle, but always to off; it does nothing when no duplicates button is
    /// assigned.
    /// </summary>
    private void DisableShowDups()
    {
        if (buttonShowDuplicates == null)
            return;

        _showDups = false;
        SharedUtils.SetActiveUI(groupShowDuplicatesDisabled, !_showDups);

        Search(_lastSearchString, true);
    }

    private void ShowInput(bool inValue)
    {
        if (groupInput != null)
            SharedUtils.SetActiveUI(groupInput, inValue);
    }

    public UI_SortList sortList;

    /// <summary>
    /// Applied to whichever input component MAwake finds.
    /// </summary>
    public int characterLimit = 15;
}
