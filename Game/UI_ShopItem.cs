/*
 * Runs one cell of the shop's paged grid. Setup takes the store ID and owned-ID list from
 * whichever of the page system's shop, pet shop or hotspot windows is set, then builds a
 * UI_InventoryItem child using colors chosen by the definition's type. Refresh checks ownership
 * again against a given or current list. BtnClicked_Item either previews a pet in the pet shop or
 * opens the store item popup with this cell's store ID and definition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENSANOR.NGUI;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_ShopItem : ManagedBehaviour
{
    private UI_InventoryItem _invItem;
    private PurchasableDef _purchasableDef;
    private string _storeDefID;
    /// <summary>
    /// A reference copied during Setup and passed to UI_InventoryItem.Create. Refresh does not use
    /// it; it reads the windows' current lists instead.
    /// </summary>
    private List<string> _userItemIDs;
    private int _itemIndex;
    private UI_PageSystemItem _pageSystemItem;
    public float inventoryItemScale = 1;

    public UI_InventoryItem InvItem
    {
        get
        {
            return _invItem;
        }
    }

    public PurchasableDef purchasableDef
    {
        get
        {
            return _purchasableDef;
        }
    }

    public int itemIndex
    {
        get
        {
            return _itemIndex;
        }
    }

    /// <summary>
    /// The windows are checked in the order shop, pet shop, hotspot, and the first one that is not
    /// null supplies the values. If none is set, the store ID and owned list stay null.
    /// </summary>
    public void Setup(UI_PageSystemItem inPageSystemItem, PurchasableDef inPurchasableDef, int index)
    {
        _pageSystemItem = inPageSystemItem;
        var shopWindow = _pageSystemItem.pageSystemPage.pageSystemInfo.shopWindow;
        var petShopWindow = _pageSystemItem.pageSystemPage.pageSystemInfo.petShopWindow;
        var hotspotWindow = _pageSystemItem.pageSystemPage.pageSystemInfo.hotspotWindow;

        if (shopWindow != null)
        {
            _storeDefID = shopWindow.storeDefID;
            _userItemIDs = shopWindow.userItemDefIDs;
        }
        else if (petShopWindow != null)
        {
            _storeDefID = petShopWindow.storeDefID;
            _userItemIDs = petShopWindow.userItemDefIDs;
        }
        else if (hotspotWindow != null)
        {
            _storeDefID = hotspotWindow.storeDefID;
            _userItemIDs = hotspotWindow.userItemDefIDs;
        }
        _purchasableDef = inPurchasableDef;
        _itemIndex = index;
        Setup();
    }

    /// <summary>
    /// All four color IDs start at "-1". Avatar and den accessories use their first color set only
    /// when it has at least four entries: [[a,b,c,d,e]] gives body1 a, body2 b, eye c and pattern
    /// d, while [[a,b]] leaves all four at "-1". Den definitions keep "-1", and avatar definitions
    /// use their own four color IDs.
    /// </summary>
    private void Setup()
    {
        var accessory = _purchasableDef as AvatarAccessoryDef;
        var denAccessory = _purchasableDef as DenAccessoryDef;
        var denDef = _purchasableDef as DenDef;
        var avatarDef = _purchasableDef as AvatarDef;
        string colorBody1ID = "-1", colorBody2ID = "-1", colorEyeID = "-1", colorPatternID = "-1";
        if (accessory != null)
        {
            bool hasValue = false;

            if (accessory.colorDefIDs.Count < 1)
            {
                hasValue = true;
            }
            else if (accessory.colorDefIDs[0].Count < 4)
            {
                hasValue = true;
            }

            if (hasValue) { }
            else
            {
                colorBody1ID = accessory.colorDefIDs[0][0];
                colorBody2ID = accessory.colorDefIDs[0][1];
                colorEyeID = accessory.colorDefIDs[0][2];
                colorPatternID = accessory.colorDefIDs[0][3];
            }
        }
        else if (denAccessory != null)
        {
            bool hasValue = false;

            if (denAccessory.colorDefIDs.Count < 1)
            {
                hasValue = true;
            }
            else if (denAccessory.colorDefIDs[0].Count < 4)
            {
                hasValue = true;
            }

            if (hasValue) { }
            else
            {
                colorBody1ID = denAccessory.colorDefIDs[0][0];
                colorBody2ID = denAccessory.colorDefIDs[0][1];
                colorEyeID = denAccessory.colorDefIDs[0][2];
                colorPatternID = denAccessory.colorDefIDs[0][3];
            }
        }
        else if (denDef != null)
        {
            // The den info is looked up, but no color is taken from it.
            DenRoomItemInfo denInfo = StoreManager.GetDenInfo(denDef);
            if (denInfo != null)
            {
            }
        }
        else if (avatarDef != null)
        {
            colorBody1ID = avatarDef.colorBody1DefID;
            colorBody2ID = avatarDef.colorBody2DefID;
            colorEyeID = avatarDef.colorEyeDefID;
            colorPatternID = avatarDef.colorPatternDefID;
        }

        // Builds the visible item under this transform in Shop mode, at inventoryItemScale, with
        // the copied owned-ID list.
        _invItem = UI_InventoryItem.Create(_purchasableDef, UI_InventoryItem.Mode.Shop, colorBody1ID, colorBody2ID, colorEyeID, colorPatternID, transform, inventoryItemScale, _userItemIDs);

        // When this cell has a UIButton, the button's press tween is aimed at the item's overlay
        // sprite.
        var btn = gameObject.GetComponent<UIButton>();
        if(btn) {
            btn.tweenTarget = _invItem.spriteOverlay.gameObject;
        }
    }

    /// <summary>
    /// An explicitly passed list takes precedence over the windows' lists, which are checked in the
    /// same order as in Setup. Nothing happens before the inventory item exists.
    /// </summary>
    public void Refresh(List<string> inUserItemIDs = null)
    {
        if (_invItem != null)
        {
            _invItem.Refresh();
            var shopWindow = _pageSystemItem.pageSystemPage.pageSystemInfo.shopWindow;
            var petShopWindow = _pageSystemItem.pageSystemPage.pageSystemInfo.petShopWindow;
            var hotspotWindow = _pageSystemItem.pageSystemPage.pageSystemInfo.hotspotWindow;
            if (inUserItemIDs != null)
            {
                _invItem.RefreshIsOwned(inUserItemIDs);
            }
            else if (shopWindow != null)
            {
                _invItem.RefreshIsOwned(shopWindow.userItemDefIDs);
            }
            else if (petShopWindow != null)
            {
                _invItem.RefreshIsOwned(petShopWindow.userItemDefIDs);
            }
            else if (hotspotWindow != null)
            {
                _invItem.RefreshIsOwned(hotspotWindow.userItemDefIDs);
            }
        }
    }

    /// <summary>
    /// Taps are ignored while the item is missing or still loading. Pet avatar definitions go to
    /// the pet shop's SpawnSelectedPet and never open the popup.
    /// </summary>
    public void BtnClicked_Item()
    {
        if (_invItem == null || _invItem.loading)
        {
            return;
        }

        var avatarDef = purchasableDef as AvatarDef;

        var windowShopItem = AJPWWindowManager.GetWindow("UI_Popup_StoreItem");
        if (avatarDef != null && avatarDef.isPet)
        {
            if (UI_Window_PetShop.instance != null)
            {
                UI_Window_PetShop.instance.SpawnSelectedPet(purchasableDef);
            }
        }
        else
        {
            // This happens when you tap to buy an item, and then tap another item quickly.
            // It opens the UI_ShopItem twice (and also doesn't set the page
            //  system to the second item.
            if (windowShopItem == null || !windowShopItem.IsOpenOrOpening)
            {
                 StartCoroutine(OpenShopItem());
            }
        }
    }

    /// <summary>
    /// Starts the bundle load, checks every frame until the popup's instance exists, then fills the
    /// popup from this cell.
    /// </summary>
    private IEnumerator OpenShopItem()
    {
        StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Popup_StoreItem", null));
        while (UI_Popup_StoreItem.instance == null)
        {
            yield return null;
        }

        UI_Popup_StoreItem.instance.UpdateWindowPropertiesFromShop(_storeDefID, _purchasableDef, true);
    }

    /// <summary>
    /// Calls into the inventory item, so Setup must have run first.
    /// </summary>
    public void SetCurrent(bool inValue)
    {
        _invItem.SetCurrent(inValue);
    }
}
