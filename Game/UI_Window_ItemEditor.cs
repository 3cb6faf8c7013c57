/*
 * Lets a user pick an item definition from one of four categories, adjust its icon placement with
 * sliders and a trackball, edit its color sets, and queue those edits to SBDataServer. MStart
 * fills a color-button grid and a paged list of item buttons from chart data. Choosing an item
 * through SetSelectedItem makes it CurrentDef, loads its model under item.itemParent, and syncs
 * the sliders, info label and color swatches. Edits change the ItemEditorDef wrapper and set its
 * modified flags; UpdateOriginalDef copies them onto the chart def when a preview is rebuilt, and
 * the save buttons send flagged defs of the current category.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENSANOR.NGUI;
using WyrmTale;

public class UI_Window_ItemEditor : AJPWWindow
{
    #region Variables

    /// <summary>
    /// Widgets for the color picker; SetSelectedColor uses currentSelection and prevSelection to
    /// unhighlight the old button before highlighting the new one.
    /// </summary>
    [System.Serializable]
    public struct ColorSelection
    {
        public UI_ItemEditor_Btn_SelectedColor[] selectedColors;
        public UI_ItemEditor_Btn_ColorSelect buttonPrefab;
        public UIGrid grid;
        public UIScrollView scrollView;
        public UI_ItemEditor_Btn_ColorSelect currentSelection;
        public UI_ItemEditor_Btn_ColorSelect prevSelection;
    }
    /// <summary>
    /// Preview and slider widgets for the selected item; itemObject is the first child that
    /// ReinstantiateObjectPreview finds under itemParent after loading.
    /// </summary>
    [System.Serializable]
    public struct Item
    {
        public UILabel labelName;
        public Transform itemParent;
        public GameObject itemObject;
        public UILabel labelInfo;
        public UISlider sliderPosX;
        public UISlider sliderPosY;
        public UISlider sliderScale;
        public UISlider sliderRotX;
        public UISlider sliderRotY;
        public UISlider sliderRotZ;
    }
    /// <summary>
    /// Label and button references for the item list; SetSelectedItem uses the two selection fields
    /// to move the highlight.
    /// </summary>
    [System.Serializable]
    public struct ItemSelection
    {
        public UILabel labelCurrentSelectedItem;
        public UI_ItemEditor_Btn_ItemSelect buttonPrefab;
        public UI_ItemEditor_Btn_ItemSelect currentSelection;
        public UI_ItemEditor_Btn_ItemSelect prevSelection;
    }
    [System.Serializable]
    public struct Sort
    {
        public UI_ItemEditor_SortButton selectedSortButton;
        public UI_ItemEditor_Sort sortScript;
    }
    /// <summary>
    /// Paged item list that BuildItemSelectionButtons destroys and recreates from CurrentDefList
    /// each time it runs.
    /// </summary>
    public UI_PageSystem.PageSystemInfo pageSystemInfoItems;
    public UI_Trackball trackball;
    /// <summary>
    /// OnTrackball reads its x and y Euler angles into the def's rotation; SetSelectedItem sets it
    /// from the def so dragging starts from the stored rotation.
    /// </summary>
    public Transform trackballTransform;
    public UILabel labelCurrentColorSet;
    public UILabel labelCurrentCategory;
    
    /// <summary>
    /// When non-null, the category lists keep only defs whose lowercased name contains this string;
    /// the string itself is compared as is.
    /// </summary>
    private string _searchString;

    public Item item;
    public ItemSelection itemSelection;
    public ColorSelection colorSelection;
    public Sort sort;
    /// <summary>
    /// Starts at AvatarAccessory; the setter also writes the category name to labelCurrentCategory,
    /// so assign through CurrentCat to keep the label in sync.
    /// </summary>
    private Category _currentCat = Category.AvatarAccessory;
    public Category CurrentCat { 
        get { return _currentCat; }
        set
        { 
            _currentCat = value;
            labelCurrentCategory.text = _currentCat.ToString();
        }
    }
    public ItemEditorDef _currentDef;
    /// <summary>
    /// Setting this also shows the def's name in item.labelName; it has to be set before
    /// CurrentColorSetIndex, whose accessors read the def's colorDefIDs.
    /// </summary>
    public ItemEditorDef CurrentDef { 
        get { return _currentDef; }
        set
        { 
            _currentDef = value;
            item.labelName.text = _currentDef.defName;
        }
    }
    
    private int _currentColorSetIndex = 0;
    /// <summary>
    /// Both accessors wrap the index into the def's colorDefIDs and refresh labelCurrentColorSet.
    /// With three sets, 3 becomes 0 and -1 becomes 2, which is how the Next and Prev buttons cycle.
    /// With no sets, 0 stays 0 and a negative index stays -1, the case BtnClicked_RemoveColorSet
    /// checks for.
    /// </summary>
    public int CurrentColorSetIndex
    {
        get
        {
            if (CurrentDef == null)
            {
                _currentColorSetIndex = 0;
            }
            if (_currentColorSetIndex >= _currentDef.colorDefIDs.Count)
            {
                _currentColorSetIndex = 0;
            }
            if (_currentColorSetIndex < 0)
            {
                _currentColorSetIndex = _currentDef.colorDefIDs.Count - 1;
            }
            labelCurrentColorSet.text = "Color Set " + _currentColorSetIndex;
            return _currentColorSetIndex;
        }
        set
        {
            _currentColorSetIndex = value;

            if (CurrentDef == null)
            {
                _currentColorSetIndex = 0;
            }
            if (_currentColorSetIndex >= _currentDef.colorDefIDs.Count)
            {
                _currentColorSetIndex = 0;
            }
            if (_currentColorSetIndex < 0)
            {
                _currentColorSetIndex = _currentDef.colorDefIDs.Count - 1;
            }
            labelCurrentColorSet.text = "Color Set " + _currentColorSetIndex;
        }
    }

    /// <summary>
    /// Returns the def's color set at the wrapped index, a list whose entries are ColorDef IDs;
    /// assigning an entry changes that set inside CurrentDef. Without a def it returns a new list
    /// of four copies of one default ID.
    /// </summary>
    private List<String> CurrentColorSet
    {
        get
        {
            if (CurrentDef == null)
            {
                List<String> temp = new List<string>();
                temp.Add("2965");
                temp.Add("2965");
                temp.Add("2965");
                temp.Add("2965");
                return temp;
            }
            return CurrentDef.colorDefIDs[CurrentColorSetIndex];
        }
    }
    /// <summary>
    /// Which entry of the current color set SetSelectedColor overwrites; set by
    /// SetColorSelectionIndex.
    /// </summary>
    private int _currentColorSelectionIndex = 0;

    /// <summary>
    /// Picks the cached list for CurrentCat; any value outside the four categories gives null.
    /// </summary>
    private List<ItemEditorDef> CurrentDefList
    {
        get
        {
            switch (CurrentCat)
            {
                case Category.AvatarAccessory:
                    return AvatarAccessories;
                    
                case Category.DenAccessory:
                    return DenAccessories;
                    
                case Category.Den:
                    return Dens;
                    
                case Category.Pet:
                    return Pets;
            }

            return null;
        }
    }
    private List<ItemEditorDef> _avatarAccessories = null;
    /// <summary>
    /// Built on first access by wrapping each avatar accessory def from chart data in an
    /// ItemEditorDef, filtered by _searchString; later calls return the cached list even if the
    /// search string has since changed.
    /// </summary>
    private List<ItemEditorDef> AvatarAccessories
    {
        get
        {
            if (_avatarAccessories == null)
            {
                _avatarAccessories = new List<ItemEditorDef>();
                for (int i = 0; i < ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.instance.defList.Count; i++)
                {
                    AvatarAccessoryDef originalDef = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.instance.defList[i];
                    if (_searchString == null || (_searchString != null && originalDef.defName.ToLower().Contains(_searchString)))
                    {
                        ItemEditorDef def = new ItemEditorDef()
                        {
                            defName = originalDef.defName,
                            defID = originalDef.defID,
                            bundleID = originalDef.bundleID,
                            colorDefIDs = originalDef.colorDefIDs,
                            originalDef = originalDef,
                            uiRotation = originalDef.uiRotation,
                            uiScale = originalDef.uiScale,
                            uiPosition = originalDef.uiPosition
                        };
                        _avatarAccessories.Add(def);
                    }
                }
            }
            return _avatarAccessories;
        }
    }

    private List<ItemEditorDef> _denAccessories = null;
    /// <summary>
    /// Same lazy, filtered build as AvatarAccessories, over den accessory defs.
    /// </summary>
    private List<ItemEditorDef> DenAccessories
    {
        get
        {
            if (_denAccessories == null)
            {
                _denAccessories = new List<ItemEditorDef>();
                for (int i = 0; i < ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.instance.defList.Count; i++)
                {
                    DenAccessoryDef originalDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.instance.defList[i];
                    if (_searchString == null || (_searchString != null && originalDef.defName.ToLower().Contains(_searchString)))
                    {
                        ItemEditorDef def = new ItemEditorDef()
                        {
                            defName = originalDef.defName,
                            defID = originalDef.defID,
                            bundleID = originalDef.bundleID,
                            colorDefIDs = originalDef.colorDefIDs,
                            originalDef = originalDef,
                            uiRotation = originalDef.uiRotation,
                            uiScale = originalDef.uiScale,
                            uiPosition = originalDef.uiPosition
                        };
                        _denAccessories.Add(def);
                    }
                }
            }
            return _denAccessories;
        }
    }

    private List<ItemEditorDef> _dens = null;
    /// <summary>
    /// Same lazy, filtered build over den defs, but colorDefIDs is not set, so each wrapper keeps
    /// its empty list; the color code paths skip the Den category.
    /// </summary>
    private List<ItemEditorDef> Dens
    {
        get
        {
            if (_dens == null)
            {
                _dens = new List<ItemEditorDef>();
                foreach(DenDef originalDef in ChartDataObject<DenDef, DenChartData>.instance.defList)
                {
                    if (_searchString == null || (_searchString != null && originalDef.defName.ToLower().Contains(_searchString)))
                    {
                        ItemEditorDef def = new ItemEditorDef()
                        {
                            defName = originalDef.defName,
                            defID = originalDef.defID,
                            bundleID = originalDef.bundleID,
                            originalDef = originalDef,
                            uiRotation = originalDef.uiRotation,
                            uiScale = originalDef.uiScale,
                            uiPosition = originalDef.uiPosition,
                        };
                        _dens.Add(def);
                    }
                }
            }
            return _dens;
        }
    }
    private List<ItemEditorDef> _pets = null;
    /// <summary>
    /// Same lazy, filtered build over the AvatarDef entries of the pet chart; like Dens,
    /// colorDefIDs stays empty and color code skips the Pet category.
    /// </summary>
    private List<ItemEditorDef> Pets
    {
        get
        {
            if (_pets == null)
            {
                _pets = new List<ItemEditorDef>();
                foreach (AvatarDef originalDef in ChartDataObject<AvatarDef, PetChartData>.instance.defList)
                {
                    if (_searchString == null || (_searchString != null && originalDef.defName.ToLower().Contains(_searchString)))
                    {
                        ItemEditorDef def = new ItemEditorDef()
                        {
                            defName = originalDef.defName,
                            defID = originalDef.defID,
                            bundleID = originalDef.bundleID,
                            originalDef = originalDef,
                            uiRotation = originalDef.uiRotation,
                            uiScale = originalDef.uiScale,
                            uiPosition = originalDef.uiPosition
                        };
                        _pets.Add(def);
                    }
                }
            }
            return _pets;
        }
    }
    #endregion

    #region Properties
    
    //The Singleton for this window once Init is called
    public static UI_Window_ItemEditor instance
    {
        // Assigned in MStart and cleared in MOnDestroy, so it is null before start and after
        // destruction.
        get ; private set;
    }
    #endregion

    #region Item Editor Def
    /// <summary>
    /// Editable copy of a chart def's name, IDs, icon placement and color sets, plus flags for
    /// which kind of edit is unsaved; originalDef links back to the def it was made from.
    /// </summary>
    public class ItemEditorDef : BundledDef
    {
        public BaseDef originalDef = null;
        public Vector3 uiRotation = CoreSharedUtils.Zero;
        public float uiScale = 0f;
        public Vector3 uiPosition = CoreSharedUtils.Zero;

        /// <summary>
        /// Set by the slider handlers and cleared by BtnClicekd_SaveIcon once that def's changes
        /// are queued.
        /// </summary>
        public bool wasModifiedIcon = false;
        /// <summary>
        /// Set by SetSelectedColor and cleared by BtnClicked_SaveColor after that def is written.
        /// </summary>
        public bool wasModifiedColor = false;
        /// <summary>
        /// Each inner list is one color set of ColorDef ID strings; the code that adds and reads
        /// sets works with four entries.
        /// </summary>
        public List<List<string>> colorDefIDs = new List<List<string>>();

        /// <summary>
        /// Copies the edited placement back onto originalDef by testing its runtime type in order;
        /// accessory defs also receive colorDefIDs, while den and avatar defs get only position,
        /// rotation and scale. A def of none of these types is left unchanged.
        /// </summary>
        public void UpdateOriginalDef()
        {
            AvatarAccessoryDef aa = originalDef as AvatarAccessoryDef;
            AvatarDef av = originalDef as AvatarDef;
            DenAccessoryDef da = originalDef as DenAccessoryDef;
            DenDef den = originalDef as DenDef;
            if (aa != null)
            {
                aa.uiPosition = uiPosition;
                aa.uiRotation = uiRotation;
                aa.uiScale = uiScale;
                aa.colorDefIDs = colorDefIDs;
            }
            else if(da != null)
            {
                da.uiPosition = uiPosition;
                da.uiRotation = uiRotation;
                da.uiScale = uiScale;
                da.colorDefIDs = colorDefIDs;
            }
            else if (den != null)
            {
                den.uiPosition = uiPosition;
                den.uiRotation = uiRotation;
                den.uiScale = uiScale;
            }
            else if (av != null)
            {
                av.uiPosition = uiPosition;
                av.uiRotation = uiRotation;
                av.uiScale = uiScale;
            }
        }
    }
    /// <summary>
    /// ToggleCategory steps through these in the listed order and wraps from Pet back to
    /// AvatarAccessory.
    /// </summary>
    public enum Category
    {
        AvatarAccessory,
        DenAccessory,
        Den,
        Pet
    }
    #endregion

    
    #region MonoBehaviour
    
    /// <summary>
    /// Registers the singleton, sets the starting category through the property so its label
    /// updates, starts both button-building coroutines, hooks the trackball, and numbers the
    /// selected-color buttons. The coroutines wait for chart data themselves, so MStart returns at
    /// once.
    /// </summary>
    public override void MStart()
    {
        instance = this;
        CurrentCat = Category.AvatarAccessory;
        StartCoroutine(BuildColorSelectionButtons());
        StartCoroutine(BuildItemSelectionButtons());
        trackball.onTrackball += OnTrackball;
        AssignSelectedColorButtons();
    }

    /// <summary>
    /// Clears the singleton so instance does not refer to a destroyed window.
    /// </summary>
    public override void MOnDestroy()
    {
        base.MOnDestroy();

        instance = null;
    }
    #endregion
    
    #region Monobehaviour Coroutine
    /// <summary>
    /// Waits until the color chart exists, then creates one button per ColorDef under the grid,
    /// each named after its def.
    /// </summary>
    private IEnumerator BuildColorSelectionButtons()
    {
        while (ChartDataObject<ColorDef, ColorChartData>.instance == null)
        {
            yield return null;
        }
        for (int i = 0; i < ChartDataObject<ColorDef, ColorChartData>.instance.defList.Count; i++)
        {
            UI_ItemEditor_Btn_ColorSelect temp = ((SharedUtils.Instance(colorSelection.buttonPrefab)) as UI_ItemEditor_Btn_ColorSelect);
            temp.transform.localPosition = CoreSharedUtils.Zero;
            temp.transform.localRotation = CoreSharedUtils.Identity;
            temp.transform.parent = colorSelection.grid.transform;
            temp.transform.localScale = CoreSharedUtils.One;

            ColorDef colorDef = ChartDataObject<ColorDef, ColorChartData>.instance.defList[i];
            temp.Setup(colorDef.primaryColor, colorDef.defName.ToString(), this, colorDef);
            temp.name = colorDef.defName;
        }
        // Flags the grid to lay out its new children; the 0.2 second wait before ResetPosition
        // gives that layout time to run.
        colorSelection.grid.repositionNow = true;
        yield return new WaitForSeconds(0.2f);
        colorSelection.scrollView.ResetPosition();
    }

    /// <summary>
    /// Rebuilds the paged item list for CurrentCat and selects its first button. Each wait guards a
    /// step that needs something ready first: the two accessory charts, an active game object, the
    /// page system's initialization, its items, and at least one button asset.
    /// </summary>
    private IEnumerator BuildItemSelectionButtons()
    {
        while (ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.instance == null || ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.instance == null)
        {
            yield return null;
        }
        while (!this.gameObject.activeInHierarchy)
        {
            yield return null;
        }

        // Removes the previous list's pages; the yield lets a frame pass before the new page
        // system is created.
        pageSystemInfoItems.ForceDestroy();
        yield return null;

        UI_PageSystem.PageSystemInfo.CreatePageSystem<ItemEditorDef>(pageSystemInfoItems, CurrentDefList);
        yield return null;
        while (!pageSystemInfoItems.initialized)
        {
            yield return null;
        }
        pageSystemInfoItems.uiBtnInventorySearch.External_ShowAll(true);
        yield return null;
        while (!pageSystemInfoItems.itemsReady)
        {
            yield return null;
        }
        List<UI_ItemEditor_Btn_ItemSelect> btns = pageSystemInfoItems.GetPageItemAssets<UI_ItemEditor_Btn_ItemSelect>();
        // Polls every three frames until buttons exist, so btns[0] below is never read from an
        // empty list.
        while (btns.Count == 0)
        {
            btns = pageSystemInfoItems.GetPageItemAssets<UI_ItemEditor_Btn_ItemSelect>();
            yield return null; yield return null; yield return null;
        }
        SetSelectedItem(btns[0]);
    }

    #endregion

    #region Callbacks

    /// <summary>
    /// Takes x and y from the trackball and keeps the def's own z; sliders, label and preview
    /// refresh only when the rotation actually changed.
    /// </summary>
    private void OnTrackball()
    {
        if (CurrentDef != null)
        {
            Vector3 prevUIRot = (CurrentDef.uiRotation);
            CurrentDef.uiRotation = new Vector3(trackballTransform.localEulerAngles.x, trackballTransform.localEulerAngles.y, CurrentDef.uiRotation.z);
            if (prevUIRot != CurrentDef.uiRotation)
            {
                UpdateSlidersFromCurrentDef();
                UpdateInfoFromCurrentDef();
                UpdateObjectPreview();
            }
        }
    }
    /// <summary>
    /// Gives each selected-color button its slot number from 0 upward, matching the entry positions
    /// in a color set.
    /// </summary>
    private void AssignSelectedColorButtons()
    {
        for (int i = 0; i < colorSelection.selectedColors.Length; i++)
        {
            colorSelection.selectedColors[i].number = i;
        }
    }

    /// <summary>
    /// Relies on the wrap in CurrentColorSetIndex: with two sets at index 1, adding one gives 2,
    /// which becomes 0.
    /// </summary>
    public void BtnClicked_NextColorSet()
    {
        CurrentColorSetIndex = CurrentColorSetIndex + 1;
        UpdateSelectedColors();
    }
    /// <summary>
    /// With three sets at index 0, subtracting one gives -1, which wraps to 2.
    /// </summary>
    public void BtnClicked_PrevColorSet()
    {
        CurrentColorSetIndex = CurrentColorSetIndex - 1;
        UpdateSelectedColors();
    }
    /// <summary>
    /// Appends a set of four copies of the default ID and makes it the current set.
    /// </summary>
    public void BtnClicked_AddColorSet()
    {
        CurrentDef.colorDefIDs.Add(new List<string>() { "2965", "2965", "2965", "2965" });
        CurrentColorSetIndex = CurrentDef.colorDefIDs.Count - 1;
        UpdateSelectedColors();
    }
    /// <summary>
    /// Removes the current set and selects the one before it. Removing index 0 of [A, B] leaves
    /// [B], and -1 wraps to 0. Removing the only set leaves an empty list where -1 stays -1, so the
    /// check below adds a fresh default set at index 0.
    /// </summary>
    public void BtnClicked_RemoveColorSet()
    {
        CurrentDef.colorDefIDs.RemoveAt(CurrentColorSetIndex);
        CurrentColorSetIndex--;
        //Can't remove your last one
        if (CurrentColorSetIndex < 0 || CurrentDef.colorDefIDs.Count == 0)
        {
            CurrentDef.colorDefIDs.Add(new List<string>() { "2965", "2965", "2965", "2965" });
            CurrentColorSetIndex = 0;
        }
        UpdateSelectedColors();
    }

    public void BtnClicked_PagePrevious()
    {
        return;
    }

    public void BtnClicked_PageNext()
    {
        return;
    }

    /// <summary>
    /// Advances to the next category and rebuilds the item list; that category's cached list is
    /// built on its first access.
    /// </summary>
    public void ToggleCategory()
    {
        if (CurrentCat == Category.AvatarAccessory)
            CurrentCat = Category.DenAccessory;
        else if (CurrentCat == Category.DenAccessory)
            CurrentCat = Category.Den;
        else if (CurrentCat == Category.Den)
            CurrentCat = Category.Pet;
        else if (CurrentCat == Category.Pet)
            CurrentCat = Category.AvatarAccessory;
        StartCoroutine(BuildItemSelectionButtons());
    }



    /// <summary>
    /// Stored as given and used by SetSelectedColor as an index into the current color set.
    /// </summary>
    public void SetColorSelectionIndex(int inIndex)
    {
        _currentColorSelectionIndex = inIndex;
    }
    /// <summary>
    /// Sends each color-edited def in the current category's list, one write per def. All sets are
    /// flattened in order into one int list, so two sets of four IDs give eight ints. The type
    /// label is AvatarAccessory for avatar accessory defs and DenAccessory otherwise.
    /// </summary>
    public void BtnClicked_SaveColor()
    {
        foreach(ItemEditorDef def in CurrentDefList)
        {
            if (def.wasModifiedColor)
            {
                String defType = def.originalDef is AvatarAccessoryDef ? "AvatarAccessory" : "DenAccessory";
                List<int> cols = new List<int>();
                for(int i=0; i<def.colorDefIDs.Count; i++)
                {
                    foreach(String col in def.colorDefIDs[i])
                    {
                        // int.Parse throws on any ID string that is not a whole number.
                        cols.Add(int.Parse(col));
                    }
                }
                SBDataServer.QueueChange(44, defType, new SBPROP(uint.Parse(def.originalDef.defID), "Color List", cols));
                SBDataServer.WriteQueue("ItemEditor modified colors on " + def.defName, FinishedWrite, null);
                def.wasModifiedColor = false;
            }
        }
        
    }

    public void FinishedWrite(JSON inDataObj)
    {
    }

    /// <summary>
    /// Queues position, scale and rotation for each icon-edited def in the current category's list,
    /// then issues one write for the whole queue after the loop.
    /// </summary>
    public void BtnClicekd_SaveIcon()
    {
        foreach (ItemEditorDef def in CurrentDefList)
        {
            if (def.wasModifiedIcon)
            {
                String defType = String.Empty;
                if (def.originalDef is AvatarAccessoryDef)
                    defType = "AvatarAccessory";
                else if (def.originalDef is DenAccessoryDef)
                    defType = "DenAccessory";
                else if (def.originalDef is DenDef)
                    defType = "Den";
                else if (def.originalDef is AvatarDef)
                    defType = "Pet";
                // The z sent is always zero, and this also clears it on the wrapper; the preview
                // depth comes from the fixed offset in UpdateObjectPreview.
                def.uiPosition.z = 0f;
                SBDataServer.QueueChange(44, defType, new SBPROP(uint.Parse(def.originalDef.defID), "UIPosition", def.uiPosition));
                SBDataServer.QueueChange(44, defType, new SBPROP(uint.Parse(def.originalDef.defID), "UIScale", def.uiScale));
                SBDataServer.QueueChange(44, defType, new SBPROP(uint.Parse(def.originalDef.defID), "UIRotation", def.uiRotation));
                def.wasModifiedIcon = false;
            }
        }
        SBDataServer.WriteQueue("ItemEditor modified icon", FinishedWrite, null);
    }
    public void BtnClicked_Reset()
    {
    }

    private void ClearGrid(UIGrid InGrid)
    {
        SharedUtils.DestroyChildren(InGrid.transform);
    }

    public void SetSort(UI_ItemEditor_SortButton inButton)
    {
        sort.selectedSortButton = inButton;
    }
    /// <summary>
    /// Moves the highlight to inItem, makes its def current and resets to color set 0; CurrentDef
    /// is assigned first because the index setter reads it. The parent rotation is reset and the
    /// trackball set to the def's rotation so both start from stored values, then the preview is
    /// rebuilt on the GCR coroutine host.
    /// </summary>
    public void SetSelectedItem(UI_ItemEditor_Btn_ItemSelect inItem)
    {
        if (itemSelection.currentSelection != null)
        {
            itemSelection.prevSelection = itemSelection.currentSelection;
        }
        if (itemSelection.prevSelection != null)
        {
            itemSelection.prevSelection.SetSelected(false);
        }
        itemSelection.currentSelection = inItem;
        itemSelection.currentSelection.SetSelected(true);
        CurrentDef = inItem.itemDef;
        itemSelection.labelCurrentSelectedItem.text = CurrentDef.defName;
        CurrentColorSetIndex = 0;
        UpdateSlidersFromCurrentDef();
        UpdateInfoFromCurrentDef();
        item.itemParent.rotation = Quaternion.identity;
        trackballTransform.eulerAngles = CurrentDef.uiRotation;
        UpdateSelectedColors();
        GCR.instance.StartCoroutine(ReinstantiateObjectPreview());
        return;

    }
    /// <summary>
    /// Converts the def's values to slider positions using the same ranges the OnSlider handlers
    /// map back from: scale 0 to 500, x -60 to 60, y -80 to 80, each rotation 0 to 360.
    /// </summary>
    void UpdateSlidersFromCurrentDef()
    {
        float sliderValue = SharedUtils.Map(CurrentDef.uiScale, 0f, 500f, 0f, 1f);
        item.sliderScale.value = sliderValue;

        sliderValue = SharedUtils.Map(CurrentDef.uiPosition.x, -60f, 60f, 0f, 1f);
        item.sliderPosX.value = sliderValue;

        sliderValue = SharedUtils.Map(CurrentDef.uiPosition.y, -80f, 80f, 0f, 1f);
        item.sliderPosY.value = sliderValue;

        sliderValue = SharedUtils.Map(CurrentDef.uiRotation.x, 0f, 360f, 0f, 1f);
        item.sliderRotX.value = sliderValue;

        sliderValue = SharedUtils.Map(CurrentDef.uiRotation.y, 0f, 360f, 0f, 1f);
        item.sliderRotY.value = sliderValue;

        sliderValue = SharedUtils.Map(CurrentDef.uiRotation.z, 0f, 360f, 0f, 1f);
        item.sliderRotZ.value = sliderValue;
    }
    /// <summary>
    /// N0 formats each value with no decimals in the current culture, so a scale of 12.6 shows as
    /// 13.
    /// </summary>
    void UpdateInfoFromCurrentDef()
    {
        item.labelInfo.text = 
            String.Format("X:{0} Y:{1} Scale:{2} RX:{3} RY:{4} RZ:{5}",
            CurrentDef.uiPosition.x.ToString("N0"),
            CurrentDef.uiPosition.y.ToString("N0"),
            CurrentDef.uiScale.ToString("N0"),
            CurrentDef.uiRotation.x.ToString("N0"),
            CurrentDef.uiRotation.y.ToString("N0"),
            CurrentDef.uiRotation.z.ToString("N0"));
    }
    /// <summary>
    /// Clears old preview children, pushes the wrapper's edits onto the chart def so the model
    /// loader uses them, waits for GetModel to finish, then takes the first child as itemObject. If
    /// no child is found, an error is logged and itemObject is not reassigned.
    /// </summary>
    IEnumerator ReinstantiateObjectPreview()
    {
        foreach(Transform child in item.itemParent)
        {
            Destroy(child.gameObject);
        }
        CurrentDef.UpdateOriginalDef();
        yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(item.itemParent.gameObject, null, CurrentDef.originalDef, "2965", "2965", "2965", "2965", true, true, true, null));
        if (item.itemParent != null && item.itemParent.childCount > 0)
        {
            item.itemObject = item.itemParent.GetChild(0).gameObject;
        }
        else
        {
            Debug.LogError("Null mesh: " + CurrentDef.originalDef.defName);
        }
        UpdateObjectPreview();
    }
    /// <summary>
    /// Applies the current color set only for accessory categories, then places the object at
    /// uiPosition shifted 1000 units along negative z, with uiRotation and a uniform uiScale.
    /// </summary>
    void UpdateObjectPreview()
    {
        if (item.itemObject != null)
        {
            if (CurrentCat != Category.Den && CurrentCat != Category.Pet)
            {
                SharedUtils.ChangeColor(item.itemObject, CurrentColorSet[0], CurrentColorSet[1], CurrentColorSet[2], CurrentColorSet[3]);
            }
            item.itemObject.transform.localPosition = (CurrentDef.uiPosition) + (Vector3.forward * -1000f);
            item.itemObject.transform.localEulerAngles = CurrentDef.uiRotation;
            item.itemObject.transform.localScale = (CoreSharedUtils.One * CurrentDef.uiScale);
        }
    }
    /// <summary>
    /// Each slider handler maps its slider back to the def's range, flags the icon as edited for
    /// BtnClicekd_SaveIcon, and refreshes the preview and info label; without a current def it does
    /// nothing.
    /// </summary>
    private void OnSliderScale()
    {
        if (CurrentDef == null)
            return;
        CurrentDef.uiScale = SharedUtils.Map(item.sliderScale.value, 0f, 1f, 0f, 500f);
        CurrentDef.wasModifiedIcon = true;
        UpdateObjectPreview();
        UpdateInfoFromCurrentDef();
    }

    public void OnSliderPosX()
    {
        if (CurrentDef == null)
            return;
        CurrentDef.uiPosition.x = SharedUtils.Map(item.sliderPosX.value, 0f, 1f, -60f, 60f);
        CurrentDef.wasModifiedIcon = true;
        UpdateObjectPreview();
        UpdateInfoFromCurrentDef();
    }
    public void OnSliderPosY()
    {
        if (CurrentDef == null)
            return;
        CurrentDef.uiPosition.y = SharedUtils.Map(item.sliderPosY.value, 0f, 1f, -80f, 80f);
        CurrentDef.wasModifiedIcon = true;
        UpdateObjectPreview();
        UpdateInfoFromCurrentDef();
    }
    public void OnSliderRotX()
    {
        if (CurrentDef == null)
            return;
        CurrentDef.uiRotation.x = SharedUtils.Map(item.sliderRotX.value, 0f, 1f, 0f, 360f);
        CurrentDef.wasModifiedIcon = true;
        UpdateObjectPreview();
        UpdateInfoFromCurrentDef();
    }
    public void OnSliderRotY()
    {
        if (CurrentDef == null)
            return;
        CurrentDef.uiRotation.y = SharedUtils.Map(item.sliderRotY.value, 0f, 1f, 0f, 360f);
        CurrentDef.wasModifiedIcon = true;
        UpdateObjectPreview();
        UpdateInfoFromCurrentDef();
    }
    public void OnSliderRotZ()
    {
        if (CurrentDef == null)
            return;

        CurrentDef.uiRotation.z = SharedUtils.Map(item.sliderRotZ.value, 0f, 1f, 0f, 360f);
        CurrentDef.wasModifiedIcon = true;
        UpdateObjectPreview();
        UpdateInfoFromCurrentDef();
    }
    /// <summary>
    /// Tints each selected-color button with the primary color of the ColorDef for its entry, then
    /// refreshes the preview; skipped for Den and Pet. Every button reads CurrentColorSet[i], so
    /// each set needs at least as many entries as there are buttons.
    /// </summary>
    private void UpdateSelectedColors()
    {
        if (CurrentCat == Category.Den || CurrentCat == Category.Pet)
            return;
        for (int i = 0; i < colorSelection.selectedColors.Length; i++)
        {
            colorSelection.selectedColors[i].sprite1.color = ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(CurrentColorSet[i], true).primaryColor;
        }
        UpdateObjectPreview();
    }
    /// <summary>
    /// Highlights the clicked color button and stores its def ID in the chosen entry of the current
    /// set; since CurrentColorSet returns the def's own list, the write changes CurrentDef directly
    /// before it is flagged for saving.
    /// </summary>
    public void SetSelectedColor(UI_ItemEditor_Btn_ColorSelect inColor)
    {
        if (colorSelection.currentSelection != null)
        {
            colorSelection.prevSelection = colorSelection.currentSelection;
        }
        if (colorSelection.prevSelection != null)
        {
            colorSelection.prevSelection.SetSelected(false);
        }
        colorSelection.currentSelection = inColor;
        colorSelection.currentSelection.SetSelected(true);

        CurrentColorSet[_currentColorSelectionIndex] = inColor.colorDef.defID;
        CurrentDef.wasModifiedColor = true;
        UpdateSelectedColors();
    }

    public void BtnClicked_CopyItemValues()
    {
    }
    public void BtnClicked_PasteItemValues()
    {
    }

    #endregion
}
