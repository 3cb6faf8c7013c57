/*
 * Previews a store accessory on a separate actor built from the player's current avatar or pet
 * info. UI_Popup_StoreItem supplies the color index and handles buying, color swaps and paging.
 * Open loads the bundled window and calls Setup. On first use Setup spawns the actor, and
 * AttachCallback then attaches the item; on later calls Setup re-attaches directly. While the
 * window is open the shop is hidden, currency stretching is off and the player camera is disabled.
 * OnClose brings back the shop and camera and closes the store popup.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using FENSANOR;
using FENSANOR.NGUI;

//------------------------------------------
public class UI_Window_FittingRoom : AJPWWindow
{
    //------------------------------------------
    PurchasableDef _purchasableDef = null;

    public static UI_Window_FittingRoom instance
    {
        get;
        private set;
    }

    public ActorMesh spawnedMesh
    {
        get;
        private set;
    }

    public ActorBase spawnedAvatar
    {
        get;
        private set;
    }

    public AvatarInfo avatarInfo
    {
        get;
        private set;
    }

    public Transform avatarParent;
    public UI_SpinWithMouse spinScript;
    public GameObject groupLoading;
    public SharedUtils.UIAvatarCamera avatarCamera;

    public UIButton buttonChangeColor;
    public UIButton buttonBuy;

    CurrencyType _currentCurrencyType;
    bool _currentAllowColor;
    bool _initialized = false;

    /// <summary>
    /// Holds the five slot objects from the last accessory attach, any of which may be null. They
    /// are destroyed before the next attach and recolored by BtnClicked_SwapColor.
    /// </summary>
    List<GameObject> _spawnedItems = new List<GameObject>();
    bool _usePet = false;

    public ClothingInfo _savedItemHead = null;
    public ClothingInfo _savedItemFace = null;
    public ClothingInfo _savedItemNeck = null;
    public ClothingInfo _savedItemBack = null;
    public ClothingInfo _savedItemFeet = null;
    public ClothingInfo _savedItemTail = null;
    //------------------------------------------
    public static void Open(PurchasableDef inDef, bool inAllowChangeColor, bool inUsePet)
    {
        // The callback finds the window by name and runs Setup with the chosen item.
        Action<AJPWWindow> del = (window) =>
        {
            UI_Window_FittingRoom instanceWindow = AJPWWindowManager.GetWindow("UI_Window_FittingRoom") as UI_Window_FittingRoom;
            instanceWindow.Setup(inDef, inAllowChangeColor, inUsePet);
        };

        GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_FittingRoom", del));
    }

    public void Setup(PurchasableDef inDef, bool inAllowChangeColor, bool inUsePet)
    {
        // On the first call the cache assumes a Tickets skin and a visible color button. A Tickets
        // item that allows color changes therefore downloads no skin and moves no buttons, while a
        // Gems item starts the Gems skin download.
        if (!_initialized)
        {
            _currentCurrencyType = CurrencyType.Tickets;
            _currentAllowColor = true;
        }

        _purchasableDef = inDef;
        _usePet = inUsePet;

        // The actor is spawned only while spawnedAvatar is null; after that, later Setup calls
        // reuse it. A new actor gets its item through AttachCallback, and an existing one through
        // the direct Attach call. Both read the color index from UI_Popup_StoreItem.instance.
        if (spawnedAvatar == null)
        {
            AvatarDef inAvatarDef = SpawnAvatar();
            SharedUtils.AdjustCameraForAvatarSize(inAvatarDef, avatarCamera, true);
        }
        else
        {
            Attach(inDef, UI_Popup_StoreItem.instance.ColorIndex);
        }

        if (inDef.CurrencyType != _currentCurrencyType)
        {
            // SetSkin runs as a coroutine on GCR while the cache is updated at once, so a second
            // Setup for the same currency does not start the download again.
            GCR.instance.StartCoroutine(this.SetSkin(_purchasableDef.CurrencyType));
            _currentCurrencyType = inDef.CurrencyType;
        }

        if(inAllowChangeColor != _currentAllowColor)
        {
            SharedUtils.SetActiveUI(buttonChangeColor.gameObject, inAllowChangeColor);
            // Without the color button the buy button is centered; with it, the buy button sits at
            // x = 207 beside it.
            if (inAllowChangeColor == false)
            {
                buttonBuy.transform.localPosition = SharedUtils.Zero; //move to center
            }
            else
            {
                buttonBuy.transform.localPosition = new Vector3(207, 0, 0); //move back along side change color
            }
            _currentAllowColor = inAllowChangeColor;
        }

        _initialized = true;
    }

    //------------------------------------------
    public override void MAwake()
    {
        base.MAwake();

        // instance is set in both MAwake and MOnEnable, and cleared on disable and destroy.
        instance = this;
    }

    //------------------------------------------
    public override void MOnEnable()
    {
        base.MOnEnable();

        instance = this;
    }

    //------------------------------------------
    public override void MOnDisable()
    {
        base.MOnDisable();

        instance = null;
    }

    //------------------------------------------
    public override void MOnDestroy()
    {
        base.MOnDestroy();

        instance = null;
    }

    //------------------------------------------
    AvatarDef SpawnAvatar()
    {
        // The loading group stays visible until UpdateSpawnedAvatarAccessories hides it after the
        // accessory attach finishes.
        Loading(true);
        spinScript.target = avatarParent;
        AvatarDef inAvatarDef = null;

        ActorInfo inInfo = null;

        if (_usePet == true)
        {
            inInfo = new PetInfo(UserInfo.Me.User.CurrentPetInfo);
        }
        else
        {
            inInfo = new AvatarInfo(UserInfo.Me.User.CurrentAvInfo);
        }

        // The new info's registered actors are cleared before it is passed to
        // AvatarManager.CreateAvatarNow.
        inInfo.ClearRegisteredActors();

        spawnedAvatar = AvatarManager.CreateAvatarNow("22087", inInfo, Vector3.zero, Quaternion.identity, AttachCallback);

        inAvatarDef = inInfo.Def;

        spawnedMesh = spawnedAvatar.Mesh;
        // The mesh is placed under avatarParent with an identity local transform and that parent's
        // layer, so the spin control, which targets avatarParent, turns it.
        spawnedMesh.UpdateBodyColors();
        spawnedMesh.transform.parent = avatarParent;
        spawnedMesh.transform.localPosition = SharedUtils.Zero;
        spawnedMesh.transform.localRotation = SharedUtils.Identity;
        spawnedMesh.transform.localScale = SharedUtils.One;
        spawnedMesh.transform.SetLayer(avatarParent.gameObject.layer);

        return inAvatarDef;
    }

    //------------------------------------------
    protected override void OnOpen()
    {
        base.OnOpen();

        // The buttons start disabled; TransitionPopupStoreItem enables them again one second later
        // through Invoke.
        ToggleButtons(false);
        ToggleStoreVis(false);
        TransitionPopupStoreItem(true);

        if (UI_Window_Currency.instance != null)
        {
            UI_Window_Currency.instance.ToggleStretch(false);
        }

        // The main player camera stays off while the preview is open. OnClose turns it back on
        // unless UI_AvatarCustomizer is open.
        PlayerCamera.instance.CachedCamera.enabled = false;
    }

    //------------------------------------------
    protected override void OnClose()
    {
        base.OnClose();

        ToggleStoreVis(true);

        if (UI_Popup_StoreItem.instance != null)
        {
            AJPWWindowManager.CloseWindow("UI_Popup_StoreItem");
        }

        if (UI_AvatarCustomizer.instance != null)
        {
            return;
        }

        PlayerCamera.instance.CachedCamera.enabled = true;
    }

    //------------------------------------------
    void AttachCallback(ActorInfo inInfo)
    {
        Attach(_purchasableDef, UI_Popup_StoreItem.instance.ColorIndex);
    }

    //------------------------------------------
    void Attach(PurchasableDef inPurchasableDef, int inColorIndex = -1)
    {
        // A null def does nothing. Pet previews look up the def ID in the pet accessory chart, and
        // all others in the avatar chart. A color index of -1 keeps the accessory info's own
        // colors.
        if (inPurchasableDef != null)
        {
            Loading(true);
            AvatarAccessoryDef inAccessDef = null;

            if (_usePet == true)
            {
                inAccessDef = ChartDataObject<AvatarAccessoryDef, PetAccessoryChartData>.GetDefWithDefID(inPurchasableDef.defID);
            }
            else
            {
                inAccessDef = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(inPurchasableDef.defID);
            }

            StartCoroutine(AttachRoutine(inAccessDef, inColorIndex));
        }       
    }

    //------------------------------------------
    IEnumerator AttachRoutine(AvatarAccessoryDef inAccessDef, int inColorIndex = -1)
    {
        // Existing accessories are cleared even when the accessory def lookup returned null.
        spawnedAvatar.ClearAllAccessories();

        if (inAccessDef != null)
        {
            ClothingInfo info = StoreManager.GetAvatarAccessoryInfo(inAccessDef);
            
            if (inColorIndex >= 0)
            {
                // Each colorDefIDs entry holds four color IDs. Index 2, for example, copies
                // colorDefIDs[2][0] through [3] into color1 through color4.
                info.color1DefID = inAccessDef.colorDefIDs[inColorIndex][0];
                info.color2DefID = inAccessDef.colorDefIDs[inColorIndex][1];
                info.color3DefID = inAccessDef.colorDefIDs[inColorIndex][2];
                info.color4DefID = inAccessDef.colorDefIDs[inColorIndex][3];
            }
                        
            foreach (GameObject go in _spawnedItems)
            {
                GameObject.Destroy(go);
            }

            yield return null; //let objects delete prior to re-attaching. fix for some items attaching, then being deleted.

            _spawnedItems.Clear();

            // The attach is awaited, so the slot objects are recorded before the accessories are
            // updated and loading is hidden.
            yield return StartCoroutine(spawnedMesh.AttachAccessoryWithInfo(info, (nAttachedAcc) => {
                _spawnedItems.Add(nAttachedAcc.accObjBackLeft);
                _spawnedItems.Add(nAttachedAcc.accObjBackRight);
                _spawnedItems.Add(nAttachedAcc.accObjCentered);
                _spawnedItems.Add(nAttachedAcc.accObjFrontLeft);
                _spawnedItems.Add(nAttachedAcc.accObjFrontRight);
            }, false));
        
            UpdateSpawnedAvatarAccessories();
        }
    }

    //------------------------------------------
    void UpdateSpawnedAvatarAccessories()
    {
        spawnedMesh.UpdateAttachedAccessoriesForCurrentMesh();
        Loading(false);       
    }

    //------------------------------------------
    void ToggleStoreVis(bool inValue)
    {
        if (UI_Shop.instance != null)
        {
            if(inValue == false)
            {
                // The shop is hidden by moving its group 12000 units along x rather than
                // deactivating it. Moving it back to the origin restores it.
                UI_Shop.instance.groupOnOff.transform.localPosition = new Vector3(12000, 0, 0); //move off screen..
            }
            else
            {
                UI_Shop.instance.groupOnOff.transform.localPosition = SharedUtils.Zero;
            }          
        }
    }

    //------------------------------------------
    void TransitionPopupStoreItem(bool inValue)
    {
        if (UI_Popup_StoreItem.instance != null)
        {
            UI_Popup_StoreItem.instance.ToggleFittingRoom(inValue);
        }

        if (inValue == true)
        {
            // Only the opening transition schedules EnableButtons, one second later.
            Invoke("EnableButtons", 1);
        }
    }

    //------------------------------------------
    void EnableButtons()
    {
        ToggleButtons(true);
    }

    //------------------------------------------
    void ToggleButtons(bool inValue)
    {
        buttonBuy.isEnabled = inValue;
        buttonChangeColor.isEnabled = inValue;
    }

    //------------------------------------------
    public void Loading(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoading, inValue);
    }

    //------------------------------------------
    public void BtnClicked_SwapColor()
    {
        // The index is read before the popup's own swap handler runs. Each non-null spawned object
        // is recolored with it, and then the popup is told to swap.
        int index = UI_Popup_StoreItem.instance.ColorIndex;

        int c1;

        for (int i = 0; i < _spawnedItems.Count; i++)
        {
            if (_spawnedItems[i] != null)
            {
                SharedUtils.ChangeColor(_spawnedItems[i], _purchasableDef, index, out c1);
            }
        }

        if (UI_Popup_StoreItem.instance != null)
        {
            UI_Popup_StoreItem.instance.BtnClicked_SwapColor();
        }
    }

    //------------------------------------------
    public void BtnClicked_Buy()
    {
        UI_Popup_StoreItem.instance.BtnClicked_Buy();
    }

    //------------------------------------------
    IEnumerator SetSkin(CurrencyType inCurrencyType)
    {
        // Gems, Sapphires and Tickets each download their SkinManager skin onto this window. Any
        // other currency type leaves the skin as it is.
        switch (inCurrencyType)
        {
            case CurrencyType.Gems:
                yield return GCR.instance.StartCoroutine(DownloadAndSetSkin(SkinManager.instance.skinGems, this.gameObject));
                break;
            case CurrencyType.Sapphires:
                yield return GCR.instance.StartCoroutine(DownloadAndSetSkin(SkinManager.instance.skinSapphires, this.gameObject));
                break;
            case CurrencyType.Tickets:
                yield return GCR.instance.StartCoroutine(DownloadAndSetSkin(SkinManager.instance.skinTickets, this.gameObject));
                break;
        }
    }

    //------------------------------------------
    public void BtnClicked_NextItem()
    {
        // Next and previous are forwarded to the store popup only when it exists.
        if (UI_Popup_StoreItem.instance != null)
        {
            UI_Popup_StoreItem.instance.BtnClicked_NextItem();
        }
    }

    //------------------------------------------
    public void BtnClicked_prevItem()
    {
        if (UI_Popup_StoreItem.instance != null)
        {
            UI_Popup_StoreItem.instance.BtnClicked_PrevItem();
        }
    }
}
