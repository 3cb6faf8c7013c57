/*
 * Runs the shop window, which shows a list of purchasable definitions in a paged grid. The static
 * Open overloads either reuse the live window or load it from a bundle, and then call Setup. Setup
 * stores the definitions and the store chart ID, starts the Show coroutine, and switches the
 * skin-specific objects and currency counters. Show sets the title and sort list, waits for
 * SpawnShopItems to build the grid, applies the downloaded skin and picks a feedback button. While
 * the window is enabled, currency and inventory messages keep the labels and userItemDefIDs
 * current, and each UI_ShopItem reads that owned-ID list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENSANOR.NGUI;
using System.Runtime.CompilerServices;

/// <summary>
/// The static instance property points at this window from MAwake until MOnDestroy, so other code
/// can reach the open shop.
/// </summary>
public class UI_Shop : AJPWWindow
{
    public enum EStoreSkin
    {
        GEM,
        SAPPHIRE
    }

    /// <summary>
    /// Holds the paged item grid. SpawnShopItems fills it, Refresh asks it to redraw its items, and
    /// MOnDisable clears its accessories.
    /// </summary>
    public UI_PageSystem.PageSystemInfo pageSystemInfo;
    public EStoreSkin storeSkin = EStoreSkin.GEM;
    public GameObject groupTicketCurrencyCount;
    public GameObject groupSapphireCurrencyCount;
    public GameObject groupGemCurrencyCount;
    /// <summary>
    /// Setup turns these on only for the SAPPHIRE skin, and turns gemObjects on only for the GEM
    /// skin.
    /// </summary>
    public GameObject[] sapphireObjects;
    public GameObject groupSapphireStoreInfo;
    public GameObject[] gemObjects;
    public UILabel labelStoreName;
    public UILabel labelGems;
    public UILabel labelSapphires;
    public UI_ShopItem shopItemPrefab;
    public GameObject groupOnOff;
    private Camera m_mainCamera;
    public GameObject groupLoading;
    public UI_SortList sortList;
    public UI_Btn_Feedback buttonFeedback;

    /// <summary>
    /// Starts as an empty list, so DisplayCurrency and SpawnShopItems see a Count of 0 before any
    /// Setup. Setup assigns the caller's list by reference, so that list is shared rather than
    /// copied.
    /// </summary>
    private List<PurchasableDef> _purchasableDefs = new List<PurchasableDef>();

    public static UI_Shop instance { get; private set; }

    /// <summary>
    /// Stays null when the window is opened through the hotspot overload of Open. Each UI_ShopItem
    /// copies this value in its Setup.
    /// </summary>
    public string storeDefID { get; private set; }

    public List<PurchasableDef> PurchasableDefs
    {
        get
        {
            return _purchasableDefs;
        }
    }

    /// <summary>
    /// Stays null until UpdateUserItemIDs first runs. After that, every rebuild replaces it with a
    /// new list.
    /// </summary>
    public List<string> userItemDefIDs { get; private set; }

    /// <summary>
    /// Each info's def is converted with an as-cast, so an entry that is not a PurchasableDef
    /// becomes null; DisplayCurrency skips null entries. A null store chart ID is passed, so Show
    /// falls back to a generic localized title.
    /// </summary>
    public static void Open(List<HotspotItemInfo> inInfos, EStoreSkin inSkin = EStoreSkin.GEM)
    {
        UI_Shop windowShop = null;
        // Runs once the bundled window has loaded. It looks the window up by name instead of using
        // its own parameter.
        Action<AJPWWindow> showShopAction = delegate (AJPWWindow window)
        {
            windowShop = AJPWWindowManager.GetWindow("UI_Window_Shop") as UI_Shop;
            List<PurchasableDef> purchasableDefs = new List<PurchasableDef>();
            for (int i = 0; i < inInfos.Count; i++)
            {
                purchasableDefs.Add(inInfos[i].def as PurchasableDef);
            }
            windowShop.Setup(purchasableDefs, null, inSkin);
        };

        // If the window already exists, it is set up at once. Otherwise the bundle load runs on
        // GCR.instance, because this static method has no window of its own to host the coroutine.
        windowShop = AJPWWindowManager.GetWindow("UI_Window_Shop") as UI_Shop;
        if (windowShop != null)
        {
            List<PurchasableDef> purchasableDefs = new List<PurchasableDef>();
            for (int i = 0; i < inInfos.Count; i++)
            {
                purchasableDefs.Add(inInfos[i].def as PurchasableDef);
            }
            windowShop.Setup(purchasableDefs, null, inSkin);
        }
        else
        {
            GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_Shop", showShopAction));
        }
    }

    public static void Open(List<PurchasableDef> inPurchasableDefs, string inStoreChartDefID, EStoreSkin inSkin = EStoreSkin.GEM)
    {
        UI_Shop windowShop = null;
        Action<AJPWWindow> showShopAction = delegate (AJPWWindow window)
        {
            windowShop = AJPWWindowManager.GetWindow("UI_Window_Shop") as UI_Shop;
            windowShop.Setup(inPurchasableDefs, inStoreChartDefID, inSkin);
        };

        // Same reuse-or-load flow as the hotspot overload, except the caller supplies the
        // definition list and store chart ID directly.
        windowShop = AJPWWindowManager.GetWindow("UI_Window_Shop") as UI_Shop;
        if (windowShop != null)
        {
            windowShop.Setup(inPurchasableDefs, inStoreChartDefID, inSkin);
        }
        else
        {
            GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_Shop", showShopAction));
        }
    }

    public override void MAwake()
    {
        base.MAwake();

        instance = this;
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();

        instance = null;
    }

	public override void MUpdate()
	{
		base.MUpdate();
	}

    /// <summary>
    /// storeDefID must be assigned before Show starts. StartCoroutine runs Show right away up to
    /// its first yield, and Show reads storeDefID in that first part to work out the store type.
    /// </summary>
    protected void Setup(List<PurchasableDef> inPurchasableDefs, string inStoreChartDefID, EStoreSkin inSkin = EStoreSkin.GEM)
    {
        _purchasableDefs = inPurchasableDefs;
        storeDefID = inStoreChartDefID;

        StartCoroutine(Show(inStoreChartDefID, inSkin));

        for (int i = 0; i < sapphireObjects.Length; i++)
        {
            SharedUtils.SetActiveUI(sapphireObjects[i], inSkin == EStoreSkin.SAPPHIRE);
        }

        for (int i = 0; i < gemObjects.Length; i++)
        {
            SharedUtils.SetActiveUI(gemObjects[i], inSkin == EStoreSkin.GEM);
        }

        // The sapphire info group appears only when the skin is SAPPHIRE and the current level is
        // the one level definition tested here.
        SharedUtils.SetActiveUI(groupSapphireStoreInfo, inSkin == EStoreSkin.SAPPHIRE
            && RoomManager.instance.CurrentLevelDef == LevelChartData.GetDefWithDefID("1442"));

        DisplayCurrency();
    }

    /// <summary>
    /// Scans the definitions for the currency types they use and shows only the matching counters.
    /// For example, one Gems definition and one Tickets definition show the gem and ticket counters
    /// and hide the sapphire counter.
    /// </summary>
    private void DisplayCurrency()
    {
        bool showGem = false;
        bool showS = false;
        bool showTickets = false;

        for (int i = 0; i < _purchasableDefs.Count; i++)
        {
            var def = _purchasableDefs[i];
            if (def == null) {
                continue;
            }
            if(def.CurrencyType ==  CurrencyType.Gems) {
                showGem = true;
            } else if(def.CurrencyType == CurrencyType.Sapphires) {
                showS = true;
            } else if (def.CurrencyType == CurrencyType.Tickets) {
                showTickets = true;
            }
        }

        SharedUtils.SetActiveUI(groupGemCurrencyCount, showGem);
        SharedUtils.SetActiveUI(groupSapphireCurrencyCount, showS);
        SharedUtils.SetActiveUI(groupTicketCurrencyCount, showTickets);

        // if they are both on then move the Sapphire group a bit to the right.
        // (the anchor is in the middle of the screen)
        if (showGem && showS) {
            groupSapphireCurrencyCount.transform.localPosition += new Vector3(375f, 0); 
        }
    }

    /// <summary>
    /// Shows the loading state for the whole sequence and clears it only after the items, the skin
    /// and the feedback button are done. If the store chart definition is not found, the title uses
    /// a fallback localized string.
    /// </summary>
    private IEnumerator Show(string inStoreChartDefID, EStoreSkin inSkin)
    {
        Loading(true);

        var def = StoreChartData.GetDefWithDefID(inStoreChartDefID);

        string loc = string.Empty;
        if (def != null) {
            loc = LocalizationChartData.GetString(def.localizedNameID);
        } else {
            loc = LocalizationChartData.GetString("34609");
        }
        labelStoreName.text = loc;

        // The store type comes from storeDefID. Only the three accessory store types configure
        // sortList; every other type leaves it as it was.
        var storeType = StoreManager.GetStoreType(storeDefID);
        if (storeType == StoreManager.EStoreType.AVATARACCESSORY)
        {
            sortList.Setup(UI_SortList.ESortType.AVATAR_ACCESSORIES, false, _purchasableDefs); 
        }
        else if (storeType == StoreManager.EStoreType.PETACCESSORY)
        {
            sortList.Setup(UI_SortList.ESortType.PET_ACCESSORIES, false, _purchasableDefs); 
        }
        else if (storeType == StoreManager.EStoreType.DENACCESSORY)
        {
            sortList.Setup(UI_SortList.ESortType.DEN_ACCESSORIES, false, _purchasableDefs);
        }

        // These three store types hide the inventory search button if one is found among the
        // window's children.
        if (storeType == StoreManager.EStoreType.PACKSTATUS ||
            storeType == StoreManager.EStoreType.CURRENCYEXCHANGE ||
            storeType == StoreManager.EStoreType.AVATAR)
        {
            var search = gameObject.GetComponentInChildren<UI_Btn_InventorySearch>();
            if (search != null)
            {
                SharedUtils.SetActiveUI(search.gameObject, false);
            }
        }

        // Waits for the grid to be built before applying the skin.
        yield return StartCoroutine(SpawnShopItems());

        // Waits for the skin that matches inSkin to download and be applied to this window.
        switch (inSkin)
        {
            case EStoreSkin.GEM:
                yield return StartCoroutine(DownloadAndSetSkin(SkinManager.instance.skinGems, this.gameObject));
                break;
            case EStoreSkin.SAPPHIRE:
                yield return StartCoroutine(DownloadAndSetSkin(SkinManager.instance.skinSapphires, this.gameObject));
                break;
        }

        // do the feedback button
        SharedUtils.SetActiveUI(buttonFeedback.gameObject, false);
        if (def != null) {
            switch(def.defID) {
                case "18102":      // Latest purchases (Jam mart)
                case "18101":      // Jam mart
                case "2224":
                case "2225":
                    SetupFeedbackButton(UI_Window_Feedback.FeedbackType.JamMart);
                    break;
                case "29430":      // Sapph shop with store positions
                case "29429":      // Sapph shop
                case "30150":      // Sapph shop with no memberships
                case "29572":      // Sapph shop Selling items that can't be bought anywheres else TV5
                    SetupFeedbackButton(UI_Window_Feedback.FeedbackType.SapphireShop);
                    break;
                case "32599":
                case "32600":
                    SetupFeedbackButton(UI_Window_Feedback.FeedbackType.EpicWonders);
                    break;
                case "29415":      // Pet den
                case "20366":      // Den shop
                    SetupFeedbackButton(UI_Window_Feedback.FeedbackType.DenShop);
                    break;
            }
        }

        Loading(false);
    }

    /// <summary>
    /// Passes the redraw request to the page system.
    /// </summary>
    public void Refresh()
    {
        pageSystemInfo.RefreshShopItem();
    }

    /// <summary>
    /// Checks every frame until the window is active in the hierarchy. An empty definition list
    /// ends the coroutine before any owned IDs are collected.
    /// </summary>
    private IEnumerator SpawnShopItems()
    {
        while (!gameObject.activeInHierarchy)
        {
            yield return null;
        }

        if (_purchasableDefs.Count <= 0)
        {
            yield break;
        }

        // The owned IDs are rebuilt before the grid is created, so each UI_ShopItem.Setup can copy
        // a current userItemDefIDs.
        UpdateUserItemIDs();

        UI_PageSystem.PageSystemInfo.CreatePageSystem<PurchasableDef>(pageSystemInfo, _purchasableDefs, shopItemPrefab.gameObject);
        yield return null;
    }

    /// <summary>
    /// Collects the defIDs of the user's pet clothing, avatar accessories, den accessories, den
    /// rooms, pets, den audio and hotspot items. Entries with a null def are skipped, and
    /// duplicates are kept.
    /// </summary>
    private void UpdateUserItemIDs()
    {
        var petClothings = UserInfo.Me.User.petClothing;
        var avatarAccessories = UserInfo.Me.User.avatarAccessories;
        var denAccessories = UserInfo.Me.User.denAccessories;
        var denRooms = UserInfo.Me.User.denRooms;
        var pets = UserInfo.Me.User.Pets;
        var denAudio = UserInfo.Me.User.denAudio;
        var hotspotItems = UserInfo.Me.User.hotspotItems;

        List<string> ownedItemIds = new List<string>();
        for (int i = 0; i < petClothings.Count; i++)
        {
            if (petClothings[i].def != null)
            {
                ownedItemIds.Add(petClothings[i].def.defID);
            }
        }
        for (int i = 0; i < avatarAccessories.Count; i++)
        {
            if (avatarAccessories[i].def != null)
            {
                ownedItemIds.Add(avatarAccessories[i].def.defID);
            }
        }
        for (int i = 0; i < denAccessories.Count; i++)
        {
            if (denAccessories[i].def != null)
            {
                ownedItemIds.Add(denAccessories[i].def.defID);
            }
        }
        for (int i = 0; i < denRooms.Count; i++)
        {
            if (denRooms[i].def != null)
            {
                ownedItemIds.Add(denRooms[i].def.defID);
            }
        }
        for (int i = 0; i < pets.Count; i++)
        {
            if (pets[i].def != null)
            {
                ownedItemIds.Add(pets[i].def.defID);
            }
        }
        for (int i = 0; i < denAudio.Count; i++)
        {
            if (denAudio[i].def != null)
            {
                ownedItemIds.Add(denAudio[i].def.defID);
            }
        }
        for (int i = 0; i < hotspotItems.Count; i++)
        {
            if (hotspotItems[i].def != null)
            {
                ownedItemIds.Add(hotspotItems[i].def.defID);
            }
        }

        // Replaces the list instead of changing it in place. Shop items that copied the old
        // reference keep it, while UI_ShopItem.Refresh reads this property again.
        userItemDefIDs = ownedItemIds;
    }

    /// <summary>
    /// Refreshes the currency labels first, then subscribes. MOnDisable removes the same two
    /// handlers.
    /// </summary>
    public override void MOnEnable()
    {
        base.MOnEnable();

        UpdateCurrency();

        CoreMessageManager.AddListener("OnCurrencyUpdate", OnCurrencyUpdate);
        CoreMessageManager.AddListener("OnInventoryUpdate", OnInventoryUpdate);
    }

    /// <summary>
    /// Clears the grid's accessories and turns the player camera back on, since Loading may have
    /// turned it off. It then unsubscribes and clears loaded assets.
    /// </summary>
    public override void MOnDisable()
    {
        base.MOnDisable();

        pageSystemInfo.ClearAccessories();
        PlayerCamera.instance.CachedCamera.enabled = true;
        UpdateCurrency();

        CoreMessageManager.RemoveListener("OnCurrencyUpdate", OnCurrencyUpdate);
        CoreMessageManager.RemoveListener("OnInventoryUpdate", OnInventoryUpdate);
        CoreSharedUtils.ClearAssets(false, true);
    }

    /// <summary>
    /// Closes the avatar customizer's clothing window and hides its group while the shop is open.
    /// OnClose reverses this.
    /// </summary>
    protected override void OnOpen()
    {
        base.OnOpen();

        if (UI_AvatarCustomizer.instance != null)
        {
            UI_AvatarCustomizer.instance.windowClothing.Close();
            SharedUtils.SetActiveUI(UI_AvatarCustomizer.instance.groupOnOff, false);
        }
    }

    protected override void OnClose()
    {
        base.OnClose();

        if (UI_AvatarCustomizer.instance != null)
        {
            UI_AvatarCustomizer.instance.windowClothing.Open(false);
            SharedUtils.SetActiveUI(UI_AvatarCustomizer.instance.groupOnOff, true);
            // The clothing window repopulates its accessories on GCR.instance, because this window
            // is closing.
            GCR.instance.StartCoroutine(UI_AvatarCustomizer.instance.windowClothing.PopulateAccessories());
        }
    }

    /// <summary>
    /// Turns off the HUD's loading state once the shop has finished opening.
    /// </summary>
    protected override void OnOpenComplete()
    {
        base.OnOpenComplete();

        if(UI_HUD.instance != null) {
            UI_HUD.instance.Loading(false);
        }
    }

    /// <summary>
    /// Shows the loading group and sets the player camera's enabled flag to the same value. The
    /// camera is on while loading and off once loading ends.
    /// </summary>
    private void Loading(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoading, inValue);

        if (PlayerCamera.instance != null)
        {
            PlayerCamera.instance.CachedCamera.enabled = inValue; 
        }
    }

    /// <summary>
    /// Only the gem and sapphire labels are updated here; the ticket counter gets no text from this
    /// method.
    /// </summary>
    public void UpdateCurrency()
    {
        labelGems.text = SharedUtils.FormatNumber(UserInfo.Me.Gems);
        labelSapphires.text = SharedUtils.FormatNumber(UserInfo.Me.Sapphires);
    }

    private void OnCurrencyUpdate(Message inMessage)
    {
        UpdateCurrency();
    }

    private void OnInventoryUpdate(Message inMessage)
    {
        UpdateUserItemIDs();
    }

    /// <summary>
    /// Shows the loading group and opens the sapphire shop info popup by name.
    /// </summary>
    public void BtnClicked_SapphireShopInfo()
    {
        SharedUtils.SetActiveUI(groupLoading, true);

        AJPWWindowManager.OpenWindow<UI_Popup_SapphireShopInfo>("UI_Popup_SapphireShopInfo", OnWindowDownloaded);
    }

    private void OnWindowDownloaded(AJPWWindow inWindow)
    {
    }

    /// <summary>
    /// Shows the feedback button and configures it for the given feedback type.
    /// </summary>
    void SetupFeedbackButton(UI_Window_Feedback.FeedbackType inType)
    {
        SharedUtils.SetActiveUI(buttonFeedback.gameObject, true);
        buttonFeedback.Setup(inType);
    }

}
