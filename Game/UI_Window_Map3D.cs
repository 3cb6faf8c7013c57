/*
 * Shows a 3D world map window whose camera tweens between an overview and one land at a time, with
 * a clickable button for each land and building. MAwake registers the static instance, hides the
 * den button and picks a normal or Night of Phantoms theme. Setup then collects placeholders,
 * spawns game items and buttons, and tweens to the overview 0.1 s later. While the window is
 * enabled, the world cameras, fallthrough panel and open chat history are switched off, and
 * OnCloseComplete restores them. GoTo, GoToAll and OnBackButton keep desiredLoc and backButtonIn
 * in step, and MUpdate reads both to pick which back button to show.
 */
using DG.Tweening;
using FENSANOR.NGUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UI_Window_Map3D : AJPWWindow 
{
    [System.Serializable]
    public class CustomDateInfo
    {
        [RootSelector("CalendarRef", "CalendarChartData", false, true)]
        public string calendarDefID;
        public Color labelStrokeColor;
    }
    /// <summary>
    /// Each entry pairs a calendar definition ID with a label stroke colour.
    /// </summary>
    public CustomDateInfo[] customDateInfo;

    // Camera Stuff
    public Transform tweenCam;
    private EventDelegate _tweenCamEvent;

    // Locations
    [System.Serializable]
    public class MapLocations
    {
        public Transform Jamaa;
        public Transform Shiveer;
        public Transform CoralCanyons;
        public Transform SarepiaForest;
        public Transform CrystalSands;
        public Transform Appondale;
        public Transform Zios;
        public Transform Kimbara;
        public Transform All;
        public Transform Start;
    }
    /// <summary>
    /// These are camera anchors: TweenTo copies their world position and rotation onto tweenCam,
    /// and desiredLoc is compared against All and Start to decide back-button behaviour.
    /// </summary>
    public MapLocations locations;
    public UIButton buttonTweenToAll;
    public UIButton buttonClose;
    public UnityEvent OnGoToLand;
    public UnityEvent OnGoToAll;
    /// <summary>
    /// This is true while the camera is at or heading to a single land (set by GoTo) and false for
    /// the overview (set by GoToAll). MUpdate uses it to pick which back button is visible.
    /// </summary>
    private bool backButtonIn = false;

    [System.Serializable]
    public class MapButtons
    {
        /// <summary>
        /// mapLocations is filled from child placeholders by FindAndAddLocations. allButtons holds
        /// the buttons spawned from them in SpawnButtons. Both lists are only appended to, so each
        /// Setup call adds more entries.
        /// </summary>
        public List<UI_Btn_Map3D_Location> mapLocations = new List<UI_Btn_Map3D_Location>();
        public List<UI_Btn_Map3D> allButtons = new List<UI_Btn_Map3D>();
    }
    public MapButtons buttons;

    /// <summary>
    /// The values are explicit partway through. JAMAA_CLUBGEOZ is 3 and JAMAA_PILLOWHUT is 4, then
    /// SERAPIAFOREST_THEATER restarts at 5, so ZIOS_BRADYSLAB is 6 and so on up to
    /// APPONDALE_CLAWSNPAWS at 16. JAMAA_SAPPHIRESTORE and CORALCANYONS_EPICWONDERS are both 17, so
    /// they compare equal. Check the numbering before adding an entry.
    /// </summary>
    public enum EBuildings
    {
        NONE,
        JAMAA_JAMMART,
        JAMAA_STORE,
        JAMAA_CLUBGEOZ,
        JAMAA_PILLOWHUT,
        JAMAA_SAPPHIRESTORE = 17, // NEW
        JAMAA_ALPHAHQ = 18, // NEW
        SERAPIAFOREST_THEATER = 5,
        ZIOS_BRADYSLAB,
        ZIOS_BRADYSTHEATER,
        ZIOS_TEMPLE,
        ZIOS_CHAMBEROFKNOWLEDGE,
        CRYSTALSANDS_FRUITSHACK,
        CRYSTALSANDS_AQUARIUM,
        CORALCANYONS_ARTSTUDIO,
        CORALCANYONS_DENSTORE,
        SHIVEER_COCOAHUT,
        APPONDALE_MUSEUM,
        APPONDALE_CLAWSNPAWS,
        CORALCANYONS_EPICWONDERS = 17,
    }

    public enum EButtonType
    {
        NONE,
        LAND,
        CLOTHINGSTORE,
        DENITEMSTORE,
        PET,
        VIDEOS,
        GAMES,
        DENSTORE,
        EBOOK,
        STORE_GENERIC
    }

    public enum ELands
    {
        NONE,
        JAMAA,
        SHIVEER,
        CORALCANYONS,
        SERAPIAFOREST,
        APPONDALE,
        ZIOS,
        KIMBARA,
        CRYSTALSANDS
    }

    [System.Serializable]
    public class Buildings
    {
        public bool storesOn = false;
        public bool videosOn = false;
        public GameObject groupStoresOff;
        public GameObject groupVideosOff;

        public Texture2D textureDenStore;
        public Texture2D textureDenItemStore;
        public Texture2D textureClothingStore;
        public Texture2D textureVideo;
        public Texture2D textureGames;
        public Texture2D textureEbook;
        public Texture2D texturePet;
        public Texture2D textureStore;

        //Spawning
        public UI_Btn_Map3D buttonPrefab;
    }
    public Buildings buildings;

    [System.Serializable]
    public class LandButtons
    {
        public UI_Btn_Map3D Jamaa;
        public UI_Btn_Map3D Shiveer;
        public UI_Btn_Map3D CoralCanyons;
        public UI_Btn_Map3D SarepiaForest;
        public UI_Btn_Map3D CrystalSands;
        public UI_Btn_Map3D Appondale;
        public UI_Btn_Map3D Zios;
        public UI_Btn_Map3D Kimbara;
    }
    /// <summary>
    /// SpawnButtons fills these by land. Non-land buttons are then linked to the matching field
    /// here as their parent land.
    /// </summary>
    public LandButtons landButtons;

    UICamera cameraScript3D;
    public Camera mapCamera;

	/// <summary>
	/// Only MAwake assigns this. MOnDisable and MOnDestroy set it back to null.
	/// </summary>
	public static UI_Window_Map3D instance = null;

    [System.Serializable]
    public struct MapVisuals
    {
        public GameObject phantomObject;
        public GameObject gameItem;

        public GameObject nop_phantomVortexPrefab;
        public GameObject nop_phantomVortexPrefab2;
    }
    public MapVisuals mapVisuals;

    public Transform desiredLoc { get; private set; }
    public GameObject groupNightOfPhantoms;
    public GameObject groupDenButton;

    bool _tweening = false;
    bool _nightOfPhantoms = false;

    public GameObject groupLoading;

    bool _chatHistoryOpenOnLoad = false;
    public GameObject groupOnOff;

    /// <summary>
    /// These are the vortex objects spawned by FindAndSpawnPhantomVortex. That happens only when
    /// the phantom theme is active.
    /// </summary>
    List<GameObject> _spawnedVortexs = new List<GameObject>();

    /// <summary>
    /// This countdown, in seconds, runs from _canGoToDenTime each time the window is enabled. Until
    /// it reaches zero the den button stays hidden and BtnClicked_GoToDen ignores clicks.
    /// </summary>
    float _canGoToDenTimer = 2.0f;
    float _canGoToDenTime = 2.0f;
    //-------------------------------------------
    // SETUP
    //-------------------------------------------
    public override void MAwake()
	{
		base.MAwake();
		instance = this;

        // The den button starts hidden. MUpdate shows it again once the den timer runs out.
        SharedUtils.SetActiveUI(groupDenButton, false);
        // The theme is chosen once, on awake, so a calendar change while the window exists does
        // not switch it.
        SetupCalendarTheme();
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

    //-------------------------------------------
    // UPDATE
    //-------------------------------------------
    public override void MUpdate()
    {
        base.MUpdate();

        if (Avatar_Local.instance != null && Avatar_Local.instance.Mover.State != ActorMoverState.MoveInWorld) // Hax bug fix
        {
            Close();
        }

        SharedUtils.SetActiveUI(buildings.groupStoresOff, !buildings.storesOn);
        SharedUtils.SetActiveUI(buildings.groupVideosOff, !buildings.videosOn);

        //Back Buttons
        if (buttonTweenToAll && buttonClose)
        {
            // Close is offered only at the overview, and "tween to all" only at a land. During the
            // 0.1 s after Setup, desiredLoc is Start, so both are hidden: buttonClose because
            // desiredLoc is not All, and buttonTweenToAll because backButtonIn is still false.
            SharedUtils.SetActiveUI(buttonClose.gameObject, desiredLoc == locations.All && !backButtonIn);
            SharedUtils.SetActiveUI(buttonTweenToAll.gameObject, desiredLoc != locations.All && backButtonIn);
        }

        // The den button is updated only on the frame the timer crosses zero. It appears only when
        // DenManager.MyDen is false, and stays in that state until the next enable.
        if (_canGoToDenTimer > 0)
        {
            _canGoToDenTimer -= Time.deltaTime;
            if (_canGoToDenTimer <= 0.0f)
            {
                SharedUtils.SetActiveUI(groupDenButton, !DenManager.MyDen);
            }
        }

    }

    public override void MOnEnable()
    {
        base.MOnEnable();

        // Each enable restarts the 2 s delay before the den button can appear or be used.
        _canGoToDenTimer = _canGoToDenTime;
        SharedUtils.SetActiveUI(groupDenButton, false);

        // The world cameras are turned off while the map shows. OnCloseComplete turns them back on
        // in the same order.
        Camera3D.instance.SetEnabled(false);
        PlayerCamera.instance.CachedCamera.enabled = false;
        if (WaterfallHelper.instance != null)
        {            
            WaterfallHelper.instance.DisableCamera();
        }
        EnableFallthrough(false);

        if (UI_HUD.instance != null)
        {
        }

        // Whether chat history was open is remembered here, and it is toggled closed if so.
        // OnCloseComplete toggles it back open based on this flag.
        _chatHistoryOpenOnLoad = UI_ChatHistory.UIChatHistory.chatHistoryOn;
        if(_chatHistoryOpenOnLoad)
        {
            UI_ChatHistory.instance.BtnClicked_ToggleChatHistory();
        }

        if (AnalyticsManager.instance != null)
        {
            AnalyticsDef tracker = AnalyticsChartData.GetDefWithDefID("17476", true);
            AnalyticsManager.instance.AJEvent(tracker);
        }
    }
    public override void OnDisable()
    {
        base.OnDisable();
        // Closing the window also closes the epic dens popup that BtnClicked_EpicDen may have
        // opened.
        AJPWWindowManager.CloseWindow("UI_Popup_EpicDens", false);
    }

    protected override void OnCloseComplete()
    {
        base.OnCloseComplete();
        Camera3D.instance.SetEnabled(true);
        PlayerCamera.instance.CachedCamera.enabled = true;
        if (WaterfallHelper.instance != null)
        {
            WaterfallHelper.instance.EnableCamera();
        }
        EnableFallthrough(true);
        if (UI_HUD.instance != null)
        {
            UI_ChatHistory.instance.CloseChatHistory();
        }
        if (_chatHistoryOpenOnLoad)
        {
            UI_ChatHistory.instance.BtnClicked_ToggleChatHistory();
        }
    }

    //-------------------------------------------
    // SETUP MAP
    //-------------------------------------------
    public void Setup()
	{
		// The camera snaps to Start with no tween, so the later move to the overview animates from
		// there.
		tweenCam.localPosition = locations.Start.localPosition;
		tweenCam.localRotation = locations.Start.localRotation;
		desiredLoc = locations.Start;

		// Placeholders must be collected before SpawnButtons, which iterates buttons.mapLocations.
		FindAndAddLocations();
        FindAndSpawnGameItems();

        SpawnButtons();
        // This is invoked by name, so renaming GoToAll breaks the delayed move without a compile
        // error.
        Invoke("GoToAll", 0.1f);
	}
	public void GoToAll()
	{
        backButtonIn = false;
		// Land buttons are deselected and OnGoToAll fires right after the 0.5 s tween starts, not
		// when it ends.
		desiredLoc = locations.All;
		UnselectAll();
		TweenTo(desiredLoc);

        OnGoToAll.Invoke();
	}
	public void GoTo(ELands inLand)
	{
		// A land with no case here (NONE) leaves desiredLoc unchanged. The camera still re-tweens
		// to the current location, and backButtonIn still becomes true.
		switch(inLand)
		{
			case ELands.JAMAA: desiredLoc = locations.Jamaa; break;
			case ELands.SHIVEER: desiredLoc = locations.Shiveer; break;
			case ELands.CORALCANYONS: desiredLoc = locations.CoralCanyons; break;
			case ELands.SERAPIAFOREST: desiredLoc = locations.SarepiaForest; break;
			case ELands.APPONDALE: desiredLoc = locations.Appondale; break;
			case ELands.ZIOS: desiredLoc = locations.Zios; break;
			case ELands.KIMBARA: desiredLoc = locations.Kimbara; break;
            case ELands.CRYSTALSANDS: desiredLoc = locations.CrystalSands; break;

        }
        backButtonIn = true;
        TweenTo(desiredLoc);
        OnGoToLand.Invoke();
	}
	private void TweenTo(Transform inLoc)
	{
		// Position and rotation both use 0.5 s with InOutCubic easing, so they move together and
		// arrive at the same time.
		tweenCam.DOMove(inLoc.position, 0.5f).SetEase(Ease.InOutCubic);
		tweenCam.DORotate(inLoc.rotation.eulerAngles, 0.5f).SetEase(Ease.InOutCubic);
	}
	public void UnselectAll()
	{
		for(int i=0; i<buttons.allButtons.Count; i++)
		{
			UI_Btn_Map3D currButton = buttons.allButtons[i];
			// Only land buttons carry a selected state that is cleared here.
			if(currButton.enumButtonType == EButtonType.LAND)
			{
				currButton.MarkSelected(false);
			}
		}
	}

	public void ToggleStores()
	{
	}

    public void ToggleVideos()
    {
    }

    private void SpawnButtons()
	{
		
		for(int i=0; i<buttons.mapLocations.Count; i++)
		{
			UI_Btn_Map3D_Location buttonPlaceholder = buttons.mapLocations[i];
            // The level availability check is skipped in the editor, so every placeholder spawns
            // there. In builds, a placeholder whose level def is missing or unavailable gets no
            // button.
            if (!Application.isEditor)
            {
                LevelDef currLevelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(buttonPlaceholder.levelID, true);
                if (currLevelDef == null || currLevelDef.IsAvailable == false)
                {
                    continue;
                }
            }
            UI_Btn_Map3D spawnedButton = SharedUtils.Instance(buildings.buttonPrefab) as UI_Btn_Map3D;

			// The spawned button is parented to the placeholder with an identity local transform
			// and the same layer, so it sits exactly where the placeholder is and is raycast the
			// same way.
			spawnedButton.transform.parent = buttonPlaceholder.transform;
			spawnedButton.transform.localPosition = CoreSharedUtils.Zero;
			spawnedButton.transform.localScale = CoreSharedUtils.One;
			spawnedButton.transform.localRotation = CoreSharedUtils.Identity;
			spawnedButton.gameObject.layer = buttonPlaceholder.gameObject.layer;

			spawnedButton.iconHeight = buttonPlaceholder.iconHeight;
			
			// Land buttons get a convex mesh collider using the placeholder's mesh. Other buttons
			// get a capsule collider with the placeholder's centre, radius, height and direction.
			// If the placeholder has no such collider, the new one keeps Unity's defaults.
			if(buttonPlaceholder.type == EButtonType.LAND)
			{
				MeshCollider placeholderCol = buttonPlaceholder.GetComponent<MeshCollider>();
				MeshCollider newMeshCol = spawnedButton.gameObject.AddComponent<MeshCollider>();
				if(placeholderCol != null)
				{
					newMeshCol.sharedMesh = placeholderCol.sharedMesh;
					newMeshCol.convex = true;
				}

				spawnedButton.newCollider = newMeshCol;

				if(placeholderCol != null)
				{
					// The placeholder's own collider is removed so that only the spawned button
					// receives clicks in that spot.
					GameObject.Destroy(placeholderCol);
				}
			}
			else
			{
				CapsuleCollider placeholderCol = buttonPlaceholder.GetComponent<CapsuleCollider>();

				CapsuleCollider newMeshCol = spawnedButton.gameObject.AddComponent<CapsuleCollider>();
				if(placeholderCol != null)
				{
					newMeshCol.center = placeholderCol.center;
					newMeshCol.radius = placeholderCol.radius;
					newMeshCol.height = placeholderCol.height;
					newMeshCol.direction = placeholderCol.direction;
				}

				spawnedButton.newCollider = newMeshCol;

				if(placeholderCol != null)
				{
					GameObject.Destroy(placeholderCol);
				}
			}
			spawnedButton.Setup(buttonPlaceholder);
			buttons.allButtons.Add(spawnedButton);
		}
		// The land buttons are indexed in this first pass so that the next pass can find each
		// non-land button's parent land. If no land button was spawned for a land, its landButtons
		// field keeps its earlier value.
		for(int i=0; i<buttons.allButtons.Count; i++)
		{
			UI_Btn_Map3D currButton = buttons.allButtons[i];
			if(currButton.enumButtonType == EButtonType.LAND)
			{
				
				switch(currButton.enumLand)
				{
					case ELands.JAMAA: landButtons.Jamaa = currButton; break;
					case ELands.SERAPIAFOREST: landButtons.SarepiaForest = currButton; break;
					case ELands.SHIVEER: landButtons.Shiveer = currButton; break;
					case ELands.CORALCANYONS: landButtons.CoralCanyons = currButton; break;
                    case ELands.CRYSTALSANDS: landButtons.CrystalSands = currButton; break;
                    case ELands.ZIOS: landButtons.Zios = currButton; break;
					case ELands.APPONDALE: landButtons.Appondale = currButton; break;
					case ELands.KIMBARA: landButtons.Kimbara = currButton; break;
				}
			}
		}
		for(int i=0; i<buttons.allButtons.Count; i++)
		{
			UI_Btn_Map3D currButton = buttons.allButtons[i];
			if(currButton.enumButtonType != EButtonType.LAND)
			{
				switch(currButton.enumLand)
				{
					case ELands.JAMAA: currButton.SetParentLand(landButtons.Jamaa); break;
					case ELands.SERAPIAFOREST: currButton.SetParentLand(landButtons.SarepiaForest); break;
					case ELands.SHIVEER: currButton.SetParentLand(landButtons.Shiveer); break;
					case ELands.CORALCANYONS: currButton.SetParentLand(landButtons.CoralCanyons); break;
                    case ELands.CRYSTALSANDS: currButton.SetParentLand(landButtons.CrystalSands); break;
					case ELands.ZIOS: currButton.SetParentLand(landButtons.Zios); break;
                    case ELands.APPONDALE: currButton.SetParentLand(landButtons.Appondale); break;
					case ELands.KIMBARA: currButton.SetParentLand(landButtons.Kimbara); break;
				}
			}
		}
	}
    private void FindAndAddLocations()
    {
        // Passing true includes inactive children, so disabled placeholders still get buttons.
        var foundTransforms = GetComponentsInChildren<UI_Btn_Map3D_Location>(true);
        foreach (var t in foundTransforms)
        {
            buttons.mapLocations.Add(t);
        }
    }

	// Button Clicks --------------
	public void BtnClicked_Close()
	{
		Close();
	}

    public void BtnClicked_EpicDen()
    {
        // The loading overlay stays up until the popup has opened and its callback calls
        // OnEpicDenDownloaded.
        Loading(true);
        AJPWWindowManager.OpenWindow<UI_Popup_EpicDens>("UI_Popup_EpicDens",
            window =>
            {
                OnEpicDenDownloaded(window);
            });
    }
    private void OnEpicDenDownloaded(AJPWWindow inWindow)
    {
        Loading(false);
    }

    void EnableFallthrough(bool inEnable)
    {
        // This looks for a direct child named Panel_Fallthrough on the 3D camera. If there is
        // none, nothing happens.
        Transform fallThroughTrans = Camera3D.instance.transform.Find("Panel_Fallthrough");
        if(fallThroughTrans)
        {
            SharedUtils.SetActiveUI(fallThroughTrans.gameObject, inEnable);
        }
    }
    void FindAndSpawnGameItems()
    {
        // Every descendant named GAMEITEM gets its own copy of mapVisuals.gameItem, centred on it
        // with unit scale.
        List<Transform> foundNodes = gameObject.transform.FindChildrenByName("GAMEITEM");
        for(int i=0; i<foundNodes.Count; i++)
        {
            GameObject spawnedItem = Instantiate(mapVisuals.gameItem) as GameObject;
            spawnedItem.transform.parent = foundNodes[i];
            spawnedItem.transform.localPosition = CoreSharedUtils.Zero;
            spawnedItem.transform.localRotation = Quaternion.identity;
            spawnedItem.transform.localScale = CoreSharedUtils.One;
        }
    }

    void FindAndSpawnPhantomVortex()
    {
        // Nodes named VORTEX1 get the first vortex prefab and nodes named VORTEX2 get the second.
        // Both kinds are tracked in _spawnedVortexs.
        List<Transform> foundNodes = gameObject.transform.FindChildrenByName("VORTEX1");
        for (int i = 0; i < foundNodes.Count; i++)
        {
            GameObject spawnedItem = Instantiate(mapVisuals.nop_phantomVortexPrefab) as GameObject;
            spawnedItem.transform.parent = foundNodes[i];
            spawnedItem.transform.localPosition = CoreSharedUtils.Zero;
            spawnedItem.transform.localRotation = Quaternion.identity;
            spawnedItem.transform.localScale = CoreSharedUtils.One;

            _spawnedVortexs.Add(spawnedItem);
        }

        List<Transform> foundNodes2 = gameObject.transform.FindChildrenByName("VORTEX2");
        for (int i = 0; i < foundNodes2.Count; i++)
        {
            GameObject spawnedItem = Instantiate(mapVisuals.nop_phantomVortexPrefab2) as GameObject;
            spawnedItem.transform.parent = foundNodes2[i];
            spawnedItem.transform.localPosition = CoreSharedUtils.Zero;
            spawnedItem.transform.localRotation = Quaternion.identity;
            spawnedItem.transform.localScale = CoreSharedUtils.One;

            _spawnedVortexs.Add(spawnedItem);
        }
    }

    public void BtnClicked_GoToDen()
    {
        if(_canGoToDenTimer > 0)
        {
            return;
        }
        // The den is entered through the HUD's den button handler, and then this map window is
        // closed.
        UI_HUD.instance.BtnClicked_Den();
        AJPWWindowManager.CloseWindow("UI_Window_Map3D", true);
    }

    void SetupCalendarTheme()
    {
        // The background colour and the phantom group both follow whether this calendar date is
        // available.
        _nightOfPhantoms = SharedUtils.CalendarDateIsAvailable("26359");
        SharedUtils.SetActiveUI(groupNightOfPhantoms, _nightOfPhantoms);
        if(_nightOfPhantoms)
        {
            mapCamera.backgroundColor = SharedUtils.SetColor(28.0f, 25.0f, 32.0f);
            FindAndSpawnPhantomVortex();
        }
        else
        {
            mapCamera.backgroundColor = SharedUtils.SetColor(66.0f, 98.0f, 126.0f);
        }
    }

    public void Loading(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoading, inValue);
    }

    protected override void OnBackButton()
    {
        // From the start view or the overview, back closes the window. From a land, it returns to
        // the overview instead.
        if (desiredLoc == locations.Start || desiredLoc == locations.All)
        {
            Close();
        }
        else
        {
            GoToAll();
        }
    }
}
