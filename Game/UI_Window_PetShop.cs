/*
 * Pet adoption shop that takes the user through three steps: SHOP, where they pick a pet from a
 * paged list, then CUSTOMIZE and CREATENAME, each of which is a separate bundled window opened
 * beside this one. The static Open loads the window. Its callback picks the starting menu, going
 * straight to CUSTOMIZE when only one pet is offered, and then calls Setup. Setup builds the page
 * list and starts a coroutine that waits for initialization before spawning a preview avatar. When
 * a new pet is chosen, the old avatar plays an exit animation, and MUpdate destroys it once the
 * clip length has elapsed. A purchase goes through StoreManager, and its result comes back as a
 * PetBuyMessage on "Network.pb". The listener is added in OnOpen and removed in OnClose. While the
 * shop is open it hides the avatar viewer, den customizer and avatar customizer, and it restores
 * their earlier visibility when it closes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class UI_Window_PetShop : FENSANOR.NGUI.AJPWWindow
{
    public enum Menu
    {
        SHOP,
        CUSTOMIZE,
        CREATENAME
    }

    /// <summary>
    /// Set in Open's callback and in OnOpen, and cleared on close, disable and destroy;
    /// SpawnSelectedPetCoroutine keeps waiting while it is null.
    /// </summary>
    public static UI_Window_PetShop instance
    {
        get; private set;
    }

    public UI_PageSystem.PageSystemInfo pageSystemInfo;

    [Header("Camera")]
    public TweenTransform tweenCamera;
    public Transform transformPetRight;
    public Transform transformPetLeft;

    [Header("SpawnedPet")]
    public Transform spawnedPetParent;
    public GameObject groupLoadingSpawnedPet;

    [Header("Buttons")]
    public GameObject groupButtonNext;
    public UIButton buttonNext;
    public UILabel labelButtonNext;
    public UIButton buttonBack;    

    [Header("Store")]
    public UI_ShopItem shopItemPrefab;

    [Header("PriceTag")]
    public GameObject groupPriceTag;
    public UILabel labelPriceTag;
    public UISprite spriteCurrency;
    public UISprite spriteBG;
    private string _nameDefID1;
    private string _nameDefID2;
    
    /// <summary>
    /// Setup stores the caller's list by reference, so ClearSpawnedPetButtons also empties the list
    /// the caller passed in.
    /// </summary>
    List<PurchasableDef> _purchasableDefs = new List<PurchasableDef>();    

    private Menu currentMenu = Menu.SHOP;
    private PurchasableDef _initialPurchasableDef = null;

    public List<string> userItemDefIDs { get; private set; }
    [Header("Tweening")]
    public Transform tween;
    public Transform petMenuRot;

    [Header("Loading")]
    public GameObject groupLoading;

    [Header("Audio")]
    public CoreAudioSource avatarSpawnSound;
    public CoreAudioSource pcExitSound;
    public CoreAudioSource pcEnterSound;

    /// <summary>
    /// Set to 1 second on every menu change. MUpdate counts it down and keeps the back button
    /// disabled until it reaches zero.
    /// </summary>
    private float _backButtonEnableTimer;

    /// <summary>
    /// Captured in OnOpen before the three other UIs are hidden, so that OnClose can put each one
    /// back exactly as it was.
    /// </summary>
    private bool _avatarViewerWasOpen = false;
    private bool _denCustomizeWasOpen = false;
    private bool _avatarCustomizeWasOpen = false;

    public bool finishedSpawning { get; private set; }
    public ActorBase spawnedPetObject { get; private set; }
    public PetInfo spawnedPetInfo
    {
        get
        {
            if (spawnedPetObject == null)
                return null;
            return spawnedPetObject.info as PetInfo;
        }
    }

    /// <summary>
    /// Holds the previous avatar while its exit animation plays; MUpdate destroys it once
    /// _petDestroyTimer runs out.
    /// </summary>
    public ActorBase spawnedPetAvatarToDestroy { get; private set; }
    /// <summary>
    /// -1 means no countdown is pending. AnimatePetInOut sets it to the length of the exit clip.
    /// </summary>
    private float _petDestroyTimer = -1f;

    public string storeDefID { get; private set; }
    public PurchasableDef purchasableDefSelected { get; private set; }

    public static void Open(List<PurchasableDef> inPurchasableDefs, string inStoreChartDefID, PurchasableDef inInitialPurchasableDef)
    {
        System.Action<FENSANOR.NGUI.AJPWWindow> openCallback =
                        (window) =>
                        {
                            UI_Window_PetShop instance = AJPWWindowManager.GetWindow("UI_Window_PetShop") as UI_Window_PetShop;
                            UI_Window_PetShop.instance = instance;

                            // With a single pet the shop list is skipped. GotoMenu runs before
                            // Setup, so its back-button check still sees the list the instance
                            // held before this call.
                            if (inPurchasableDefs.Count == 1)
                            {
                                instance.GotoMenu(Menu.CUSTOMIZE);
                            }
                            else
                            {
                                instance.GotoMenu(Menu.SHOP);
                            }
                            instance.Setup(inPurchasableDefs, inStoreChartDefID, inInitialPurchasableDef);
                        };
        GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_PetShop", openCallback));
    }

    public static void Open(PurchasableDef inPurchasableDef, string inStoreChartDefID, PurchasableDef inInitialPurchasableDef)
    {
        List<PurchasableDef> purchasableDefs = new List<PurchasableDef>();
        purchasableDefs.Add(inPurchasableDef);
        Open(purchasableDefs, inStoreChartDefID, inInitialPurchasableDef);
    }

    protected override void OnOpen()
    {
        base.OnOpen();

        instance = this;

        if (UI_HUD.instance != null)
        {
            UI_HUD.instance.Loading(false);
        }

        if (UI_AvatarViewer.instance != null)
        {
            _avatarViewerWasOpen = UI_AvatarViewer.instance.groupOnOff.activeSelf;
            SharedUtils.SetActiveUI(UI_AvatarViewer.instance.groupOnOff, false);
        }

        if (UI_DenCustomize.instance != null)
        {
            _denCustomizeWasOpen = UI_DenCustomize.instance.groupOnOff.activeSelf;
            UI_DenCustomize.instance.isVisible = false;
        }

        if (UI_AvatarCustomizer.instance != null)
        {
            _avatarCustomizeWasOpen = UI_AvatarCustomizer.instance.groupOnOff.activeSelf;
            SharedUtils.SetActiveUI(UI_AvatarCustomizer.instance.groupOnOff, false);
        }

        SharedUtils.SetActiveUI(groupPriceTag, false);

        CoreMessageManager.AddListener<PetBuyMessage>("Network.pb", OnBuy);

        // Slides the panel to x 0 over 0.35 seconds.
        tween.DOLocalMoveX(0, 0.35f);

    }

    protected override void OnClose()
    {
        base.OnClose();
        instance = null;

        CoreMessageManager.RemoveListener<PetBuyMessage>("Network.pb", OnBuy);

        // Closes the two step windows so they do not stay open after the shop closes.
        AJPWWindowManager.CloseWindow("UI_Window_PetShop_CreateName");
        AJPWWindowManager.CloseWindow("UI_Window_PetShop_Customize");

        if (UI_AvatarViewer.instance != null)
        {
            SharedUtils.SetActiveUI(UI_AvatarViewer.instance.groupOnOff, _avatarViewerWasOpen);
        }
        if (UI_DenCustomize.instance != null)
        {
            UI_DenCustomize.instance.isVisible = _denCustomizeWasOpen;
        }
        if (UI_AvatarCustomizer.instance != null)
        {
            SharedUtils.SetActiveUI(UI_AvatarCustomizer.instance.groupOnOff, _avatarCustomizeWasOpen);
        }
    }

    public override void MOnDisable()
    {
        base.MOnDisable();
        instance = null;
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        instance = null;
    }

    /// <summary>
    /// Collects the def IDs of the user's pets, skipping any pet without a def, and replaces the
    /// property with the new list.
    /// </summary>
    void UpdateUserItemIDs()
    {
        List<PetInfo> pets = UserInfo.Me.User.Pets;
        List<string> userItemDefIDs = new List<string>();
        for (int i = 0; i < pets.Count; ++i)
        {
            if (pets[i].def != null)
            {
                userItemDefIDs.Add(pets[i].def.defID);
            }
        }

        this.userItemDefIDs = userItemDefIDs;
    }

    public void Setup(List<PurchasableDef> inPurchasableDefs, string inStoreChartDefID, PurchasableDef inInitialPurchasableDef)
    {
        _purchasableDefs = inPurchasableDefs;
        _initialPurchasableDef = inInitialPurchasableDef;

        Setup(inStoreChartDefID);
    }
    
    private void Setup(string inStoreChartDefID)
    {
        storeDefID = inStoreChartDefID;

        SpawnPets();
    }

    public override void MUpdate()
    {
        base.MUpdate();

        if (spawnedPetAvatarToDestroy != null)
        {
            // The countdown runs only while the timer is zero or more. When it reaches zero or
            // below, the old avatar is destroyed and the timer is set back to -1; for example, a
            // 0.5-second clip lasts about 30 frames at 60 fps.
            if (_petDestroyTimer >= 0)
            {
                _petDestroyTimer -= Time.deltaTime;
                if (_petDestroyTimer <= 0)
                {
                    DestroyPet();
                    _petDestroyTimer = -1;
                }
            }
        }
        
        if (buttonBack.gameObject.activeSelf)
        {
            if (_backButtonEnableTimer > 0)
            {
                _backButtonEnableTimer -= Time.deltaTime;                
            }
            buttonBack.isEnabled = _backButtonEnableTimer <= 0;

            if (buttonNext != null)
            {
                // Next is enabled only while some avatar is parented under spawnedPetParent, and
                // that includes one that is still exiting.
                buttonNext.isEnabled = (spawnedPetParent.childCount > 0);
            }

        }
    }
    
    void SpawnPets()
    {
        PurchasableDef purchasableDefForPetIndex = null;

        UpdateUserItemIDs();

        // The page system is built from the same list that the loop below searches, so the initial
        // def is found by reference. If several entries match, the last one is kept; if none
        // match, the result is null.
        UI_PageSystem.PageSystemInfo.CreatePageSystem(pageSystemInfo, _purchasableDefs, shopItemPrefab.gameObject);
        for(int index = 0; index < _purchasableDefs.Count; index++)
        {
            PurchasableDef def = _purchasableDefs[index];
            if(def == _initialPurchasableDef)
            {
                purchasableDefForPetIndex = def;
            }
        }

        SpawnSelectedPet(purchasableDefForPetIndex);
    }    
    
    void ClearSpawnedPetButtons()
    {
        pageSystemInfo.ClearAccessories();
        _purchasableDefs.Clear();
    }

    public void GotoMenu(Menu inMenu)
    {
        currentMenu = inMenu;

        // Loading starts on for every menu. SHOP turns it off straight away, while the other two
        // menus leave it on until OnMenuDownloaded runs after their window has loaded.
        Loading(true);

        _backButtonEnableTimer = 1f;

        switch (currentMenu)
        {
            case Menu.SHOP:
                AJPWWindowManager.CloseWindow("UI_Window_PetShop_Customize", true);
                AJPWWindowManager.CloseWindow("UI_Window_PetShop_CreateName", true);
                MoveCamera(transformPetRight);

                Loading(false);
                break;
            case Menu.CREATENAME:
                AJPWWindowManager.OpenWindow<UI_Window_PetShop_CreateName>("UI_Window_PetShop_CreateName", OnMenuDownloaded);
                AJPWWindowManager.CloseWindow("UI_Window_PetShop_Customize", true);
                break;
            case Menu.CUSTOMIZE:
                AJPWWindowManager.OpenWindow<UI_Window_PetShop_Customize>("UI_Window_PetShop_Customize", OnMenuDownloaded);
                AJPWWindowManager.CloseWindow("UI_Window_PetShop_CreateName", true);                
                break;
            default:
                break;
        }

        TweenWindow();

        // Back is shown in CUSTOMIZE only when there is more than one pet to go back to, and it is
        // always shown in CREATENAME; Next is shown only in SHOP. For example, with one def in
        // CUSTOMIZE neither button is shown.
        bool mm_back = (((_purchasableDefs.Count > 1) && currentMenu == Menu.CUSTOMIZE) || currentMenu == Menu.CREATENAME);
        SharedUtils.SetActiveUI(buttonBack.gameObject, mm_back);
        SharedUtils.SetActiveUI(groupButtonNext, currentMenu == Menu.SHOP);
    }

    /// <summary>
    /// Runs after a step window has loaded. It closes the other step window again, moves the camera
    /// to the left pet anchor, and clears the loading overlay that GotoMenu set.
    /// </summary>
    void OnMenuDownloaded(FENSANOR.NGUI.AJPWWindow inWindow)
    {
        TweenWindow();
        switch (currentMenu)
        {
            case Menu.CREATENAME:
                AJPWWindowManager.CloseWindow("UI_Window_PetShop_Customize", true);
                MoveCamera(transformPetLeft);
                break;
            case Menu.CUSTOMIZE:
                AJPWWindowManager.CloseWindow("UI_Window_PetShop_CreateName", true);
                MoveCamera(transformPetLeft);
                break;
            default:
                break;
        }
        Loading(false);
    }

    void MoveCamera(Transform inTransform)
    {
        // The tween starts from the camera's current transform. ResetToBeginning runs before Play
        // so the move restarts even if an earlier camera tween was still running.
        tweenCamera.from = tweenCamera.transform;
        tweenCamera.to = inTransform;
        tweenCamera.ResetToBeginning();
        tweenCamera.Play(true);
    }

    void TweenWindow()
    {
        // SHOP slides the panel to x 0 and rotates the menu to +25 degrees; the other menus slide
        // it to -1100 and rotate to -25 degrees. Each move takes 0.35 seconds.
        if (currentMenu == Menu.SHOP)
        {
            tween.DOLocalMoveX(0, 0.35f).SetEase(Ease.InOutCubic);
            petMenuRot.DOLocalRotate(new Vector3(0, 25f, 0), 0.35f).SetEase(Ease.InOutCubic);
        }
        else
        {
            tween.DOLocalMoveX(-1100, 0.35f);
            petMenuRot.DOLocalRotate(new Vector3(0, -25, 0), 0.35f).SetEase(Ease.InOutCubic);
        }
    }

    private IEnumerator SpawnSelectedPetCoroutine(PurchasableDef inPurchasableDef)
    {
        //wait until we're initialized
        while (instance == null || this == null || gameObject.activeInHierarchy == false || pageSystemInfo.pageSystemCloned == null || pageSystemInfo.initialized == false)
        {
            yield return null;
        }
        CoreAudioManager.PlayUISound(avatarSpawnSound);

        List<UI_ShopItem> shopItems = pageSystemInfo.GetPageItemAssets<UI_ShopItem>();
        // The selected item's background gets the highlight colour, and every other item is reset
        // to the normal colour.
        for (int i = 0; i < shopItems.Count; i++)
        {
            if (shopItems[i].purchasableDef == inPurchasableDef)
            {
                shopItems[i].InvItem.spriteBG.color = SharedUtils.SetColor(99, 210, 255);
            }
            else
            {
                shopItems[i].InvItem.spriteBG.color = SharedUtils.SetColor(255, 237, 204);
            }
        }

        if (spawnedPetObject != null)
        {
            spawnedPetAvatarToDestroy = spawnedPetObject;
        }

        // If an earlier exit countdown is still running, everything under spawnedPetParent is
        // destroyed at once and the timer is reset. Otherwise the previous avatar plays its exit
        // animation, and that starts the countdown.
        if (_petDestroyTimer > 0)
        {
            DestroySpawnedPets();
        }
        else if (spawnedPetAvatarToDestroy != null)
        {
            AnimatePetInOut(spawnedPetAvatarToDestroy.gameObject, true);
        }

        purchasableDefSelected = inPurchasableDef;

        PetInfo petInfo = PetInfo.CreateDefault(inPurchasableDef.defID);
        // The avatar is created right away from a default PetInfo. Its enter animation is played
        // later, from onPetSpawnedFinished.
        spawnedPetObject = AvatarManager.CreateAvatarNow("30212", petInfo, Vector3.zero, Quaternion.identity, onPetSpawnedFinished);
        spawnedPetObject.transform.parent = spawnedPetParent;
        // Placed 100 units below the parent's origin and moved onto the parent's layer.
        spawnedPetObject.transform.localPosition = new Vector3(0, -100, 0);
        spawnedPetObject.transform.localScale = CoreSharedUtils.One; ;
        spawnedPetObject.transform.SetLayer(spawnedPetParent.gameObject.layer);

        // Only the first child receives the dais rotation for this pet's def.
        if (spawnedPetObject.transform.childCount > 0)
        {
            Transform infoTransform = spawnedPetObject.transform.GetChild(0);
            if (infoTransform != null)
                SharedUtils.SetDaisRotation(infoTransform.transform, petInfo.def, false);
        }

        // The price tag shows the cost, the colour StoreManager chooses for it, and the icon for
        // its currency.
        labelPriceTag.text = SharedUtils.FormatNumber(inPurchasableDef.GetCost());
        StoreManager.UpdatePriceTagColor(inPurchasableDef, spriteBG, labelPriceTag, gameObject);
        SharedUtils.SetCurrencyIcon(inPurchasableDef.CurrencyType, spriteCurrency);
    }

    public void SpawnSelectedPet(PurchasableDef inPurchasableDef)
    {
        GCR.instance.StartCoroutine(SpawnSelectedPetCoroutine(inPurchasableDef));
    }

    void onPetSpawnedFinished(ActorInfo inActorInfo)
    {
        AnimatePetInOut(spawnedPetObject.gameObject, false);
    }

    void LoadingSpawnedPet(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoadingSpawnedPet, inValue);

        Loading(inValue);
    }

    public void BtnClicked_Next()
    {
        // Moves forward SHOP to CUSTOMIZE to CREATENAME; in CREATENAME the button does nothing.
        switch (currentMenu)
        {
            case Menu.SHOP:
                GotoMenu(Menu.CUSTOMIZE);
                break;
            case Menu.CUSTOMIZE:
                GotoMenu(Menu.CREATENAME);
                break;
        }
    }

    public void BtnClicked_Back()
    {
        // Moves one step back; from SHOP it goes through the close flow instead.
        switch (currentMenu)
        {
            case Menu.CUSTOMIZE:
                GotoMenu(Menu.SHOP);
                break;
            case Menu.CREATENAME:
                GotoMenu(Menu.CUSTOMIZE);
                break;
            default:
                BtnClicked_Close();
                break;
        }
    }

    public void BtnClicked_Close()
    {
        Loading(true);

        // Asks for confirmation only after the user has left SHOP and while Back is visible.
        // Loading stays on until the user answers.
        if (currentMenu != Menu.SHOP && buttonBack.gameObject.activeSelf)
        {
            AJPWWindowManager.QueuePopupYesNo(LocalizationChartData.GetString("33261"), string.Empty, (string button) => { OnCloseConfirm(button); }, LocalizationChartData.GetString("28219"), LocalizationChartData.GetString("2561"));
        }
        else
        {
            Close();
        }
    }

    void OnCloseConfirm(string inButton)
    {
        // Only "btn_yes" closes the window; any other button clears loading and keeps the shop
        // open.
        if (inButton == "btn_yes")
        {
            Close();
        }
        else
        {
            Loading(false);
        }
    }

    public void BtnClicked_Purchase()
    {
        // The def of the previewed pet, not the selected list entry, is what gets bought, and the
        // two names come from the CreateName window's static fields.
        PurchasableDef defCheck = spawnedPetInfo.def as PurchasableDef;
        if (defCheck == null)
        {
            return;
        }

        Loading(true);

        StoreManager.PurchaseItem(defCheck, storeDefID, -1, null, StoreManager.EStoreType.PET, spawnedPetInfo, UI_Window_PetShop_CreateName.name1, UI_Window_PetShop_CreateName.name2);
        // If the user cannot afford the pet, loading is cleared at once; otherwise it stays on
        // until OnBuy runs.
        if (!UserInfo.Me.CanPurchase(defCheck))
        {
            Loading(false);
        }
    }

    public void Loading(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoading, inValue);
    }

    void OnBuy(PetBuyMessage inMessage)
    {
        Loading(false);
        // The HUD loading indicator is switched on here, and on failure it is switched off again
        // below.
        UI_HUD.instance.Loading(true);

        if (inMessage.Success)
        {
            UI_Popup_Particles.Open(UI_Popup_Particles.Style.Stars);
            // The pet is made active only outside a den. After the adoption popup this window
            // closes, and every window closes unless the animal-switch or den-pets window is open.
            if (!RoomManager.instance.IsDen)
            {
                PetXtHandler.SwitchPet(inMessage.PetInfo.invId);
            }

            UI_Popup_PetAdoption.Open(inMessage.PetInfo);

            Close(true, false);

            if (UI_Window_AnimalSwitch.instance == null && UI_Window_DenPets.instance == null)
            {
                AJPWWindowManager.CloseAll(true);
            }            
        }
        else
        {
            string title = LocalizationChartData.GetString("17396");
            string body = LocalizationChartData.GetString("32935");
            AJPWWindowManager.QueuePopupOK(title, body, null);
            UI_HUD.instance.Loading(false);
        }
    }

    void AnimatePetInOut(GameObject inGameObject, bool inExit)
    {
        Animation animation = inGameObject.GetComponent<Animation>();
        // Exit plays "petExit" and arms the destroy countdown with that clip's length. Enter first
        // resets the parent's rotation and then plays "petEnter".
        if (inExit)
        {
            animation.Play("petExit", PlayMode.StopAll);
            AnimationClip clip = animation.GetClip("petExit");
            _petDestroyTimer = clip.length;
            CoreAudioManager.PlayUISound(pcExitSound);
        }
        else
        {
            spawnedPetParent.localRotation = CoreSharedUtils.Identity;
            animation.Play("petEnter", PlayMode.StopAll);
            CoreAudioManager.PlayUISound(pcEnterSound);
        }
    }

    public void DestroyPet()
    {
        if (spawnedPetAvatarToDestroy != null)
        {
            Destroy(spawnedPetAvatarToDestroy.gameObject);
            spawnedPetAvatarToDestroy = null;
        }
    }

    /// <summary>
    /// Destroys every avatar under the parent, clears both references and stops any pending
    /// countdown.
    /// </summary>
    public void DestroySpawnedPets()
    {
        SharedUtils.DestroyChildren(spawnedPetParent);
        spawnedPetObject = null;
        spawnedPetAvatarToDestroy = null;
        _petDestroyTimer = -1;
    }

    public void Dance()
    {
        // Does nothing while no avatar is spawned.
        if (spawnedPetObject != null)
        {
            spawnedPetObject.Mesh.PlayAnim("Action_Dance", true);
        }
    }
}
