/*
 * Runs the avatar and pet customizer window. It drives the shared 3D viewer (UI_AvatarViewer),
 * which shows a working copy of the player's avatar or pet, and lets the user change colors,
 * pattern, eyes, lashes and clothing. Working copies are kept per inventory id in _avatarCopies
 * and _petCopies, and appearance edits are marked by inventory id in _avatarColorChanges and
 * _petColorChanges. On close, SendPlayerChangesToServer compares each copy with the user's stored
 * info to build one customize request. Lifecycle hooks come in pairs: OnOpen adds network
 * listeners that OnClose removes, and MOnEnable hides chat history and adds an inventory listener
 * that MOnDisable undoes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENSANOR.NGUI;
using DG.Tweening;


/// <summary>
/// The static instance field is the way other code reaches this window. OnOpen sets it, and
/// MOnDisable and OnDestroy clear it. Nearly every method also goes through
/// UI_AvatarViewer.instance, so the viewer has to exist while the window is in use.
/// </summary>
public class UI_AvatarCustomizer : AJPWWindow, IWheelCustomizer
{

   public static UI_AvatarCustomizer instance = null;
   public GameObject groupOnOff;

   /// <summary>
   /// desiredMenu holds one of these. MUpdate turns the background close collider on only while it
   /// is Neutral.
   /// </summary>
   public enum Avatar_Menu
   {
         Neutral,
         Clothing,
         Customize,
         NameBadge
   }
   /// <summary>
   /// customizeMenu holds one of these, and MUpdate shows exactly one of the color, eyes and
   /// patterns groups to match it.
   /// </summary>
   public enum Customize_Menu
   {
         Colors,
         Eyes,
         Patterns
   }
   /// <summary>
   /// Avatar is the first member, so a fresh _currentMode starts as Avatar before any SetMode call.
   /// </summary>
   public enum Mode
    {
        Avatar,
        Pet
    }
   /// <summary>
   /// MOnEnable sets both flags to true each time the window is enabled.
   /// </summary>
   [Serializable]
   public struct Drawers
   {
      public bool customizeOpen;
      public bool accessoriesOpen;
      public TweenPosition tweenCustomize;
      public TweenPosition tweenAccessories;
   };

   /// <summary>
   /// Reads the viewer's info on every access, so it follows whatever the viewer holds at call
   /// time. SetLashes polls it until it stops being null.
   /// </summary>
   public AvatarInfo avatarInfo { get {return UI_AvatarViewer.instance.avatarInfo; } }
   /// <summary>
   /// Lets wheel code that only knows IWheelCustomizer reach the same info, typed as ActorInfo.
   /// </summary>
   ActorInfo IWheelCustomizer.avatarInfo { get { return avatarInfo; } }

   public UIGrid gridTR;
   public GameObject groupLoading;
   public Drawers drawers;

   [Header("CustomizeTabs")] public GameObject m_patternsTab;
   public GameObject m_eyesTab;
   public GameObject m_colorTab;

   [Header("CustomizeGroups")] public GameObject m_colorGroup;
   public GameObject m_eyesGroup;
   public GameObject m_patternsGroup;

   [Header("Textures")] public UITexture m_texturePatterns;
   public UITexture m_textureEyes;
 
   /// <summary>
   /// lashesOn mirrors avatarInfo.hasEyelashes. groupLashesOn and groupLashesOff are always set to
   /// opposite visibility from it.
   /// </summary>
   [Header("EyeLashes")]
   bool    lashesOn;
    public  GameObject  groupLashesOff;
    public  GameObject  groupLashesOn;
 
   [Header("3D")]
   public UI_SpinWithMouse[] spinScripts;

   [Header("ColorWheels")] 
   private float m_setRecursivelyTimer;
   public FENSANOR.NGUI.UIColorWheel m_colorWheel_Color1;
   public FENSANOR.NGUI.UIColorWheel m_colorWheel_Color2;
   public FENSANOR.NGUI.UIColorWheel m_colorWheel_Eyes;
   public FENSANOR.NGUI.UIColorWheel m_colorWheel_Patterns;

   [Header("PatternWheel")]  
   public FENSANOR.NGUI.UIPatternWheel m_patternWheel;

   [Header("EyeWheel")]
   public FENSANOR.NGUI.UIEyeWheel     m_eyeWheel;

   [Header("Audio")]
   public CoreAudioSource panelInSound;
   public CoreAudioSource panelOutSound;
   [Header("Other")]
   public GameObject bgColliderCloseMenu;
   public GameObject customizeCloseBtn;

   public GameObject groupBackground;
   public GameObject    groupZoomIn;
   public GameObject    groupClearAccessories;
   public UI_Window_AvatarClothing windowClothing;
   public AJPWWindow windowCustomize;
   public UI_AvatarName avatarName;

   /// <summary>
   /// BtnClicked_JamCam sets this and BtnClicked_JamCamBack clears it. While it is set, SetMode
   /// refuses to switch, and the close button only leaves zoom.
   /// </summary>
   private bool          _zoomedIn;
   private List<ActorMeshAttachedAccessory> _btnSwitchOldAttached = null;
   /// <summary>
   /// Holds the avatar inventory ids whose colors, pattern, eyes or lashes were edited. At close,
   /// only the ids in this set get an appearance block in the request. Because it is a set,
   /// repeated edits of one avatar add nothing.
   /// </summary>
   private HashSet<int> _avatarColorChanges = new HashSet<int>();
   private HashSet<int> _petColorChanges = new HashSet<int>();
   /// <summary>
   /// Working copies keyed by inventory id. The viewer is given these copies, and
   /// SendPlayerChangesToServer writes each one back into the user's stored info. OnClose empties
   /// both dictionaries after that send.
   /// </summary>
   private Dictionary<int, AvatarInfo> _avatarCopies = new Dictionary<int, AvatarInfo>();
   private Dictionary<int, PetInfo> _petCopies = new Dictionary<int, PetInfo>();

   /// <summary>
   /// Records whether chat history was open when the window was enabled, so MOnDisable can toggle
   /// it back on.
   /// </summary>
   bool    _chatHistoryOpenOnLoad;

   public UILabel labelInventoryCount;
   public GameObject groupAvatarClothing;
   
   [Header("Pets")]
   public GameObject[] groupModeAvatar;
   public GameObject[] groupModePet;
   public UI_SpinWithMouse spinScriptPet;
   public GameObject[] groupOffIfBestDressed;

   private Mode mode;
   /// <summary>
   /// Changed only in SetMode. OnInventoryUpdate reads it to choose pet or avatar accessory counts.
   /// </summary>
   private Mode _currentMode;
   public Mode CurrentMode { get{return _currentMode; } }
   public UI_Btn_Master_02 buttonPetMode;
   public UI_Btn_Master_02 buttonAvatarMode;
   public UI_Btn_Master_02 buttonGiftCertificate;
   public UI_Btn_Master_02 buttonZoomIn;

   public Avatar_Menu        desiredMenu;
   public Customize_Menu     customizeMenu;
   /// <summary>
   /// Holds the last menu MUpdate acted on, so the lash button tween plays once per tab change
   /// instead of every frame.
   /// </summary>
   Customize_Menu            priorCustomizeMenu;


   /// <summary>
   /// Set through SetBestDressedPractice. On the level handled by the best-dressed branch of
   /// BtnClicked_Close, it chooses between closing the game outright and asking for confirmation.
   /// </summary>
   private bool _bestDressedPractice = false;

   /// <summary>
   /// Open this window with the Avatar tab of the customizer window.
   /// </summary>
   public static void Open(Mode inStartMode = Mode.Avatar, UI_Window_AvatarClothing.Menu inStartMenu = UI_Window_AvatarClothing.Menu.Clothing)
   {
      // Runs once the bundled window has downloaded. It sends the local avatar's position and yaw
      // to the server, then applies the requested start mode and menu on the new window.
      Action<AJPWWindow> onDownload = delegate (AJPWWindow window) {
         Transform trans = Avatar_Local.instance.CachedTrans;
         // The yaw is cast to int, so fractions of a degree are dropped: 123.9 becomes 123.
         AvatarXtHandler.QueueMoveUpdateNode(trans.position, (int)trans.rotation.eulerAngles.y,1.0f);
         UI_AvatarCustomizer customizer = window as UI_AvatarCustomizer;
         GCR.instance.StartCoroutine(customizer.SetStartMode(inStartMode, inStartMenu));
      };
      // The open runs as a coroutine on GCR, and onDownload receives the window once it exists.
      GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_AvatarCustomize", onDownload));
   }

   /// <summary>
   /// Sets the initial mode and clothing menu as if the user had clicked them. It waits three
   /// frames first, then calls both the handler and the matching button's OnClick, so the logic and
   /// the button visuals agree.
   /// </summary>
   public IEnumerator SetStartMode(Mode inStartMode, UI_Window_AvatarClothing.Menu inStartMenu)
   {
      yield return null;
      yield return null;
      yield return null;
      switch (inStartMode)
      {
         case Mode.Pet:
            BtnClicked_Mode_Pet();
            buttonPetMode.OnClick();
            break;
         // _currentMode already starts as Avatar, so SetMode returns early for this case and only
         // the button's OnClick changes anything.
         case Mode.Avatar:
            BtnClicked_Mode_Avatar();
            buttonAvatarMode.OnClick();
            break;
      }
      switch (inStartMenu)
      {
         case UI_Window_AvatarClothing.Menu.Outfits:
            windowClothing.BtnClicked_Outfits();
            windowClothing.buttonOutfitButton.OnClick();
            break;
         case UI_Window_AvatarClothing.Menu.Switch:
            windowClothing.BtnCLicked_Animals();
            windowClothing.buttonSwitchAnimal.OnClick();
            break;
         case UI_Window_AvatarClothing.Menu.Clothing:
            windowClothing.BtnCLicked_Clothing();
            windowClothing.buttonClothing.OnClick();
            break;
      }
   }

   /// <summary>
   /// Undoes MOnEnable. It hides the viewer, reopens chat history if it had been open, and removes
   /// the inventory listener.
   /// </summary>
   public override void MOnDisable()
   {
      base.MOnDisable();
      instance = null;

      if (UI_AvatarViewer.instance != null)
         UI_AvatarViewer.instance.SetOff();
      
      if (_chatHistoryOpenOnLoad)
      {
         UI_ChatHistory.instance.BtnClicked_ToggleChatHistory();
      }
      
      // Also run after each pattern or eye change in SetPattern and SetEyes.
      CoreSharedUtils.ClearAssets();

      CoreMessageManager.RemoveListener("OnInventoryUpdate", OnInventoryUpdate);
   }

   public override void OnDestroy()
   {
      base.OnDestroy();
      instance = null;
   }

   /// <summary>
   /// Returns the single working copy for this inventory id and builds one from info on first
   /// request. SetAvatar reads and writes the same dictionary, so both paths hand out the same
   /// object for a given id.
   /// </summary>
   public AvatarInfo CreateAvatarInfoCopy(AvatarInfo info)
   {
      AvatarInfo infoCopy;
      if (!_avatarCopies.TryGetValue(info.invId, out infoCopy))
      {
         _avatarCopies[info.invId] = infoCopy = new AvatarInfo(info);
      }
      return infoCopy;
   }

   /// <summary>
   /// Same scheme as CreateAvatarInfoCopy, using _petCopies keyed by pet inventory id.
   /// </summary>
   public PetInfo CreatePetInfoCopy(PetInfo info)
   {
      PetInfo infoCopy;
      if (!_petCopies.TryGetValue(info.invId, out infoCopy))
      {
         _petCopies[info.invId] = infoCopy = new PetInfo(info);
      }
      return infoCopy;
   }

   /// <summary>
   /// Marks the viewed avatar's inventory id as having appearance changes for the close-time
   /// request. It then pushes the edited info to every actor registered on that info, so the viewer
   /// shows the edit right away.
   /// </summary>
   public void RecordAvatarColorChange()
   {
      _avatarColorChanges.Add(avatarInfo.invId);
      UI_AvatarViewer.instance.spawnedAvatar.info.ApplyChangesToRegisteredActors();
   }
   
   public void RecordPetColorChange()
   {
      // The key is the pet inventory id of the pet shown in the viewer.
      _petColorChanges.Add(UI_AvatarViewer.instance.spawnedPetAvatar.petInfo.invId);
      UI_AvatarViewer.instance.spawnedPetAvatar.info.ApplyChangesToRegisteredActors();
   }

   /// <summary>
   /// Lash state can't be read until the viewer has an avatar, so it is set from a coroutine
   /// instead of inline.
   /// </summary>
   public override void MStart()
   {
      base.MStart();
      GCR.instance.StartCoroutine(SetLashes());
   }
   
   
   /// <summary>
   /// Checks avatarInfo once per frame until it is non-null, then sets lashesOn and the two lash
   /// groups once.
   /// </summary>
   IEnumerator SetLashes()
   {
        while(avatarInfo==null)
             yield return null;

       lashesOn = avatarInfo.hasEyelashes;
       SharedUtils.SetActiveUI( groupLashesOn, lashesOn );
       SharedUtils.SetActiveUI( groupLashesOff, !lashesOn );
   }
   
   /// <summary>
   /// Each enable hides chat history, shows the viewer, turns the close button's timed collider on
   /// or off by level, and announces the customizer with OnAvatarCustomizer.
   /// </summary>
   public override void MOnEnable()
   {
      base.MOnEnable();
      drawers.customizeOpen = true;
      drawers.accessoriesOpen = true;

         // Captured before CloseChatHistory, so MOnDisable knows whether to toggle chat history
         // back on.
         _chatHistoryOpenOnLoad = UI_ChatHistory.UIChatHistory.chatHistoryOn;
      if (_chatHistoryOpenOnLoad)
      {
         UI_ChatHistory.instance.CloseChatHistory();
      }

      if (UI_AvatarViewer.instance != null)
         UI_AvatarViewer.instance.SetOn();
         
      UI_AvatarViewer.instance.MoveToTopRight();

      if (SingletonManagerBase<RoomManager>.instance != null &&
          SingletonManagerBase<RoomManager>.instance.CurrentLevelDef != null)
      {
         // In the level with id 18713, the close button's UI_EnableColliderOverTime is disabled.
         // In every other level it stays enabled. Without a RoomManager or a current level def, it
         // is left as it was.
         UI_EnableColliderOverTime enableCloseBtnCollider = customizeCloseBtn.GetComponent<UI_EnableColliderOverTime>();
         if (enableCloseBtnCollider != null)
         {
           enableCloseBtnCollider.enabled =
             SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.defID != "18713";
         }
      }

      // Other listeners react to this message. The inventory listener added next is removed in
      // MOnDisable.
      CoreMessageManager.SendMessageOld("OnAvatarCustomizer");
      CoreMessageManager.AddListener("OnInventoryUpdate", OnInventoryUpdate);
   }

   void BtnSwitchReattachOldAccessories(AvatarInfo inInfo)
   {
   }

   /// <summary>
   /// Runs every update. It shows the loading group while the viewer's environmentParent has no
   /// children, shows the customize group for customizeMenu, plays the lash tween when the tab
   /// changes, and shows the background close collider in Neutral.
   /// </summary>
   public override void MUpdate()
   {
      base.MUpdate();
      // This overrides any Loading(true) set elsewhere, such as in SetMode, the next time MUpdate
      // runs.
      Loading(UI_AvatarViewer.instance != null && UI_AvatarViewer.instance.environmentParent.childCount == 0);
      SharedUtils.SetActiveUI(m_colorGroup, customizeMenu == Customize_Menu.Colors);
      SharedUtils.SetActiveUI(m_eyesGroup, customizeMenu == Customize_Menu.Eyes);
      SharedUtils.SetActiveUI(m_patternsGroup, customizeMenu == Customize_Menu.Patterns);

      if (priorCustomizeMenu != customizeMenu)
      {
         // The tween plays forward when the Eyes tab is entered and backward when any other tab is
         // chosen.
         UIUtils.PlayTweenGroup("UI_AvatarCustomizer_LashBtn", customizeMenu == Customize_Menu.Eyes);
         priorCustomizeMenu = customizeMenu;
      }

      SharedUtils.SetActiveUI(bgColliderCloseMenu, desiredMenu == Avatar_Menu.Neutral);
   }

   public void TweenTopButton_Customize()
   {
      UIUtils.PlayTweenGroup(gameObject, 55, true, true);
   }

   public void TweenTopButton_Accessorize()
   {
      UIUtils.PlayTweenGroup(gameObject, 56, true, true);
   }

   /// <summary>
   /// Each top-level menu button sets desiredMenu, moves the viewer to that menu's spot, and logs
   /// an analytics event with its own label whenever an AnalyticsManager exists.
   /// </summary>
   public void BtnClicked_Clothing()
   {
      desiredMenu = Avatar_Menu.Clothing;
      UI_AvatarViewer.instance.MoveToTopCenter();
      if (SingletonManagerBase<AnalyticsManager>.instance != null)
      {
         AnalyticsDef def = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17461");
         SingletonManagerBase<AnalyticsManager>.instance.AJEvent(def, "accessories");
      }
   }

   
   public void BtnClicked_Customize()
   {
      desiredMenu = Avatar_Menu.Customize;
      UI_AvatarViewer.instance.MoveToRight();

      if (SingletonManagerBase<AnalyticsManager>.instance != null)
      {
         AnalyticsDef def = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17461");
         SingletonManagerBase<AnalyticsManager>.instance.AJEvent(def, "customize");
      }
   }
   /// <summary>
   /// Back to Neutral: the viewer is centered and any open color ring menus are closed.
   /// </summary>
   public void BtnClicked_MenuClose()
   {
      desiredMenu = Avatar_Menu.Neutral;
      UI_AvatarViewer.instance.MoveToCenter();
      CloseColorWheels();
   }

   /// <summary>
   /// Each tab button sets customizeMenu, which MUpdate uses on its next run to swap the visible
   /// group. It also logs the tab's label through analytics.
   /// </summary>
   public void TabClicked_Colors()
   {
      customizeMenu = Customize_Menu.Colors;
      if (SingletonManagerBase<AnalyticsManager>.instance != null)
      {
         AnalyticsDef def = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17461");
         SingletonManagerBase<AnalyticsManager>.instance.AJEvent(def, "colors");
      }
   }
   
   public void TabClicked_Eyes()
   {
      customizeMenu = Customize_Menu.Eyes;
      if (SingletonManagerBase<AnalyticsManager>.instance != null)
      {
         AnalyticsDef def = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17461");
         SingletonManagerBase<AnalyticsManager>.instance.AJEvent(def, "eyes");
      }
   }
   
   public void TabClicked_Patterns()
   {
      customizeMenu = Customize_Menu.Patterns;
      if (SingletonManagerBase<AnalyticsManager>.instance != null)
      {
         AnalyticsDef def = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17461");
         SingletonManagerBase<AnalyticsManager>.instance.AJEvent(def, "patterns");
      }
   }

   /// <summary>
   /// Restores the world camera, HUD input, den visibility and the viewer, removes the network
   /// listeners, and then commits the session's edits to the server.
   /// </summary>
   protected override void OnClose()
   {
      base.OnClose();
      PlayerCamera.instance.CachedCamera.enabled = true;

      if (UI_HUD.instance)
      {
         UI_HUD.instance.ToggleInputBlocker(false);
      }
      if (UI_DenCustomize.instance)
      {
         UI_DenCustomize.instance.isVisible = true;
      }

      CoreMessageManager.RemoveListener<PetBuyMessage>("Network.pb", OnPetBuy);
      CoreMessageManager.RemoveListener("Network.tc", OnTradeComplete);
      CoreMessageManager.RemoveListener<ClothingBuyMessage>("Network.ib", OnClothingBuy);
      CoreMessageManager.RemoveListener<PetClothingBuyMessage>("Network.ipb", OnPetClothingBuy);

      if (UI_AvatarViewer.instance)
      {
         UI_AvatarViewer.instance.SetToCenter();
         UI_AvatarViewer.instance.isOn = false;
      }

      CoreMessageManager.SendMessageOld("OnAvatarCustomizerClose");

      // Changes are sent only when the current level is not 21886, the id whose close
      // BtnClicked_Close hands to the best-dressed game manager, and only once the viewer finished
      // spawning.
      if (SingletonManagerBase<RoomManager>.instance.CurrentLevelID != "21886" && 
          UI_AvatarViewer.instance.finishedSpawning)
      {
         SendPlayerChangesToServer();
      }

      // The copies are cleared only after SendPlayerChangesToServer has read them.
      if (_avatarCopies != null)
      {
         _avatarCopies.Clear();
      }
      
      if (_petCopies != null)
      {
         _petCopies.Clear();
      }
   }

   /// <summary>
   /// Moves the viewer aside for the color wheel. Outside level 18713 it also hides the pet spin
   /// area, and OnColorWheelClose shows it again.
   /// </summary>
   public void OnColorWheelOpen()
   {
      if (UI_AvatarViewer.instance != null)
      {
         UI_AvatarViewer.instance.MoveForColor();
      }
      if (SingletonManagerBase<RoomManager>.instance.CurrentLevelID == "18713")
      {
         return;
      }
      if (spinScriptPet != null)
      {
         SharedUtils.SetActiveUI(spinScriptPet.gameObject, false);
      }
   }

   public void OnColorWheelClose()
   {
      if (UI_AvatarViewer.instance != null)
      {
         UI_AvatarViewer.instance.MoveToTopRight();
      }
      if (SingletonManagerBase<RoomManager>.instance.CurrentLevelID == "18713")
      {
         return;
      }
      if (spinScriptPet != null)
      {
         SharedUtils.SetActiveUI(spinScriptPet.gameObject, true);
      }
   }

   /// <summary>
   /// Registers this as the instance, loads the player's current avatar and pet into the viewer,
   /// subscribes to trade and purchase messages, and sets up the wheels, lashes and level-dependent
   /// buttons.
   /// </summary>
   protected override void OnOpen()
   {
      base.OnOpen();
      instance = this;

      if (Avatar_Local.instance != null && Avatar_Local.instance.Mover != null)
      {
         // Only runs when the local avatar has both a Mover and a Mesh to set.
         Avatar_Local.instance.Mesh.IsMovementAnimation = true;
      }

      SetupAvatarViewer();
      
      CoreMessageManager.AddListener("Network.tc", OnTradeComplete);
      CoreMessageManager.AddListener<PetBuyMessage>("Network.pb", OnPetBuy);
      CoreMessageManager.AddListener<ClothingBuyMessage>("Network.ib", OnClothingBuy);
      CoreMessageManager.AddListener<PetClothingBuyMessage>("Network.ipb", OnPetClothingBuy);
      
      UI_HUD.instance.Loading(false);
      
      if (UI_DenCustomize.instance)
      {
         UI_DenCustomize.instance.isVisible = false;
      }

      // Puts each wheel on the def that the viewed avatar currently uses.
      RefreshWheels();
      lashesOn = avatarInfo.hasEyelashes;
      SharedUtils.SetActiveUI(groupLashesOff, !lashesOn);
      SharedUtils.SetActiveUI(groupLashesOn, lashesOn);
      // In level 18713, the zoom group, pet mode button and pet spin area are hidden.
      SharedUtils.SetActiveUI(groupZoomIn, SingletonManagerBase<RoomManager>.instance.CurrentLevelID != "18713");
      SharedUtils.SetActiveUI(buttonPetMode.gameObject, SingletonManagerBase<RoomManager>.instance.CurrentLevelID != "18713");
      SharedUtils.SetActiveUI(spinScriptPet.gameObject, SingletonManagerBase<RoomManager>.instance.CurrentLevelID != "18713");
         
      if (SingletonManagerBase<AnalyticsManager>.instance != null)
      {
         AnalyticsDef def = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17461");
         SingletonManagerBase<AnalyticsManager>.instance.AJEvent(def, "open");
      }

      switch (SingletonManagerBase<RoomManager>.instance.CurrentLevelID)
      {
         case "21886":
            // In level 21886, the groups listed in groupOffIfBestDressed are destroyed, not just
            // hidden, and the back button is taken off the handler stack. On any other level they
            // are made active.
            for (int i = 0; i < instance.groupOffIfBestDressed.Length; i++)
            {
               Destroy(groupOffIfBestDressed[i]);
            }

            this.backButtonBehavior = BackButtonBehavior.None;
            BackButtonHandler.Pop(BackButtonPressed);

            break;
         default:
            for (int i = 0; i < instance.groupOffIfBestDressed.Length; i++)
            {
               SharedUtils.SetActiveUI(groupOffIfBestDressed[i], true);
            }
            break;
      }
      
      // This last call decides pet spin visibility: it is shown exactly when the viewer has a pet
      // mesh, replacing the level-based setting made above.
      SharedUtils.SetActiveUI(spinScriptPet.gameObject,
         UI_AvatarViewer.instance.spawnedPetMesh != null);
   }

   /// <summary>
   /// The world camera stays off until OnClose turns it back on. The label is filled once here
   /// because no inventory message may arrive before the user looks at it.
   /// </summary>
   protected override void OnOpenComplete()
   {
      base.OnOpenComplete();

      if (PlayerCamera.instance != null)
      {
          PlayerCamera.instance.CachedCamera.enabled = false;
      }

      OnInventoryUpdate(null);     
   }

   /// <summary>
   /// Closes the ring menus of all four color wheels. Used when returning to Neutral and when
   /// entering best-dressed practice mode.
   /// </summary>
   public void CloseColorWheels()
   {
      m_colorWheel_Color1.CloseRingMenu();
      m_colorWheel_Color2.CloseRingMenu();
      m_colorWheel_Eyes.CloseRingMenu();
      m_colorWheel_Patterns.CloseRingMenu();
   }

   /// <summary>
   /// Each wheel is looked up by the def id stored on avatarInfo, so the wheels always show the
   /// avatar's current choices.
   /// </summary>
   public void RefreshWheels()
   {
      m_colorWheel_Color1.RefreshColors(ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(avatarInfo.colorBody1DefID));
      m_colorWheel_Color2.RefreshColors(ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(avatarInfo.colorBody2DefID));
      m_colorWheel_Patterns.RefreshColors(ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(avatarInfo.colorPatternDefID));
      m_colorWheel_Eyes.RefreshColors(ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(avatarInfo.colorEyeDefID));
      m_patternWheel.RefreshPattern(ChartDataObject<AvatarPatternDef, AvatarPatternChartData>.GetDefWithDefID(avatarInfo.patternDefID));
      m_eyeWheel.RefreshEye(ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.GetDefWithDefID(avatarInfo.eyeDefID));
   }

   #region ClothingManagement

   /// <summary>
   /// After a trade, three steps run. The coroutine strips from the viewer any accessory the world
   /// mesh no longer wears, the viewer avatar reapplies accessories from its info, and the clothing
   /// list is rebuilt.
   /// </summary>
   private void OnTradeComplete(Message inMessage)
   {
      StartCoroutine(UpdateAccessoriesOnSpawnedPlayer());
      UI_AvatarViewer.instance.spawnedAvatar.UpdateAccessoriesFromInfo();
      GCR.instance.StartCoroutine(windowClothing.PopulateAccessories());
   }

   /// <summary>
   /// A newly bought pet is loaded into the viewer through SetPet, which rejects pets owned by
   /// another user.
   /// </summary>
   private void OnPetBuy(PetBuyMessage inMessage)
   {
      SetPet(inMessage.PetInfo);
   }

   /// <summary>
   /// Only successful purchases go on. The work waits one frame, then stops quietly if the viewer
   /// has no player, the item is not in the inventory, or its def is not an AvatarAccessoryDef.
   /// </summary>
   private void OnClothingBuy(ClothingBuyMessage inMessage)
   {
      if (!inMessage.Success)
      {
         return;
      }

      MonoBehaviorExt.DoNextFrame(this, delegate
      {
         if (UI_AvatarViewer.instance.spawnedPlayer == null)
         {
            return;
         }

         ClothingInfo info = UserInfo.Me.User.GetAvatarAccessoryByInvId(inMessage.InventoryID);
         if (info == null)
         {
            return;
         }
            
         AvatarAccessoryDef def = info.def as AvatarAccessoryDef;
         if (def == null)
         {
            return;
         }

         // An attach point holds one accessory. Whatever sits there is marked unequipped before
         // the new item is marked equipped and attached, so the info never lists two items on one
         // point.
         ActorMeshAttachedAccessory prevAccOnAttachPoint = 
            UI_AvatarViewer.instance.spawnedPlayer.GetAttachedAccessoryOnAttachPoint(def.attachPoint);
         if (prevAccOnAttachPoint != null)
         {
            UI_AvatarViewer.instance.spawnedAvatar.info.SetEquipped(prevAccOnAttachPoint.info, false);
         }
         UI_AvatarViewer.instance.spawnedAvatar.info.SetEquipped(info, true);
         GCR.instance.StartCoroutine(UI_AvatarViewer.instance.spawnedPlayer.AttachAccessoryWithInfo(info, null, true));
      });
   }

   /// <summary>
   /// The pet version of OnClothingBuy. It looks the item up in pet clothing and equips it on the
   /// viewer's pet mesh.
   /// </summary>
   private void OnPetClothingBuy(PetClothingBuyMessage inMessage)
   {
      if (!inMessage.Success)
      {
         return;
      }

      MonoBehaviorExt.DoNextFrame(this, delegate
      {
         if (UI_AvatarViewer.instance.spawnedPlayer == null)
         {
            return;
         }

         ClothingInfo info = UserInfo.Me.User.GetPetClothingByInvId(inMessage.InventoryID);
         if (info == null)
         {
            return;
         }
            
         AvatarAccessoryDef def = info.def as AvatarAccessoryDef;
         if (def == null)
         {
            return;
         }

         ActorMeshAttachedAccessory prevAccOnAttachPoint = 
            UI_AvatarViewer.instance.spawnedPetMesh.GetAttachedAccessoryOnAttachPoint(def.attachPoint);
         if (prevAccOnAttachPoint != null)
         {
            UI_AvatarViewer.instance.spawnedPetAvatar.info.SetEquipped(prevAccOnAttachPoint.info, false);
         }
         UI_AvatarViewer.instance.spawnedPetAvatar.info.SetEquipped(info, true);
         GCR.instance.StartCoroutine(UI_AvatarViewer.instance.spawnedPetMesh.AttachAccessoryWithInfo(info, null, true));
      });
   }

   /// <summary>
   /// Waits three frames so the trade's changes reach the meshes. It then removes from the viewer
   /// mesh, avatar or pet by current mode, every accessory whose inventory id is not worn by the
   /// matching world mesh. Nothing is added here.
   /// </summary>
   private IEnumerator UpdateAccessoriesOnSpawnedPlayer()
   {
      yield return null;
      yield return null;
      yield return null;

      List<ClothingInfo> cViewerAttachedClothingInfos = new List<ClothingInfo>();
      List<ClothingInfo> cWorldAttachedClothingInfos = new List<ClothingInfo>();
      List<ClothingInfo> cToRemove = new List<ClothingInfo>();
      if (this.CurrentMode == Mode.Pet)
      {
          cWorldAttachedClothingInfos = Avatar_Local.instance.ActivePet.Mesh.GetAllAttachedAccessoryInfos();
          cViewerAttachedClothingInfos = UI_AvatarViewer.instance.spawnedPetMesh.GetAllAttachedAccessoryInfos();
      }
      else
      {
          cWorldAttachedClothingInfos = Avatar_Local.instance.Mesh.GetAllAttachedAccessoryInfos();
          cViewerAttachedClothingInfos = UI_AvatarViewer.instance.spawnedPlayer.GetAllAttachedAccessoryInfos();         
      }


      // For example, viewer ids [4, 9, 12] against world ids [9, 12] give cToRemove = [4]. The
      // check is a nested scan, viewer count times world count.
      for (int i = 0; i < cViewerAttachedClothingInfos.Count; i++)
      {
         bool cMatchFound = false;
         for (int j = 0; j < cWorldAttachedClothingInfos.Count; j++)
         {
            if (cViewerAttachedClothingInfos[i].invId == cWorldAttachedClothingInfos[j].invId)
            {
               cMatchFound = true;
            }
         }
         if (!cMatchFound)
         {
            cToRemove.Add(cViewerAttachedClothingInfos[i]);            
         }
      }

      // Each removal first checks that the viewer mesh still exists, because it can be gone after
      // the three-frame wait.
      for (int i = 0; i < cToRemove.Count; i++)
      {
          ActorMeshAttachedAccessory attachedAccessory = null;
          if (this.CurrentMode == Mode.Pet)
          {
             if (UI_AvatarViewer.instance.spawnedPetMesh != null)
             {
                 attachedAccessory = UI_AvatarViewer.instance.spawnedPetMesh.GetAttachedAccessoryWithInvId(cToRemove[i].invId);
                 if (attachedAccessory != null)
                 {
                    UI_AvatarViewer.instance.spawnedPetMesh.RemoveAttachedAccessory(attachedAccessory);
                 }
             }
          }
          else
          {
             if (UI_AvatarViewer.instance.spawnedPlayer != null)
             {
                 attachedAccessory = UI_AvatarViewer.instance.spawnedPlayer.GetAttachedAccessoryWithInvId(cToRemove[i].invId);
                 if (attachedAccessory != null)
                 {
                    UI_AvatarViewer.instance.spawnedPlayer.RemoveAttachedAccessory(attachedAccessory);
                 }
             }
          }
      }
   }
   
   #endregion
   #region GetSet
   /// <summary>
   /// Picks a random pattern, eye, lash state and four colors. Each pick is written both to
   /// avatarInfo through its setter and to the matching wheel, so the wheels show the rolled
   /// values.
   /// </summary>
   public void Randomize()
   {
       AvatarPatternDef cPatternDef= SharedUtils.Random(ChartDataObject<AvatarPatternDef, AvatarPatternChartData>.instance.defList);
       SetPattern(cPatternDef.bundleID);
       m_patternWheel.SelectedPattern = cPatternDef;

       AvatarEyeDef cEyeDef = SharedUtils.Random(ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.instance.defList);
       SetEyes(cEyeDef.bundleID);
       m_eyeWheel.SelectedEye = cEyeDef;

       // Random.value lies in [0, 1], so lashes come on about half the time.
       lashesOn = UnityEngine.Random.value > 0.5f;
       SharedUtils.SetActiveUI( groupLashesOff, !lashesOn );
       SharedUtils.SetActiveUI( groupLashesOn, lashesOn);
       avatarInfo.hasEyelashes = lashesOn;
       
       {
           ColorDef cColor = SharedUtils.Random(ChartDataObject<ColorDef, ColorChartData>.instance.AvatarBodyColorList);
           SetBodyColor1(cColor);
           m_colorWheel_Color1.SelectedColor = cColor;
       }

       {
           ColorDef cColor = SharedUtils.Random(ChartDataObject<ColorDef, ColorChartData>.instance.AvatarBodyColorList);
           SetBodyColor2(cColor);
           m_colorWheel_Color2.SelectedColor = cColor;
       }

       {
           ColorDef cColor = SharedUtils.Random(ChartDataObject<ColorDef, ColorChartData>.instance.AvatarEyeColorList);
           SetEyeColor(cColor);
           m_colorWheel_Eyes.SelectedColor = cColor;
       }

       {
           ColorDef cColor = SharedUtils.Random(ChartDataObject<ColorDef, ColorChartData>.instance.AvatarPatternColorList);
           SetPatternColor(cColor);
           m_colorWheel_Patterns.SelectedColor = cColor;
       }

   }
   
   /// <summary>
   /// Turns a bundle id into a pattern def id by scanning the def list and keeping the first match.
   /// If no def has that bundle id, patternDefID becomes null.
   /// </summary>
   public void SetPattern(string inBundleID)
   {
      string cPatternDefID = null;
      List<AvatarPatternDef> cPatternDefs = ChartDataObject<AvatarPatternDef, AvatarPatternChartData>.instance.defList;
      for (int i = 0; i < cPatternDefs.Count; i++)
      {
         if (cPatternDefs[i].bundleID == inBundleID)
         {
            cPatternDefID = cPatternDefs[i].defID;
            break;
         }
      }

      // Written unconditionally. Only the change record below waits for finishedSpawning.
      avatarInfo.patternDefID = cPatternDefID;

      // only set changed flag if player has finished spawning...
      // otherwise, user will be penalized with buying cosmetics up to the point of membership
      if (UI_AvatarViewer.instance.finishedSpawning)
      {
         RecordAvatarColorChange();
      }
      // Runs on every call, even when the change was not recorded.
      CoreSharedUtils.ClearAssets();
   }

   /// <summary>
   /// Same lookup as SetPattern, over the eye def list. An unknown bundle id sets eyeDefID to null.
   /// </summary>
   public void SetEyes(string inBundleID)
   {
      string cEyeDefID = null;
      List<AvatarEyeDef> cEyeDefs = ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.instance.defList;
      for (int i = 0; i < cEyeDefs.Count; i++)
      {
         if (cEyeDefs[i].bundleID == inBundleID)
         {
            cEyeDefID = cEyeDefs[i].defID;
            break;
         }
      }

      avatarInfo.eyeDefID = cEyeDefID;

      // only set changed flag if player has finished spawning...
      // otherwise, user will be penalized with buying cosmetics up to the point of membership
      if (UI_AvatarViewer.instance.finishedSpawning)
      {
         RecordAvatarColorChange();
      }
      CoreSharedUtils.ClearAssets();
   }

   /// <summary>
   /// Flips lashesOn, swaps the two lash groups, and stores the new value on avatarInfo.
   /// </summary>
   public void ToggleEyelashes()
   {
      lashesOn = !lashesOn;
       SharedUtils.SetActiveUI( groupLashesOff, !lashesOn );
       SharedUtils.SetActiveUI( groupLashesOn, lashesOn);
       avatarInfo.hasEyelashes = lashesOn;

      // only set changed flag if player has finished spawning...
      // otherwise, user will be penalized with buying cosmetics up to the point of membership
      if (UI_AvatarViewer.instance.finishedSpawning)
      {
         RecordAvatarColorChange();
      }
   }

   /// <summary>
   /// Each color setter stores the def id on avatarInfo and records a change once spawning has
   /// finished. RecordAvatarColorChange then pushes the info to the registered actors.
   /// </summary>
   public void SetBodyColor1(ColorDef inColor)
   {
      avatarInfo.colorBody1DefID = inColor.defID;
      
      // only set changed flag if player has finished spawning...
      // otherwise, user will be penalized with buying cosmetics up to the point of membership
      if (UI_AvatarViewer.instance.finishedSpawning)
      {
         RecordAvatarColorChange();
      }
   }

   public void SetBodyColor2(ColorDef inColor)
   {
      avatarInfo.colorBody2DefID = inColor.defID;
      // Also refreshes the viewer's colors immediately, before any change is recorded.
      UI_AvatarViewer.instance.spawnedAvatar.UpdateColorsFromInfo();
      
      // only set changed flag if player has finished spawning...
      // otherwise, user will be penalized with buying cosmetics up to the point of membership
      if (UI_AvatarViewer.instance.finishedSpawning)
      {
         RecordAvatarColorChange();
      }
   }

   public void SetEyeColor(ColorDef inColor)
   {
      avatarInfo.colorEyeDefID = inColor.defID;
      UI_AvatarViewer.instance.spawnedAvatar.UpdateEyesFromInfo();
      
      // only set changed flag if player has finished spawning...
      // otherwise, user will be penalized with buying cosmetics up to the point of membership
      if (UI_AvatarViewer.instance.finishedSpawning)
      {
         RecordAvatarColorChange();
      }
   }

   public void SetPatternColor(ColorDef inColor)
   {
      avatarInfo.colorPatternDefID = inColor.defID;
      UI_AvatarViewer.instance.spawnedAvatar.UpdatePatternFromInfo();
      
      // only set changed flag if player has finished spawning...
      // otherwise, user will be penalized with buying cosmetics up to the point of membership
      if (UI_AvatarViewer.instance.finishedSpawning)
      {
         RecordAvatarColorChange();
      }
   }
   #endregion

   /// <summary>
   /// Used by MUpdate every frame, and also by SetMode and the pet certificate button.
   /// </summary>
   public void Loading(bool inValue)
   {
      SharedUtils.SetActiveUI(groupLoading, inValue);
   }

   /// <summary>
   /// The customizer theme must be set before the avatar and pet are loaded. Spin scripts are
   /// pointed at the player, and the pet spin script at the pet, so drags rotate the right model.
   /// </summary>
   void SetupAvatarViewer()
   {      
      UI_AvatarViewer.instance.theme = UI_AvatarViewer.ThemeSelection.customizer;

      // assign spin scripts to control larger 2D US in customize window
      SetSpinTarget(UI_AvatarViewer.instance.playerParent);
      spinScriptPet.target = UI_AvatarViewer.instance.petParent;
      UI_AvatarViewer.instance.UpdateCurrentSpinScripts(spinScripts);

      // Loads working copies of the current avatar and, if there is one, the current pet.
      SetAvatar(UserInfo.Me.User.CurrentAvInfo);
      if (UserInfo.Me.User.CurrentPetInfo != null)
      {
        SetPet(UserInfo.Me.User.CurrentPetInfo);
      }
      // While UI_Window_AnimalSwitch is open, the viewer keeps its position and is not moved to
      // the top right.
      if (UI_Window_AnimalSwitch.instance == null)
      {
         UI_AvatarViewer.instance.MoveToTopRight();
      }
   }
   /// <summary>
   /// Points every spin script in spinScripts at inTransform. SetMode uses this to switch dragging
   /// between player and pet.
   /// </summary>
   public void SetSpinTarget(Transform inTransform)
   {
      for (int i = 0; i <= spinScripts.Length-1; i++)
      {
         spinScripts[i].target = inTransform;
      }
   }
   #region Debug
   public void Refresh_Editor ()
   {
      AJPWWindowManager.CloseWindow("UI_Window_AvatarCustomize", true);
      GCR.instance.StartCoroutine( Reopen_EditorSwitch() );
   }

   IEnumerator Reopen_EditorSwitch()
   {
      yield break;
   }
   #endregion

    #region Avatar and Pet
    /// <summary>
    /// Shows a working copy of avInfo in the viewer. Infos whose userInfo belongs to a different
    /// sfsUserId are ignored. A copy made earlier for the same inventory id is reused, so edits
    /// survive switching to another avatar and back within one session.
    /// </summary>
    public void SetAvatar(AvatarInfo avInfo)
    {
        if (avInfo != null && avInfo.userInfo != null &&
            avInfo.userInfo.sfsUserId != UserInfo.Me.User.sfsUserId)
        {
            return;
        }
        
        // when you open the customize window, make a copy of the starting settings before any modifications are made...
        // that way when you close the customizer, you can compare any changes that were made to the settings when you opened the window
        if (_avatarCopies == null)
        {
            _avatarCopies = new Dictionary<int, AvatarInfo>();
            if (UI_AvatarViewer.instance.spawnedAvatar)
            {
                _avatarCopies[UI_AvatarViewer.instance.spawnedAvatar.avatarInfo.invId] =
                    new AvatarInfo(UI_AvatarViewer.instance.spawnedAvatar.avatarInfo);
            }
        }

        AvatarInfo infoCopy;
        // The first request for an inventory id creates its copy, and later requests return that
        // same object.
        if (!_avatarCopies.TryGetValue(avInfo.invId, out infoCopy))
        {
            _avatarCopies[avInfo.invId] = infoCopy = new AvatarInfo(avInfo);
        }
        
        // The viewer is given the copy, never avInfo itself, so edits in the window stay off the
        // stored info until close.
        UI_AvatarViewer.instance.Refresh(infoCopy, null, false, DeviceQualityLevel.High, DeviceQualityLevel.High);
    }
    
    /// <summary>
    /// The pet version of SetAvatar. It rejects other users' pets, reuses or creates a copy in
    /// _petCopies, and spawns that copy in the viewer.
    /// </summary>
    public void SetPet(PetInfo petInfo)
    {
        if (petInfo != null && petInfo.userInfo != null &&
            petInfo.userInfo.sfsUserId != UserInfo.Me.User.sfsUserId)
        {
            return;
        }

        // when you open the customize window, make a copy of the starting settings before any modifications are made...
        // that way when you close the customizer, you can compare any changes that were made to the settings when you opened the window
        if (_petCopies == null)
        {
            _petCopies = new Dictionary<int, PetInfo>();
            if (UI_AvatarViewer.instance.spawnedPetAvatar)
            {
                _petCopies[UI_AvatarViewer.instance.spawnedPetAvatar.petInfo.invId] = 
                    new PetInfo(UI_AvatarViewer.instance.spawnedPetAvatar.petInfo);
            }
        }

        PetInfo infoCopy;
        if (!_petCopies.TryGetValue(petInfo.invId, out infoCopy))
        {
            _petCopies[petInfo.invId] = infoCopy = new PetInfo(petInfo);
        }

        UI_AvatarViewer.instance.SpawnPet(infoCopy, false, DeviceQualityLevel.High, DeviceQualityLevel.High, -1);
    }
    #endregion

    
    /// <summary>
    /// Reads the accessories on the viewer player, equips them on avatarInfo, hands the list to the
    /// best-dressed avatar, records the appearance change, and sends everything as one minigame
    /// message. It then hides the window without closing it.
    /// </summary>
    private void SendBestDressedChangesToServer()
    {
        var gm = MiniGames.BestDressed.BestDressedGameManager.instance;
        
        // Grab the infos before the viewer avatar is spawned
        List<ClothingInfo> infos = UI_AvatarViewer.instance.spawnedPlayer.GetAllAttachedAccessoryInfos();
        // Update the info for the actual avatarInfo
        for (int i = 0; i < infos.Count; ++i)
        {
            // Each accessory is equipped through the info, so the data matches what the viewer
            // mesh wears.
            avatarInfo.EquipAccessoryWithInfo(infos[i]);
        }
        
        // The best-dressed avatar gets the same list as an override. The manager's flag tells it
        // to check when building those accessories has finished.
        gm.bestDressedAvatar.overrideAccessories = infos;
        RecordAvatarColorChange();
        gm._checkForFinishedBuildingAccessories = true;
        
        // Layout: a "pi" tag, six def ids (body color 1, body color 2, pattern color, eye color,
        // pattern, eye), lashes as "1" or "0", the accessory count, then each accessory inventory
        // id. With two accessories the array has 11 entries.
        List<string> message = new List<string>();
        message.Add("pi");
        message.Add(avatarInfo.colorBody1DefID);
        message.Add(avatarInfo.colorBody2DefID);
        message.Add(avatarInfo.colorPatternDefID);
        message.Add(avatarInfo.colorEyeDefID);
        message.Add(avatarInfo.patternDefID);
        message.Add(avatarInfo.eyeDefID);
        message.Add(avatarInfo.hasEyelashes ? "1" : "0");
        message.Add(infos.Count.ToString());
        for (int i = 0; i < infos.Count; i++)
        {
          message.Add(infos[i].invId.ToString());
        }
        
        MinigameXtHandler.SendMessage("21903", message.ToArray());
        OnCloseWhenDoneSendingBestDressedChangesToServer();
    }
    
    /// <summary>
    /// Hides the viewer camera and this window's first child, then clears all accessories from the
    /// viewer player and pet so nothing lingers on them.
    /// </summary>
    private void OnCloseWhenDoneSendingBestDressedChangesToServer()
    {
        // We can't call close here because then the host will delete the viewer avatar
        UI_AvatarViewer.instance.camViewer.gameObject.SetActive(false);
        gameObject.transform.GetChild(0).gameObject.SetActive(false);
        if (UI_AvatarViewer.instance.spawnedPlayer != null)
        {
            UI_AvatarViewer.instance.spawnedPlayer.ClearAccessories(ActorMeshAccessoryAttachPoint.All);
            UI_AvatarViewer.instance.spawnedPlayer.UpdateAttachedAccessoriesForCurrentMesh();
        }
        if (UI_AvatarViewer.instance.spawnedPetMesh != null)
        {
            UI_AvatarViewer.instance.spawnedPetMesh.ClearAccessories(ActorMeshAccessoryAttachPoint.All);
            UI_AvatarViewer.instance.spawnedPetMesh.UpdateAttachedAccessoriesForCurrentMesh();
        }
        // The host will delete this window
    }
    
    /// <summary>
    /// Sends avatar activeMount and appearance options changes to the server.
    /// Avatar will need to wait for response to apply new appearance options to the local viewer
    /// </summary>
    private void SendPlayerChangesToServer()
    {
        // Each early return sends nothing. That happens during a core reset, without a viewer or a
        // viewer player, or without a local avatar.
        if (CoreBase<Core>.IsResetting)
        {
            return;
        }

        if (UI_AvatarViewer.instance == null ||
            UI_AvatarViewer.instance.spawnedPlayer == null)
        {
            return;
        }
        
        if (Avatar_Local.instance == null)
        {
            return;
        }
        
        AvatarCustomizeRequestMessage request = new AvatarCustomizeRequestMessage();
        
        AvatarInfo avatarInfoSnapshot = UserInfo.Me.User.CurrentAvInfo;
        AvatarInfo currentAvatarInfo;
        _avatarCopies.TryGetValue(avatarInfoSnapshot.invId, out currentAvatarInfo);

        // The viewed avatar's inventory id is the avatar the user will wear. It differs from the
        // current one when the user switched animals in the window.
        request.newAvatarInvId = UI_AvatarViewer.instance.spawnedAvatar.avatarInfo.invId;
        if (UI_AvatarViewer.instance.spawnedPetAvatar)
        {
            request.newPetInvId = UI_AvatarViewer.instance.spawnedPetAvatar.petInfo.invId;        
        }
        
        // A pet counts as switched if the player had a pet and the viewer now shows another id, or
        // if the player had none and a positive id is now shown.
        bool avatarChanged = request.newAvatarInvId != UserInfo.Me.User.CurrentAvInfo.invId;
        bool petChanged = (UserInfo.Me.User.CurrentPetInfo != null && request.newPetInvId != UserInfo.Me.User.CurrentPetInfo.invId  ||
                           UserInfo.Me.User.CurrentPetInfo == null && request.newPetInvId > 0);
        bool localAvChanged = false;
        bool localPetChanged = false;

        // Fill out Customize message
        foreach (AvatarInfo copy in _avatarCopies.Values)
        {
            // This loop variable hides the avatarInfo property, but only inside the loop. After
            // the loop, avatarInfo means the property again.
            AvatarInfo avatarInfo = UserInfo.Me.User.GetAvatarByInvId(copy.invId);
            if (copy == null || avatarInfo == null)
            {
                continue;
            }

            List<ClothingInfo> currentClothingInfos = avatarInfo.EquippedAccessories;
            List<ClothingInfo> copyClothingInfos = copy.EquippedAccessories;
            
            AvatarCustomizeRequestMessage.Avatar.Appearance appearance = null;
            // Added means ids on the copy that are missing from the stored info, and removed is
            // the reverse. Both lists are null when nothing differs.
            List<int> addedItems = GetInvIdsfromChangedClothingInfos(currentClothingInfos, copyClothingInfos);
            List<int> removedItems = GetInvIdsfromChangedClothingInfos(copyClothingInfos, currentClothingInfos);
            // The appearance block is sent only for avatars marked by RecordAvatarColorChange.
            // Accessory diffs are computed whether or not that happened.
            bool appearanceChanged = _avatarColorChanges.Contains(copy.invId);
            
            if (appearanceChanged)
            {
                appearance = new AvatarCustomizeRequestMessage.Avatar.Appearance();
                appearance.colorBody1DefId = copy.colorBody1DefID;
                appearance.colorBody2DefId = copy.colorBody2DefID;
                appearance.colorPatternDefId = copy.colorPatternDefID;
                appearance.colorEyeDefId = copy.colorEyeDefID;
                appearance.patternDefId = copy.patternDefID;
                appearance.eyeDefId = copy.eyeDefID;
                appearance.hasEyelashes = copy.hasEyelashes;
            }

            // This relies on GetInvIdsfromChangedClothingInfos returning null, never an empty
            // list, when it finds nothing.
            bool accessoriesChanged = (addedItems != null || removedItems != null);
            
            if (accessoriesChanged || appearanceChanged)
            {
                request.AddAvatar(copy.invId, addedItems, removedItems, appearance);
            }
            
            // The copy is written into the stored info whether or not anything changed, so the
            // stored info matches what the window showed.
            copy.CopyInto(avatarInfo);
            
            // update appearance locally if avatar was not switched and changes were made
            if (!avatarChanged && copy.invId == UserInfo.Me.User.CurrentAvInfo.invId)
            {
                // The live avatar in the world is updated only for the avatar the user already
                // wears and keeps wearing. After a switch, the server's reply drives the update.
                if (accessoriesChanged)
                {
                    Avatar_Local.instance.UpdateAccessoriesFromInfo();
                }

                if (appearanceChanged)
                {
                    Avatar_Local.instance.UpdateAppearanceFromInfo();
                }

                localAvChanged = true;
            }
        }
        
        // Fill out Customize message
        foreach (PetInfo copy in _petCopies.Values)
        {
            // Same diff, request and write-back steps as the avatar loop, using pet infos,
            // _petColorChanges and the active pet.
            PetInfo petInfo = UserInfo.Me.User.GetPetWithInvId(copy.invId);
            if (copy == null || petInfo == null)
            {
                continue;
            }

            List<ClothingInfo> currentClothingInfos = petInfo.EquippedAccessories;
            List<ClothingInfo> copyClothingInfos = copy.EquippedAccessories;
            
            AvatarCustomizeRequestMessage.Pet.Appearance appearance = null;
            List<int> addedItems = GetInvIdsfromChangedClothingInfos(currentClothingInfos, copyClothingInfos);
            List<int> removedItems = GetInvIdsfromChangedClothingInfos(copyClothingInfos, currentClothingInfos);
            // The pet change set is filled in RecordPetColorChange with the pet inventory id,
            // so this lookup matches the pet that was edited.
            bool appearanceChanged = _petColorChanges.Contains(copy.invId);
            
            if (appearanceChanged)
            {
                appearance = new AvatarCustomizeRequestMessage.Pet.Appearance();
                appearance.colorBody1DefId = copy.colorBody1DefID;
                appearance.colorBody2DefId = copy.colorBody2DefID;
                appearance.colorEyeDefId = copy.colorEyeDefID;
                appearance.eyeDefId = copy.eyeDefID;
            }

            bool accessoriesChanged = (addedItems != null || removedItems != null);
            
            if (accessoriesChanged || appearanceChanged)
            {
                request.AddPet(copy.invId, addedItems, removedItems, appearance);
            }

            // The stored pet info takes the copy's values, as in the avatar loop.
            copy.CopyInto(petInfo);

            // update appearance locally if avatar was not switched and changes were made
            if (!petChanged && UserInfo.Me.User.CurrentPetInfo != null &&
                copy.invId == UserInfo.Me.User.CurrentPetInfo.invId)
            {
                if (accessoriesChanged)
                {
                    Avatar_Local.instance.ActivePet.UpdateAccessoriesFromInfo();
                }

                if (appearanceChanged)
                {
                    Avatar_Local.instance.ActivePet.UpdateAppearanceFromInfo();
                }

                localPetChanged = true;
            }
        }

        // The request goes out only when it holds avatar or pet entries or a switch happened.
        // Close is then called from here as well.
        if (request.avatars != null || request.pets != null || avatarChanged || petChanged)
        {
            AvatarXtHandler.RequestCustomize(request);
            Close();
        }

        // The account list saves the property's avatar info, the viewer's, after any local or
        // switched change. It does so only if that info converts to a non-empty Base64 string.
        if (localAvChanged || localPetChanged || avatarChanged)
        {
            string info = avatarInfo.ToBase64String();
            if (!string.IsNullOrEmpty(info))
            {
                SingletonManagerBase<AccountListManager>.instance.SaveAvatarInfo(avatarInfo.userInfo);
            }
        }
    }
    
      /// <summary>
      /// Returns the inventory ids in copies whose id does not appear in current, or null if every
      /// one is present. For example, current [5, 7] and copies [7, 9] return [9]. Calling it with
      /// the arguments swapped gives the other direction of the diff.
      /// </summary>
      private List<int> GetInvIdsfromChangedClothingInfos(List<ClothingInfo> current, List<ClothingInfo> copies)
      {
         List<int> invIds  = null;
         // Check for removed or moved clothing infos
         for (int i = 0; i < copies.Count; i++)
         {
            bool stillAttached = false;
            for (int j = 0; j < current.Count; j++)
            {
               if (copies[i].invId == current[j].invId)
               {
                  stillAttached = true;
                  break;
               }
            }
            if (!stillAttached)
            {
               // The list is created lazily, and callers test for null to mean no difference.
               if (invIds == null)
                  invIds = new List<int>();
               invIds.Add(copies[i].invId);
            }
         }
         
         return invIds;
      }
      
      /// <summary>
      /// Any open ring menus are closed when the practice flag changes.
      /// </summary>
      public void SetBestDressedPractice(bool inPractice)
    {
        CloseColorWheels();
        _bestDressedPractice = inPractice;
    }

    /// <summary>
    /// Handles close requests in order. It first leaves zoom if zoomed. It ignores the request
    /// while the Switch menu is waiting for the viewer to finish spawning. In level 21886 it defers
    /// to the best-dressed game manager. Anywhere else it closes the window.
    /// </summary>
    public void BtnClicked_Close()
    {
      if (_zoomedIn)
      {
         BtnClicked_JamCamBack();
         return;
      }

      if (windowClothing.CurrenMenu == UI_Window_AvatarClothing.Menu.Switch && 
          UI_AvatarViewer.instance != null && !UI_AvatarViewer.instance.finishedSpawning)
      {
          return;
      }
      
      if (SingletonManagerBase<RoomManager>.instance.CurrentLevelID == "21886")
      {
          var gm = MiniGames.BestDressed.BestDressedGameManager.instance;
          if (_bestDressedPractice)
          {
              // Practice closes the game manager outright. Otherwise the player is asked to
              // confirm before anything is sent.
              gm.Close();
          }
          else
          {
              gm.uiManager.showDressedYourBestConfirmation();
          }
      }
      else
      {
        Close();
      }
    }

    /// <summary>
    /// Before the viewer finishes spawning, its accessories don't reflect the outfit yet. So in
    /// that case the window is only hidden, and no message is sent.
    /// </summary>
    public void BestDressedConfirmClose()
    {
        if (!UI_AvatarViewer.instance.finishedSpawning)
        {
            // The avatar doesn't know what it's wearing yet since we haven't waited for it to spawn
            OnCloseWhenDoneSendingBestDressedChangesToServer();
        }
        else
        {
            SendBestDressedChangesToServer();
        }
    }

    public void Test()
    {
        UI_AvatarViewer.instance.PlayDizzyAnim();
    }

    /// <summary>
    /// Zooms in by tweening the buttons out and centering the viewer. _zoomedIn stays set until
    /// BtnClicked_JamCamBack.
    /// </summary>
    public void BtnClicked_JamCam()
    {
        TweenButtonsOut(true, false);
        _zoomedIn = true;
        UI_AvatarViewer.instance.MoveToCenter();
        CoreAudioManager.PlayUISound(panelOutSound);
    }
    
    public void ToggleTradeWindow( bool inBool )
    {
       SharedUtils.SetActiveUI(groupOnOff, inBool);
    }


    /// <summary>
    /// Brings the viewer back to where the current mode keeps it: top right for Avatar, the pet
    /// spot for Pet.
    /// </summary>
    public void BtnClicked_JamCamBack()
    {
        TweenButtonsOut(false, false);
        _zoomedIn = false;
        if (CurrentMode == Mode.Avatar)
        {
            UI_AvatarViewer.instance.MoveToTopRight();
        }
        else
        {
            UI_AvatarViewer.instance.MoveToPet();
        }
        CoreAudioManager.PlayUISound(panelInSound);
    }

    /// <summary>
    /// InValue chooses the tween direction. When ZoomAndCloseButtonInc is true, the close button
    /// group is tweened too. JamCam and JamCamBack pass false.
    /// </summary>
    public void TweenButtonsOut(bool InValue, bool ZoomAndCloseButtonInc)
      {
         UIUtils.PlayTweenGroup("AvatarCustomize_ButtonsOut", InValue, false);
         if (ZoomAndCloseButtonInc)
         {
            UIUtils.PlayTweenGroup("AvatarCustomize_CloseButtonOut", InValue, false);
         }
      }

      /// <summary>
      /// In Avatar mode, the no-pet sign is faded out as the camera starts moving.
      /// </summary>
      public void OnCameraMoveStart()
      {
         if (_currentMode == Mode.Avatar)
         {
            AnimateAvatarInOut();
            UI_AvatarViewer.instance.FadeNoPetSignIn(false);
         }
      }

      /// <summary>
      /// In Pet mode, once the camera stops, the no-pet sign is shown exactly when the viewer has
      /// no pet mesh.
      /// </summary>
      public void OnCameraMoveComplete()
      {
         AnimateAvatarInOut();

         if (CurrentMode == Mode.Pet)
         {
            UI_AvatarViewer.instance.FadeNoPetSignIn(UI_AvatarViewer.instance.spawnedPetMesh == null);
         }
      }

      void AnimateAvatarInOut()
      {
      }
      
      public void BtnClicked_Mode_Avatar()
      {
         SetMode(Mode.Avatar);
      }

      /// <summary>
      /// With no pets, a popup is shown and the button selection goes back to Avatar instead of
      /// switching modes.
      /// </summary>
      public void BtnClicked_Mode_Pet()
      {
         if (UserInfo.Me.User.Pets.Count == 0)
         {
            AJPWWindowManager.QueuePopup("UI_Popup_NeedPet", null, LocalizationChartData.GetString("43898"), null);
            buttonPetMode.SetSelected(false);
            buttonAvatarMode.SetSelected(true);
            return;
         }
         SetMode(Mode.Pet);
      }

      /// <summary>
      /// The loading group turns on before the check, so it shows even when there is no pet mesh
      /// and no popup opens.
      /// </summary>
      public void BtnClicked_PetBirthCertificate()
      {
         instance.Loading(true);
         if (UI_AvatarViewer.instance.spawnedPetMesh != null)
         {
            UI_Popup_PetAdoption.Open(UI_AvatarViewer.instance.spawnedPetAvatar.petInfo);
         }
      }
      
      /// <summary>
      /// Switching is refused when there is no viewer, when Pet is requested in level 21886, when
      /// the mode is already active, or while zoomed. A switch that passes these checks swaps the
      /// UI groups, viewer position, spin target, sound, button scale and selection, then refreshes
      /// the clothing window and inventory count.
      /// </summary>
      public void SetMode(Mode inMode)
      {
         if (UI_AvatarViewer.instance == null)
            return;
         if (inMode == Mode.Pet && SingletonManagerBase<RoomManager>.instance != null &&
             SingletonManagerBase<RoomManager>.instance.CurrentLevelID == "21886")
            return;
         
         // This equality check is why repeated clicks on the active mode button do nothing.
         if (inMode == _currentMode)
            return;
         
         // don't allow you to switch modes if they're not done animating
         if (_zoomedIn)
            return;

         _currentMode = inMode;

         Loading(true);

          for (int i = 0; i < groupModeAvatar.Length; i++)
          {
             SharedUtils.SetActiveUI(groupModeAvatar[i], inMode == Mode.Avatar);
          }

          for (int i = 0; i < groupModePet.Length; i++)
          {
             SharedUtils.SetActiveUI(groupModePet[i], inMode == Mode.Pet);
          }

          if (inMode == Mode.Pet)
          {
             UI_AvatarViewer.instance.MoveToPet();
             SetSpinTarget(UI_AvatarViewer.instance.petParent);
             CoreAudioManager.PlayUISound(panelInSound);
             // The active mode's button is scaled to 1 and the other to 0.7, over 0.35 seconds
             // with InOutCubic easing.
             ShortcutExtensions.DOScale(buttonAvatarMode.groupScale.transform, 0.7f, 0.35f).SetEase(Ease.InOutCubic);
             ShortcutExtensions.DOScale(buttonPetMode.groupScale.transform, 1f, 0.35f).SetEase(Ease.InOutCubic);
          }
          else
          {
             UI_AvatarViewer.instance.MoveToTopRight();
             SetSpinTarget(UI_AvatarViewer.instance.playerParent);
             CoreAudioManager.PlayUISound(panelOutSound);
             ShortcutExtensions.DOScale(buttonAvatarMode.groupScale.transform, 1f, 0.35f).SetEase(Ease.InOutCubic);
             ShortcutExtensions.DOScale(buttonPetMode.groupScale.transform, 0.7f, 0.35f).SetEase(Ease.InOutCubic);
          }
          UIUtils.PlayTweenGroup("PetModeOn", inMode == Mode.Pet, false);

          buttonPetMode.SetSelected(inMode == Mode.Pet);
          buttonAvatarMode.SetSelected(inMode == Mode.Avatar);

          // Both clothing grids are marked for repositioning because the mode change swaps their
          // contents.
          windowClothing.gridL.repositionNow = true;
          windowClothing.gridR.repositionNow = true;

          windowClothing.OnModeChanged(inMode);
          OnInventoryUpdate(null);
      }

      /// <summary>
      /// Shows the accessory count for the current mode: pet accessories in Pet mode, avatar
      /// accessories otherwise. The label is written only when it exists and its text would change.
      /// </summary>
      void OnInventoryUpdate(Message inMessage)
      {
         string count = string.Empty;
         if (_currentMode == Mode.Pet)
            count = SharedUtils.GetInventoryCountString(SharedUtils.EInventoryType.PET_ACC);
         else
            count = SharedUtils.GetInventoryCountString(SharedUtils.EInventoryType.AVATAR_ACC);
         if (labelInventoryCount != null && labelInventoryCount.text != count)
         {
             labelInventoryCount.text = count;
         }
      }
      void OnPetCustomizeWindowDownloaded(AJPWWindow inWindow)
      {
          Loading(false );
      }

      /// <summary>
      /// The back button follows the same rules as the close button.
      /// </summary>
      protected override void OnBackButton()
      {
          BtnClicked_Close();
      }
}
