using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// To handle all things dens, hideouts, characters
/// </summary>

public class DenManager : SingletonManagerBase<DenManager>
{
    #region Member Variables

    public GameObject Den;

    /// <summary>
    /// The walls that will be tinted and changed textured if you are customizing the den.
    /// </summary>
    public List<GameObject> DenWallsTinted = new List<GameObject>();

    /// <summary>
    /// The walls in the room that will be changed if you are customizing the den.
    /// </summary>
    public List<GameObject> DenWalls = new List<GameObject>();

    /// <summary>
    /// The floors that will be tinted and changed textured if you are customizing the den.
    /// </summary>
    public List<GameObject> DenFloorsTinted = new List<GameObject>();

    /// <summary>
    /// The floors in the room that will be changed if you are customizing the den.
    /// </summary>
    public List<GameObject> DenFloors = new List<GameObject>();

    #endregion
    #region Properties
    public static bool MyDen
    {
        // True in fake-server mode for any den, but never outside a den level, because IsDen is
        // checked last in the conjunction.
        get { return (NetworkManager.IsFakeServerMode || RoomManager.instance.CurrentDenUserName == UserInfo.Me.UserName) && RoomManager.instance.IsDen; }
    }

    public static bool MyHideout
    {
        // Unlike MyDen, this does not compare the owner's name, so any hideout counts.
        get { return RoomManager.instance.IsHideout; }
    }

    public DenDef denDef { get; private set; }

    public bool isUpgradeable { get; private set; }

    public bool isCustomizing { get; private set; }

    #endregion






    #region Initialization

    /// <summary>
    /// Do any initialization that depends on other managers here.
    /// </summary>
    public override void MStart()
    {
        base.MStart();


        // Listening for "LevelLoaded" before the spawns means denDef is refreshed on each later
        // level load; Deinit removes the same listener.
        SubscribeEvents();
        // spawn a reward chest in my room 
        HideoutItem.Spawn<HideoutChest>(hideoutInfo.chestDefID, hideoutInfo.chestSpawnPoint, hideoutInfo.sfxChestAlreadyRedeemed, hideoutInfo.sfxChestNotRedeemed);
        // Both spawns read hideoutInfo, so it must be assigned in the inspector before MStart runs
        // or these calls throw.
        HideoutItem.Spawn<HideoutGemTree>(hideoutInfo.gemTreeDefID, hideoutInfo.gemTreeSpawnPoint, hideoutInfo.sfxGemTreeAlreadyRedeemed, hideoutInfo.sfxGemTreeNotRedeemed);
    }

    #endregion

    #region Hideout

    [System.Serializable]
    public class HideoutInfo
    {
        public Transform gemTreeSpawnPoint = null;
        /// <summary>
        /// Default chart def ID for the gem tree, chosen in the inspector from
        /// DenAccessoryChartData.
        /// </summary>
        [RootSelector("Gem Tree", "DenAccessoryChartData", false, true)]
        public string gemTreeDefID = "19959";

        public Transform chestSpawnPoint = null;
        [RootSelector("Chest", "DenAccessoryChartData", false, true)]
        public string chestDefID = "2148";

        public CoreAudioSource sfxGemTreeAlreadyRedeemed = null;
        public CoreAudioSource sfxGemTreeNotRedeemed = null;
        public CoreAudioSource sfxChestAlreadyRedeemed = null;
        public CoreAudioSource sfxChestNotRedeemed = null;
        public CoreAudioSource sfxGemCollected = null;
    }

    /// <summary>
    /// Also read by OnDrawGizmos, which runs in the editor, so leaving this null makes gizmo
    /// drawing throw.
    /// </summary>
    public HideoutInfo hideoutInfo = null;

    private void OnDrawGizmos()
    {
        if (hideoutInfo.chestSpawnPoint != null)
        {
            // Renames the assigned transform so the spawn point is easy to find in the hierarchy;
            // this runs on every gizmo redraw.
            hideoutInfo.chestSpawnPoint.name = "HideoutChestSpawnPoint";
            Color color = Color.yellow;
            color.a = 0.25f;
            Gizmos.color = color;
            Gizmos.DrawSphere(hideoutInfo.chestSpawnPoint.position, 1.5f);
            // Restores the default gizmo colour so later gizmo drawing is not tinted.
            Gizmos.color = Color.white;
        }
        if (hideoutInfo.gemTreeSpawnPoint != null)
        {
            hideoutInfo.gemTreeSpawnPoint.name = "HideoutGemTreeSpawnPoint";
            Color color = Color.blue;
            color.a = 0.25f;
            Gizmos.color = color;
            Gizmos.DrawSphere(hideoutInfo.gemTreeSpawnPoint.position, 1.5f);
            Gizmos.color = Color.white;
        }
    }
    #endregion




    void SubscribeEvents()
    {
        CoreMessageManager.AddListener("LevelLoaded", OnLevelLoaded, string.Empty);
    }

