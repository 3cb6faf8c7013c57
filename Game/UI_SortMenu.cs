/*
 * A drop-down sort menu for a paged item list. Opening and closing show one of two groups and play
 * a tween group, and each sort button chooses a mode. SetSort then starts a coroutine that waits
 * until the object is active and pageSystemInfo and its pageSystemCloned exist. The coroutine
 * records the mode, closes the menu and updates the button textures. It then sorts
 * pageSystemInfo.allSearchItems in place with one of the comparison methods and passes that list
 * to Search. On enable, the component destroys itself if the recycle window is in avatar or den
 * mode; otherwise Shop starts on Default and Recycle starts on Chron_Newest.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class UI_SortMenu : ManagedBehaviour
{
    /// <summary>
    /// Chooses the sort options shown. Shop shows the default-sort group and hides the
    /// chronological group, and every other type does the reverse.
    /// </summary>
    public enum Type
    {
        Recycle,
        Shop,
        Accessories,
        DenItems
    }
    /// <summary>
    /// Assigned from outside. SetSortCoroutine will not sort until this and its pageSystemCloned
    /// are both non-null.
    /// </summary>
    public UI_PageSystem.PageSystemInfo pageSystemInfo { get; set; }

    public Type type = Type.Recycle;
    enum SortType
    {
        Alphabetically,
        Chron_Newest,
        Chron_Oldest,
        PriceHigh,
        PriceLow,
        Default
    }
    /// <summary>
    /// Starts at the enum's first value, Alphabetically, until a sort coroutine finishes. So
    /// pressing the alphabetical button before then does nothing.
    /// </summary>
    private SortType selectedSort;


    public GameObject groupMenuOpen;
    public GameObject groupMenuClosed;
    private bool _settingSort = false;

    [Header("Texures")]
    public UITexture textureCurrentSelection;
    public UITexture textureButtonPrice;
    public UITexture textureButtonChron;
    public Texture2D textureSortPriceHighest;
    public Texture2D textureSortPriceLowest;
    public Texture2D textureSortAlpha;
    public Texture2D textureSortChronNewest;
    public Texture2D textureSortChronOldest;
    public Texture2D textureSortDefault;

    [Header("Sort Options")]
    public GameObject groupSortChronically;
    public GameObject groupSortDefault;

    public UIGrid gridMenu;


    /// <summary>
    /// Delay passed to Invoke in CloseMenu before OnMenuClosed swaps the groups back.
    /// </summary>
    float closeTime;


    public override void MOnEnable()
    {
        base.MOnEnable();

        // Destroy is deferred, so the rest of this method still runs and can start the first sort.
        if(UI_Window_RecycleItem.instance != null)
        {
            if(UI_Window_RecycleItem.instance.RecycleType == UI_Window_RecycleItem.ERecycleType.AVATAR 
                || UI_Window_RecycleItem.instance.RecycleType == UI_Window_RecycleItem.ERecycleType.DEN)
            {
                Destroy(gameObject);
            }
        }

        // Every enable starts with the menu shown closed.
        SharedUtils.SetActiveUI(groupMenuOpen, false);
        SharedUtils.SetActiveUI(groupMenuClosed, true);

        SharedUtils.SetActiveUI(groupSortChronically, type != Type.Shop);
        SharedUtils.SetActiveUI(groupSortDefault, type == Type.Shop);

        // Accessories and DenItems get no initial sort and keep the list's current order until a
        // button is pressed.
        if(type == Type.Shop)
        {
            SetSort(SortType.Default);
        }
        else if(type == Type.Recycle)
        {
            SetSort(SortType.Chron_Newest);
        }
    }

    public void OpenMenu()
    {
        SharedUtils.SetActiveUI(groupMenuOpen, true);
        SharedUtils.SetActiveUI(groupMenuClosed, false);

        // CloseMenu plays the same tween group with different arguments.
        UIUtils.PlayTweenGroup(gameObject, 11, true, true, -1f, false, 0f, 0.3f);
    }

    public void CloseMenu()
    {
        // Acts only while open, so the closed menu is not tweened or rescheduled. SetSortCoroutine
        // calls this on every sort, including the first one from MOnEnable.
        if(groupMenuOpen.activeSelf)
        {
            UIUtils.PlayTweenGroup(gameObject, 11, false, true, -1f, false, -1f, -1f);

            // Invoked by name, so OnMenuClosed must keep that name.
            Invoke("OnMenuClosed", closeTime);
        }        
    }

    public void OnMenuClosed()
    {
        SharedUtils.SetActiveUI(groupMenuOpen, false);
        SharedUtils.SetActiveUI(groupMenuClosed, true);
    }

    /// <summary>
    /// Applies the current mode again, for example after the list contents have changed.
    /// </summary>
    public void ReSort()
    {
        SetSort(selectedSort);
    }

    /// <summary>
    /// Alphabetical has one direction, so pressing it while already selected does nothing.
    /// </summary>
    public void BtnClicked_SortAlphabetically()
    {
        if(selectedSort != SortType.Alphabetically)
        {
            SetSort(SortType.Alphabetically);
        }
    }

    /// <summary>
    /// From Chron_Newest it goes to Chron_Oldest, and from any other mode, including a price mode,
    /// it goes to Chron_Newest.
    /// </summary>
    public void BtnClicked_SortChronological()
    {
        if(selectedSort == SortType.Chron_Newest)
        {
            SetSort(SortType.Chron_Oldest);
        }
        else
        {
            SetSort(SortType.Chron_Newest);
        }
    }

    /// <summary>
    /// From PriceHigh it goes to PriceLow, and from any other mode it goes to PriceHigh.
    /// </summary>
    public void BtnClicked_SortPrice()
    {
        if(selectedSort == SortType.PriceHigh)
        {
            SetSort(SortType.PriceLow);
        }
        else
        {
            SetSort(SortType.PriceHigh);
        }
    }

    /// <summary>
    /// No check here: the Default order is rebuilt on every press.
    /// </summary>
    public void BtnClicked_SortDefault()
    {
        SetSort(SortType.Default);
    }


    /// <summary>
    /// Reposition runs at once, while the sort itself may happen frames later. Each call made while
    /// waiting starts its own coroutine, and each of them sorts once the conditions hold.
    /// </summary>
    private void SetSort(SortType inSortType)
    {
        if(gridMenu != null)
        {
            gridMenu.Reposition();
        }

        StartCoroutine(SetSortCoroutine(inSortType));
    }

    IEnumerator SetSortCoroutine(SortType inSortType)
    {
        // `this == null` uses Unity's overloaded equality, which is true once the component is
        // destroyed, and in that case the coroutine ends without sorting.
        while(this == null 
            || (!gameObject.activeInHierarchy 
            || pageSystemInfo == null || pageSystemInfo.pageSystemCloned == null))
        {
            if(this == null)
                yield break;

            yield return null;
        }


        selectedSort = inSortType;
        CloseMenu();

        // Both button textures go back to their first-press look. The switch then overrides only
        // the texture for the chosen mode, and Alphabetical and Default leave both as set here.
        textureButtonChron.mainTexture = textureSortChronNewest;
        textureButtonPrice.mainTexture = textureSortPriceHighest;

        List<UI_SearchItem.SearchItem> searchItems = new List<UI_SearchItem.SearchItem>();
        // searchItems now refers to the page system's own list, so the Sort calls below reorder
        // allSearchItems in place. List.Sort is unstable, so items with equal keys may swap
        // places.
        searchItems = pageSystemInfo.allSearchItems;

        switch(inSortType)
        {
            case SortType.Alphabetically:
                textureCurrentSelection.mainTexture = textureSortAlpha;

                searchItems.Sort(Sort_Alphabetic);
                break;
            case SortType.Chron_Newest:
                textureCurrentSelection.mainTexture = textureSortChronNewest;
                textureButtonChron.mainTexture = textureSortChronOldest;

                searchItems.Sort(Sort_DateNewToOld);
                break;
            case SortType.Chron_Oldest:
                textureCurrentSelection.mainTexture = textureSortChronOldest;
                textureButtonChron.mainTexture = textureSortChronNewest;

                searchItems.Sort(Sort_DateOldToNew);
                break;
            case SortType.PriceLow:
                textureCurrentSelection.mainTexture = textureSortPriceLowest;
                textureButtonPrice.mainTexture = textureSortPriceHighest;

                searchItems.Sort(Sort_PriceLowToHigh);
                break;
            case SortType.PriceHigh:
                textureCurrentSelection.mainTexture = textureSortPriceHighest;
                textureButtonPrice.mainTexture = textureSortPriceLowest;

                searchItems.Sort(Sort_PriceHighToLow);
                break;
            case SortType.Default:
                textureCurrentSelection.mainTexture = textureSortDefault;

                searchItems.Sort(Sort_Default);
                break;
        }

        pageSystemInfo.Search(searchItems, false);
    }


    /// <summary>
    /// The name comes from purchasableDef first, then from purchasableItemInfo.def when that is a
    /// PurchasableDef. An item with neither compares as an empty string, which string.Compare
    /// places before any non-empty name.
    /// </summary>
    public int Sort_Alphabetic(UI_SearchItem.SearchItem a, UI_SearchItem.SearchItem b)
    {
        string an = string.Empty;
        string bn = string.Empty;

        if(a.purchasableDef != null)
        {
            an = LocalizationChartData.GetString(a.purchasableDef.localizedNameID);
        }
        else if(a.purchasableItemInfo != null)
        {
            PurchasableDef pd = a.purchasableItemInfo.def as PurchasableDef;
            if(pd != null)
            {
                an = LocalizationChartData.GetString(pd.localizedNameID);
            }
        }

        if(b.purchasableDef != null)
        {
            bn = LocalizationChartData.GetString(b.purchasableDef.localizedNameID);
        }
        else if(b.purchasableItemInfo != null)
        {
            PurchasableDef pd = b.purchasableItemInfo.def as PurchasableDef;
            if(pd != null)
            {
                bn = LocalizationChartData.GetString(pd.localizedNameID);
            }
        }

        return string.Compare(an, bn);
    }

    /// <summary>
    /// Reads RecycleValue the same way Sort_Alphabetic reads the name, and a missing value counts
    /// as 0. For example, 50 against 20 returns -1, so the item worth 50 comes first.
    /// </summary>
    public int Sort_PriceHighToLow(UI_SearchItem.SearchItem a, UI_SearchItem.SearchItem b)
    {
        int ap = 0;
        int bp = 0;

        if(a.purchasableDef != null)
        {
            ap = a.purchasableDef.RecycleValue;
        }
        else if(a.purchasableItemInfo != null)
        {
            PurchasableDef pd = a.purchasableItemInfo.def as PurchasableDef;
            if(pd != null)
            {
                ap = pd.RecycleValue;
            }
        }

        if(b.purchasableDef != null)
        {
            bp = b.purchasableDef.RecycleValue;
        }
        else if(b.purchasableItemInfo != null)
        {
            PurchasableDef pd = b.purchasableItemInfo.def as PurchasableDef;
            if(pd != null)
            {
                bp = pd.RecycleValue;
            }
        }

        if(ap > bp)
        {
            return -1;
        }
        else if(bp > ap)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// The mirror of Sort_PriceHighToLow: 20 against 50 returns -1, so cheaper items come first,
    /// and items with no value count as 0 and lead.
    /// </summary>
    public int Sort_PriceLowToHigh(UI_SearchItem.SearchItem a, UI_SearchItem.SearchItem b)
    {
        int ap = 0;
        int bp = 0;

        if(a.purchasableDef != null)
        {
            ap = a.purchasableDef.RecycleValue;
        }
        else if(a.purchasableItemInfo != null)
        {
            PurchasableDef pd = a.purchasableItemInfo.def as PurchasableDef;
            if(pd != null)
            {
                ap = pd.RecycleValue;
            }
        }

        if(b.purchasableDef != null)
        {
            bp = b.purchasableDef.RecycleValue;
        }
        else if(b.purchasableItemInfo != null)
        {
            PurchasableDef pd = b.purchasableItemInfo.def as PurchasableDef;
            if(pd != null)
            {
                bp = pd.RecycleValue;
            }
        }

        if(ap < bp)
        {
            return -1;
        }
        else if(bp < ap)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Uses invId as the age key, with lower ids first. Items without purchasableItemInfo count as
    /// 0 and come before any positive id.
    /// </summary>
    public int Sort_DateOldToNew(UI_SearchItem.SearchItem a, UI_SearchItem.SearchItem b)
    {
        int ap = 0;
        int bp = 0;

        if(a.purchasableItemInfo != null)
        {
            ap = a.purchasableItemInfo.invId;
        }

        if(b.purchasableItemInfo != null)
        {
            bp = b.purchasableItemInfo.invId;
        }

        if(ap < bp)
        {
            return -1;
        }
        else if(bp < ap)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Higher invId comes first, so items without purchasableItemInfo count as 0 and fall to the
    /// end when the ids are positive.
    /// </summary>
    public int Sort_DateNewToOld(UI_SearchItem.SearchItem a, UI_SearchItem.SearchItem b)
    {
        int ap = 0;
        int bp = 0;
        
        if(a.purchasableItemInfo != null)
        {
            ap = a.purchasableItemInfo.invId;
        }
        
        if(b.purchasableItemInfo != null)
        {
            bp = b.purchasableItemInfo.invId;
        }

        if(ap > bp)
        {
            return -1;
        }
        else if(bp > ap)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Both branches below overwrite the initial -1 and 1. Inventory items are keyed by invId and
    /// others by orderIndex, and both keys are compared as plain numbers on one scale.
    /// </summary>
    public int Sort_Default(UI_SearchItem.SearchItem a, UI_SearchItem.SearchItem b)
    {
        //default
        int ap = -1;
        int bp = 1;

        if(a.purchasableItemInfo != null)
        {
            ap = a.purchasableItemInfo.invId;
        }
        else
        {
            ap = a.orderIndex;
        }

        if(b.purchasableItemInfo != null)
        {
            bp = b.purchasableItemInfo.invId;
        }
        else
        {
            bp = b.orderIndex;
        }

        if(ap < bp)
        {
            return -1;
        }
        else if(bp < ap)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }
}
