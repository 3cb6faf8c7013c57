/*
 * Drives one treasure-hunt pin on the map. Setup stores the hunt definition and sets the locked,
 * owned and special-pin visuals, then starts coroutines on GCR.instance that load the pin texture
 * and, for single-avatar hunts, the required avatar icon. Enabling plays an entrance tween and a
 * pin sound after a shared random delay, and disabling drops the avatar texture. A click opens the
 * start window with the stored definition. OpenStore swaps the map for the avatar-create window in
 * purchase mode and hides avatars outside the allowed list of the definition held by
 * UI_Window_TreasureHuntCreate; its buy and close buttons then lead back to the map through
 * OnAvatarSelectionClose and WaitForTreasureHuntMap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_Btn_TreasureHunt_Create : ManagedBehaviour
{

    public bool isLocked;
    public GameObject groupLocked;
    public GameObject groupUnlocked;
    public int stopNumber;

    public UI_Window_TreasureHuntMap mainWindow;

    public TreasureHuntDef _thDef;

    public GameObject allAvatarsGroup;
    public GameObject selectAvatarsGroup;

    public UITexture createTexture;
    public UISprite createSprite;

    public UIButton button;

    public bool freeAvatar;
    public GameObject groupCantGo;
    public UITexture textureRequiredAvatar;
    public GameObject groupStarburst;
    public GameObject groupIsOwned;

    public UITweener tweenIsSpecial;

    private UI_Window_TreasureHuntMap thm;

    /// <summary>
    /// Must run before BtnClicked, which passes _thDef on. jDef.animationPathBundleIDs needs at
    /// least one element because index 0 is read directly. The coroutines run on GCR.instance
    /// rather than this object, so they keep going after this pin is disabled; that is why the
    /// loaders re-check their widgets after each wait.
    /// </summary>
    public void Setup(int InStopNumber, bool IsLocked, UI_Window_TreasureHuntMap InWindow, TreasureHuntDef jDef)
    {
        _thDef = jDef;
        stopNumber = InStopNumber;
        isLocked = IsLocked;
        mainWindow = InWindow;

        // Only exactly one allowed avatar gets a required-avatar icon; zero or several fall
        // through to the all-avatars group further down.
        if (_thDef.allowedAvatars.Count == 1)
        {
            GCR.instance.StartCoroutine(SetAvatarIcon(textureRequiredAvatar, _thDef.allowedAvatars[0]));
        }

		if (!string.IsNullOrEmpty(jDef.animationPathBundleIDs[0]))
		{			
            GCR.instance.StartCoroutine(DownloadTreasureHuntPinIcon(jDef.animationPathBundleIDs[0]));

            // Special pins are recognised by exact bundle-path matches. Either match turns on the
            // starburst and plays the special tween.
            bool isRare = jDef.animationPathBundleIDs[0] == "Journeys/Map/Rare";
            bool isSapphire = jDef.animationPathBundleIDs[0] == "Journeys/Map/Sapphire";

			SharedUtils.SetActiveUI(groupStarburst, isRare || isSapphire);

            if ( isRare || isSapphire )
            {
                tweenIsSpecial.Play(true);
            }
		}


        // Owned means the definition appears in the HUD's list of hunts available today. Invoke
        // calls PlayRotTween by its string name one second later, so renaming that method silently
        // stops the rotation.
        bool isOwned = UI_HUD.instance.GetTreasureHuntsAvailableToday(true).Contains(jDef);
        SharedUtils.SetActiveUI(groupIsOwned, isOwned);
        if (isOwned)
        {
            Invoke("PlayRotTween", 1f);
        }

        SharedUtils.SetActiveUI(groupLocked, isLocked);
        SharedUtils.SetActiveUI(groupUnlocked, !IsLocked);

        if (_thDef.allowedAvatars.Count == 1)
        {
            SharedUtils.SetActive(selectAvatarsGroup, true);
            SharedUtils.SetActive(allAvatarsGroup, false);

            // Returning here keeps the all-avatars group hidden for single-avatar hunts.
            return;
        }

        SharedUtils.SetActive(selectAvatarsGroup, false);
        SharedUtils.SetActive(allAvatarsGroup, true);
    }

    void PlayRotTween()
    {
        // Invoked by name from Setup. It plays tween group 23 on this object with the fixed
        // arguments shown.
        UIUtils.PlayTweenGroup(gameObject, 23, true, true, -1f, false, 0.35f, 0.7f);
    }

    public override void MOnEnable()
    {
        base.MOnEnable();
        // A random delay of 0.1 to 0.4 seconds staggers the pins. The same value goes to
        // PlayPinSound so the sound starts with the tween.
        float delay = UnityEngine.Random.Range(0.1f, 0.4f);
        UIUtils.PlayTweenGroup(gameObject, 1, true, true, delay, false, -1, -1);

        GCR.instance.StartCoroutine(PlayPinSound(delay));
	}
        
    public override void MOnDisable()
    {
        base.MOnDisable();

		// The icon texture is released on disable. SetAvatarIcon assigns it again on the next
		// Setup.
		if (textureRequiredAvatar != null && textureRequiredAvatar.mainTexture != null)
		{
			textureRequiredAvatar.mainTexture = null;
		}

	}

	IEnumerator PlayPinSound(float inDelay)
	{
        yield return new WaitForSeconds(inDelay);

		AudioManager.instance.PlaySound("20980");
	}

    IEnumerator DownloadTreasureHuntPinIcon(string path)
    {
        // Stops when the widget is missing or has been destroyed. The coroutine is not owned by
        // this object, so the check is repeated after the load.
        if (createTexture == null) yield break;

        Texture texture = null;

        // Widgets are sized to twice the texture's pixels. For example, a 64x40 texture gives a
        // 128x80 widget.
        float textureScale = (float)2;

        // Waits for the bundle load. The callback stores the asset, so a failed load leaves
        // texture null and skips the resize below.
        yield return GCR.instance.StartCoroutine(BundleManager2.instance.LoadBundledAsset(path, delegate (Texture asset)
        {
            texture = asset;
        }, BundleLoadType.LoadAsset, BundleQueue.UI, QualityLevel.Default));

        if (createTexture == null) yield break;
        if (texture != null)
        {
            if (createSprite != null)
            {
                SharedUtils.SetActive(createSprite.gameObject, false);
            }

            SharedUtils.SetActive(createTexture.gameObject, true);

            createTexture.mainTexture = texture;
            createTexture.MakePixelPerfect();
            
            int newHeight = Mathf.RoundToInt(texture.height * textureScale);
            int newWidth = Mathf.RoundToInt(texture.width * textureScale);
            createTexture.height = newHeight;
            createTexture.width = newWidth;
        }

        // The collider is added whether or not the load succeeded, sized to the widget's current
        // dimensions. Its centre sits at half the height, so for 128x80 the size is (128,80,1) and
        // the centre is (0,40,0), which covers y from 0 to 80.
        BoxCollider collider = button.gameObject.AddComponent<BoxCollider>();
        Vector3 size = new Vector3(createTexture.width, createTexture.height, 1);
        Vector3 center = new Vector3(0, createTexture.height * 0.5f, 0);

        collider.size = size;
        collider.center = center;
    }

    public void BtnClicked()
    {
        GCR.instance.StartCoroutine(WaitForTreasureHuntWindow());
    }

    IEnumerator WaitForTreasureHuntWindow()
    {
        // Opens the start window and hands it this pin's definition.
        UI_Window_TreasureHunt_Start startWindow =  WindowManager.OpenWindow("UI_Window_TreasureHunt_Start") as UI_Window_TreasureHunt_Start;

        while (startWindow == null)
        {
            yield return null; 
        }

        if (startWindow != null)
        {
            startWindow.Setup(_thDef);
        }
    }

    /// <summary>
    /// Unsubscribes itself before closing the map, so each registration closes the map only once.
    /// </summary>
    private void CloseTreasureHuntMap(IMessage inMsg)
    {
        MessageDispatcher.RemoveListener("AvatarSelectionOpen", new MessageHandler(CloseTreasureHuntMap));
        string _name = "UI_Window_TreasureHuntMap";
        WindowManager.CloseWindow(_name, true);
    }

    IEnumerator OpenStore(string message)
    {
        // A HUD scrim is opened before the map closes and the avatar window opens, and it stays up
        // until the layout settles below.
        UI_Window_HUDScrim hudScrim = WindowManager.OpenWindow("UI_Window_HUDScrim") as UI_Window_HUDScrim;

        while (hudScrim == null)
        {
            yield return null;
        }

        WindowManager.CloseWindow("UI_Window_TreasureHuntMap");
        WindowManager.OpenWindow("UI_Window_AvatarCreate");

        while (UI_Window_AvatarCreate.instance == null)
        {
            yield return null;
        }

        List<UI_Btn_AvatarSelect> disableAvatars = new List<UI_Btn_AvatarSelect>();
        UI_Btn_AvatarSelect avatarToSelect = null;

        // Sorts each avatar button into disableAvatars when its defID is missing from a non-empty
        // allowed list. With no hunt window, no definition or an empty list, every button stays.
        // avatarToSelect ends up as the last kept button in page order.
        foreach (UI_Btn_AvatarSelect _b in UI_Window_AvatarCreate.instance.pageSystemInfo.GetPageItemAssets<UI_Btn_AvatarSelect>())
        {
            if (UI_Window_TreasureHuntCreate.instance != null && UI_Window_TreasureHuntCreate.instance.GetTreasureHuntDef() != null && UI_Window_TreasureHuntCreate.instance.GetTreasureHuntDef().allowedAvatars.Count > 0 
                && !UI_Window_TreasureHuntCreate.instance.GetTreasureHuntDef().allowedAvatars.Contains(_b.actorInfo.defID))
            {               
                disableAvatars.Add(_b);
            }
            else
            {
                avatarToSelect = _b;
            }            
        }

        // The buy button stays hidden while buttons are removed and is shown again at the end of
        // setup.
        SharedUtils.SetActive(UI_Window_AvatarCreate.instance.buttonBuy.gameObject, false);

        for (int i=0; i < disableAvatars.Count; i++)
        {
            SharedUtils.SetActive(disableAvatars[i].gameObject, false);
            disableAvatars[i].ToggleSelected(false);
        }

        disableAvatars.Clear();

        if (avatarToSelect != null)
        {
            // Selection and centering wait until the avatar window reports IsOpen.
            while (UI_Window_AvatarCreate.instance != null && !UI_Window_AvatarCreate.instance.IsOpen)
            {
				yield return null;
            }

			avatarToSelect.ToggleSelected(true);
			avatarToSelect.gameObject.GetComponent<UICenterOnClick>().OnClick();
		}
            
        // Both layouts are disabled while hidden buttons drop out and are re-enabled on the last
        // frame of the loop below.
        UITable gridUI2d = UI_Window_AvatarCreate.instance.group2DUI.GetComponent<UITable>();
        gridUI2d.enabled = false;

        UIGrid centeredGridUIButtons = UI_Window_AvatarCreate.instance.pageSystemInfo.pageSystemCloned.grid;
        centeredGridUIButtons.enabled = false;

        // Waits four end-of-frames. Everything inside the if runs only on the final pass, when i
        // is 3.
        for (int i = 0; i < 4; i++)
        {
            yield return new WaitForEndOfFrame();
            if (i + 1 >= 4)
            {
                gridUI2d.enabled = true;
                centeredGridUIButtons.enabled = true;
                hudScrim.Close();

                // Both delegates are declared before the callbacks because the callbacks capture
                // these variables and remove them. They are assigned further down before being
                // added.
                EventDelegate purchaseCloseButtonEventDelegate = null;
                EventDelegate purchaseButtonEventDelegate = null;

                // Buy and close do the same thing: they unhook both delegates so neither fires
                // twice, then subscribe OnAvatarSelectionClose so closing the avatar window brings
                // the map back.
                EventDelegate.Callback callback = delegate ()
                {
                    UI_Window_AvatarCreate.instance.buttonBuy.onClick.Remove(purchaseButtonEventDelegate);
                    UI_Window_AvatarCreate.instance.purchaseCloseButton.onClick.Remove(purchaseCloseButtonEventDelegate);
                    MessageDispatcher.AddListener("AvatarSelectionClose", OnAvatarSelectionClose);
                };

                EventDelegate.Callback closeCallback = delegate ()
                {
					UI_Window_AvatarCreate.instance.buttonBuy.onClick.Remove(purchaseButtonEventDelegate);
					UI_Window_AvatarCreate.instance.purchaseCloseButton.onClick.Remove(purchaseCloseButtonEventDelegate);
					MessageDispatcher.AddListener("AvatarSelectionClose", OnAvatarSelectionClose);
				};

				purchaseCloseButtonEventDelegate = new EventDelegate(closeCallback);
                purchaseButtonEventDelegate = new EventDelegate(callback);

                // Marks the avatar window as opened from treasure hunts before its buttons are
                // wired.
                UI_Window_AvatarCreate.instance._cameFromTreasureHunts = true;
                UI_Window_AvatarCreate.instance.buttonBuy.onClick.Add(purchaseButtonEventDelegate);
                
                UI_Window_AvatarCreate.instance.purchaseCloseButton.onClick.Add(purchaseCloseButtonEventDelegate);
                UI_BuddyViewer.instance.buddyCardCamera.targetTexture = UI_BuddyViewer.instance.renderTextureBuddyCard;

                // The 3D group moves to the UI3D layer, and purchase mode is set before
                // ApplyModeBasedSettings reads it.
                GameObjectExtensions.SetLayerRecursively(UI_Window_AvatarCreate.instance.group3DUI, LayerMask.NameToLayer("UI3D"));
                UI_Window_AvatarCreate.instance.selectionMode.mode = UI_Window_AvatarCreate.SelectionMode.Mode.Purchase;
                UI_Window_AvatarCreate.instance.ApplyModeBasedSettings();
                SharedUtils.SetActive(UI_Window_AvatarCreate.instance.buttonBuy.gameObject);
            }
        }

    }
    
    /// <summary>
    /// Unsubscribes first so a later close message does not reopen the map again.
    /// </summary>
    private void OnAvatarSelectionClose(IMessage inMsg)
    {
        MessageDispatcher.RemoveListener("AvatarSelectionClose", new MessageHandler(OnAvatarSelectionClose));
        GCR.instance.StartCoroutine(WaitForTreasureHuntMap());
    }

    /// <summary>
    /// Shows a scrim, opens the map, and closes the scrim only once the map's instance exists.
    /// </summary>
    IEnumerator WaitForTreasureHuntMap()
    {
        UI_Window_HUDScrim hudScrim = WindowManager.OpenWindow("UI_Window_HUDScrim") as UI_Window_HUDScrim;

        while (hudScrim == null)
        {
            yield return null;
        }
        hudScrim.Setup(true);
        WindowManager.OpenWindow("UI_Window_TreasureHuntMap");

        while (UI_Window_TreasureHuntMap.instance == null)
        {
            yield return null; 
        }
        hudScrim.Close();
    }

    /// <summary>
    /// Resolves the avatar definition, then its icon image definition, and stops silently if either
    /// is missing. The texture is assigned only if the bundle load returns an asset.
    /// </summary>
    IEnumerator SetAvatarIcon(UITexture texture, string defID)
    {
        AvatarDef def = AvatarChartData.GetDefWithDefID(defID);
        if (def == null)
        {
            yield break;
        }

        ImageDef imageDef = ImageChartData.GetDefWithDefID(def.iconDefID);
        if (imageDef == null)
        {
            yield break;
        }

        Texture2D iconTex = null;
        string bundleID = imageDef.bundleID;
        yield return GCR.instance.StartCoroutine(BundleManager2.instance.LoadBundledAsset(bundleID, delegate (Texture2D loadedAsset)
        {
            iconTex = loadedAsset;
        }, BundleLoadType.LoadAsset, BundleQueue.UI, QualityLevel.Default));

        if (iconTex != null)
        {
            texture.mainTexture = iconTex;
            texture.MakePixelPerfect();
        }
    }
}