    void UnsubscribeEvents()
    {
        CoreMessageManager.RemoveListener("LevelLoaded", OnLevelLoaded, string.Empty);
    }

    void OnLevelLoaded(Message inMessage)
    {
        // Reset the visitor list when entering my own den
        if (MyDen)
        {
            // Runs before denDef is reset so visitors are cleared even when no matching DenDef is
            // found.
            UI_HUD.instance.denVisitors.Clear();
            CoreMessageManager.SendMessageOld("OnInventoryMenuOpened", new object[] { "message", "visitor" });
        }

        // Cleared on every load so a den def never carries over into a non-den level.
        denDef = null;
        LevelDef levelDef = RoomManager.instance.CurrentLevelDef;

        // Set current den def based on the den level def
        if (levelDef.levelType == ELevelType.HIDEOUT || levelDef.levelType == ELevelType.DEN)
        {
            // Look for den def belonging to den level def
            List<DenDef> denList = DenChartData.instance.defList;
            for (int i = 0; i < denList.Count; i++)
            {
                // The first den def whose levelRef matches wins; later duplicates are ignored, and
                // with no match denDef stays null.
                if (denList[i].levelRef == levelDef.defID)
                {
                    denDef = denList[i];
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Do any cleaning up here.
    /// </summary>
    public override void Deinit()
    {
        base.Deinit();

        UnsubscribeEvents();
    }





    /// <summary>
    /// Toggle the den customize mode for the den
    /// </summary>
    /// <param name="inEnabled">If set to <c>true</c> in is customize.</param>
    public void CustomizeDen(bool inEnabled)
    {
        // Set before the early returns below so the flag reflects the request even when
        // TouchManager is missing.
        isCustomizing = inEnabled;

        CoreMessageManager.SendMessageOld("OnDenCustomize",
            new object[] { "isOn", inEnabled });
        // Deselect any items that may be previously selected
        TouchManager.instance.SelectTouchable(null);
        // If we exit den customize mode then we want to turn on interaction mode
        if (!inEnabled)
        {
            // Returning here skips the camera change and the den-state sends below, so leaving
            // customize mode without a TouchManager saves nothing.
            if (!TouchManager.instance || TouchManager.instance == null) { return; }
            // Chart def ID of the touch mode used outside customize mode; 34321 below is the
            // customize mode.
            TouchManager.instance.CurrentTouchableMode = TouchableModeChartData.GetDefWithDefID("34322", true);

            SetCameraMode(PlayerCameraMode.TargetLocalPlayer);
        }
        // Otherwise we are entering den customize mode, turn on denCustomize mode
        else
        {
            if (!TouchManager.instance || TouchManager.instance == null) { return; }
            TouchManager.instance.CurrentTouchableMode = TouchableModeChartData.GetDefWithDefID("34321", true);

            SetCameraMode(PlayerCameraMode.DenCustomize);
        }

        // Only reached once the touch and camera modes are set; leaving customize mode is what
        // pushes the den and pet state to the server.
        if (!isCustomizing)
        {
            if (!DenItemManager.instance || DenItemManager.instance == null) { return; }

            DenItemManager.ResetDenItem();
            DenItemManager.instance.SendDenStateChange();
            DenItemManager.instance.SendAssignedPetStateChange();
        }
    }

    /// <summary>
    /// Changes the wall papering.
    /// </summary>
    /// <param name="inTexture">In texture.</param>
    public void ChangeWallpaper(Texture inTexture, DenAccessoryInfo inDenAccInfo)
    {
        // Computed before any material changes; it is zero when the accessory or its def is null
        // or has no scroll speed.
        Vector2 uvScrollSpeed = SetUVScroll(inDenAccInfo);

        if (DenItemManager.instance != null)
        {
            DenItemManager.instance.SetWallpaperTexture(inTexture);
        }

        for (int i = 0; i < DenWalls.Count; ++i)
        {
            if (DenWalls[i] == null) { continue; }

            Renderer rend = DenWalls[i].GetComponent<Renderer>();
            if (rend == null) { continue; }
            // Renderer.materials gives per-renderer material instances, so only this wall changes
            // and not the shared asset.
            for (int j = 0; j < rend.materials.Length; j++)
            {
                // The texture is cleared before it is assigned again, so the same texture is set
                // even when it is already in place.
                rend.materials[j].mainTexture = null;
                rend.materials[j].mainTexture = inTexture;

                // The keyword stays on even at zero speed; a speed of (0,0) stops the scroll.
                if (!rend.materials[j].IsKeywordEnabled("UVSCROLL_ON"))
                {
                    rend.materials[j].EnableKeyword("UVSCROLL_ON");
                }

                rend.materials[j].SetFloat("_UVScrollSpeedX", uvScrollSpeed.x);
                rend.materials[j].SetFloat("_UVScrollSpeedY", uvScrollSpeed.y);
            }
        }
        // Tint runs after the texture and does nothing when inDenAccInfo is null.
        ChangeWallpaperTint(inDenAccInfo);
    }

    void ChangeWallpaperTint(DenAccessoryInfo inDenAccInfo)
    {
        for (int i = 0; i < DenWallsTinted.Count; ++i)
        {
            if (DenWallsTinted[i] == null) { continue; }

            if (inDenAccInfo != null)
            {
                DenAccessoryDef DenAccessoryDef = (DenAccessoryDef)inDenAccInfo.def;
                // Only the first colour of the first colour set is used; an empty colorDefIDs
                // throws.
                SharedUtils.ChangeColor(DenWallsTinted[i], DenAccessoryDef.colorDefIDs[0][0]);
            }
        }
    }

    /// <summary>
    /// Changes the flooring.
    /// </summary>
    /// <param name="inTexture">In texture.</param>
    public void ChangeFlooring(Texture inTexture, DenAccessoryInfo inDenAccInfo)
    {
        Vector2 uvScrollSpeed = SetUVScroll(inDenAccInfo);

        if (DenItemManager.instance != null)
        {
            DenItemManager.instance.SetFlooringTexture(inTexture);
        }

        for (int i = 0; i < DenFloors.Count; ++i)
        {
            if (DenFloors[i] == null) { continue; }

            Renderer rend = DenFloors[i].GetComponent<Renderer>();
            if (rend == null) { continue; }
            for (int j = 0; j < rend.materials.Length; j++)
            {
                rend.materials[j].mainTexture = null;
                rend.materials[j].mainTexture = inTexture;

                if (!rend.materials[j].IsKeywordEnabled("UVSCROLL_ON"))
                {
                    rend.materials[j].EnableKeyword("UVSCROLL_ON");
                }

                rend.materials[j].SetFloat("_UVScrollSpeedX", uvScrollSpeed.x);
                rend.materials[j].SetFloat("_UVScrollSpeedY", uvScrollSpeed.y);
            }
        }
        // Same order as walls: texture and scroll first, then tint.
        ChangeFlooringTint(inDenAccInfo);
    }

    Vector2 SetUVScroll(DenAccessoryInfo inDenAccInfo)
    {
        Vector2 uvScrollSpeedToSet = Vector2.zero;

        if (inDenAccInfo != null)
        {
            DenAccessoryDef DenAccessoryDef = (DenAccessoryDef)inDenAccInfo.def;
            if (DenAccessoryDef != null)
            {
                // A def with zero speed on both axes gives Vector2.zero, the same as having no
                // def.
                if (DenAccessoryDef.uvScrollSpeed.x != 0f || DenAccessoryDef.uvScrollSpeed.y != 0f)
                {
                    uvScrollSpeedToSet = DenAccessoryDef.uvScrollSpeed;
                }
            }
        }

        return uvScrollSpeedToSet;
    }

    /// <summary>
    /// Changes the flooring tint.
    /// </summary>
    /// <param name="inDenAccInfo">In den acc info.</param>
    void ChangeFlooringTint(DenAccessoryInfo inDenAccInfo)
    {
        for (int i = 0; i < DenFloorsTinted.Count; ++i)
        {
            if (DenFloorsTinted[i] == null) { continue; }

            if (inDenAccInfo != null)
            {
                DenAccessoryDef DenAccessoryDef = (DenAccessoryDef)inDenAccInfo.def;
                // Uses the first colour of the first set, like the wall tint.
                SharedUtils.ChangeColor(DenFloorsTinted[i], DenAccessoryDef.colorDefIDs[0][0]);
            }
        }
    }

    /// <summary>
    /// Sets the PlayerCamera mode.
    /// </summary>
    /// <param name="inCameraMode">In camera mode.</param>
    public void SetCameraMode(PlayerCameraMode inCameraMode)
    {
        // The first check catches a destroyed Unity object; the second catches a null reference.
        if (!PlayerCamera.instance || PlayerCamera.instance == null) { return; }

        PlayerCamera.instance.Mode = inCameraMode;
    }

    public void UsePortal(DenItem inDenItem)
    {
        // A portalDbUserId of 0 means no target, so nothing happens.
        if (inDenItem != null && inDenItem.denAccessoryInfo != null && inDenItem.denAccessoryInfo.portalDbUserId != 0)
        {
            if (RoomManager.instance != null)
            {
                if (Avatar_Local.instance != null && Avatar_Local.instance.Mover != null)
                {
                    // The mover is stopped before the load so the local avatar does not keep
                    // walking while the room changes.
                    Avatar_Local.instance.Mover.State = ActorMoverState.WorldExitTransitionNoSync;
                    Avatar_Local.instance.Mover.NavigateStop();
                }

                // The false is passed through unchanged to LoadDenLevelViaPortal.
                RoomManager.instance.LoadDenLevelViaPortal(inDenItem.denAccessoryInfo.portalDbUserId, false);
            }
        }
    }
}
