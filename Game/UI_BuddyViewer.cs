/*
 * Spawns an avatar, plus the pet from its user info if there is one, into one of two preview views
 * (a card view and a confirm view). Each view is shown through a render texture owned by UI_HUD.
 * Refresh stores the ActorInfo and calls SpawnPlayer, which destroys that view's old avatar,
 * creates a new one under UI_AvatarViewer's player parent, puts it on the view's layer and adds
 * the pet through SpawnPet. The creation callback sets finishedSpawning and runs the caller's
 * callback, which in a treasure hunt sets the card avatar's animation. Both views share one pet
 * field, so destroying either view's avatar also removes the pet.
 */
using System;
using System.Collections;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_BuddyViewer : ManagedBehaviour {

    /// <summary>
    /// Set on enable and cleared on disable or destroy, so it is null whenever this viewer is
    /// inactive.
    /// </summary>
    public static UI_BuddyViewer instance = null;
    public enum SpawnedPlayerTransform { buddyCard, buddyConfirm };

    /// <summary>
    /// Both render texture properties return null until UI_HUD.instance exists; SetRenderTextures
    /// waits for that before reading them.
    /// </summary>
    public RenderTexture renderTextureBuddyConfirm { get { if (UI_HUD.instance == null) { return null; } return UI_HUD.instance.renderTextureBuddyConfirm; } }
    public RenderTexture renderTextureBuddyCard { get { if (UI_HUD.instance == null) { return null; } return UI_HUD.instance.renderTextureBuddyCard; } }

    public GameObject groupOnOff;
    public Transform buddyCardParent;
    public Transform buddyConfirmParent;
    public Camera buddyCardCamera;
    public Camera buddyConfirmCamera;
    public CoreAudioSource avatarSpawnSound;
    Transform playerParent;

    ActorMesh _spawnedBuddyCardPlayer;
    ActorMesh _spawnedBuddyConfirmPlayer;
    public ActorBase _spawnedBuddyCardAvatar;
    public ActorBase _spawnedBuddyConfirmAvatar;
    public ActorBase _spawnedPetAvatar;
    public ActorMesh spawnedBuddyCardPlayer { get { return _spawnedBuddyCardPlayer; } }
    public ActorMesh spawnedBuddyConfirmPlayer { get { return _spawnedBuddyConfirmPlayer; } }
    public ActorBase spawnedBuddyConfirmAvatar { get { return _spawnedBuddyConfirmAvatar; } }
    public ActorBase spawnedBuddyCardAvatar { get { return _spawnedBuddyCardAvatar; } }

    bool _finishedSpawning;
    public bool finishedSpawning { get { return _finishedSpawning; } }

    ActorInfo _avatarInfo;
    public ActorInfo AvatarInfo { get { return _avatarInfo; } }

    float _initialFOV;
    float _desiredFOV;

    public override void MAwake() {
        base.MAwake();

        SetVisibility(false);
        // The HUD may not exist yet at awake, so the camera targets are bound by a coroutine that
        // polls once per frame until UI_HUD.instance appears.
        StartCoroutine(SetRenderTextures());
    }
    IEnumerator SetRenderTextures() {
        while (UI_HUD.instance == null) {
            yield return null;
        }
        buddyCardCamera.targetTexture = renderTextureBuddyCard;
        buddyConfirmCamera.targetTexture = renderTextureBuddyConfirm;

        SetVisibility(false);
    }

    public override void MOnEnable() {
        base.MOnEnable();

        instance = this;
    }
    public override void MOnDestroy() {
        base.MOnDestroy();

        instance = null;
    }
    public override void MOnDisable() {
        base.MOnDisable();

        instance = null;
    }

    /// <summary>
    /// Which view is rebuilt depends on _spawnedPlayerTransform. AvatarInfo must already be set, as
    /// Refresh does, and UI_AvatarViewer.instance must exist, because its parents and background
    /// are used without a null check.
    /// </summary>
    void SpawnPlayer(bool inZoomToFit, DeviceQualityLevel inTextureQuality = DeviceQualityLevel.High, DeviceQualityLevel inShaderQuality = DeviceQualityLevel.High, SpawnedPlayerTransform _spawnedPlayerTransform = SpawnedPlayerTransform.buddyCard, Action inCallback = null) {
        // Cleared here and set true only from the avatar creation callback, so callers can poll
        // finishedSpawning until the new avatar reports it is ready.
        _finishedSpawning = false;

        int layer;
        PetInfo petInfo = AvatarInfo.userInfo.CurrentPetInfo;
        // With a pet, both cameras move 0.25 along local X and the player parent moves -0.15.
        // Without one, all three return to zero so an offset from an earlier spawn does not
        // remain.
        if (petInfo != null) {
            Vector3 cameraOffset = new Vector3(0.25f, 0, 0);
            buddyCardCamera.transform.localPosition = cameraOffset;
            buddyConfirmCamera.transform.localPosition = cameraOffset;
            UI_AvatarViewer.instance.playerParent.transform.localPosition = new Vector3(-0.15f, 0, 0);
        } else {
            buddyCardCamera.transform.localPosition = CoreSharedUtils.Zero;
            buddyConfirmCamera.transform.localPosition = CoreSharedUtils.Zero;
            UI_AvatarViewer.instance.playerParent.transform.localPosition = CoreSharedUtils.Zero;
        }

        if (_spawnedPlayerTransform == SpawnedPlayerTransform.buddyConfirm) {
            // Removing the previous confirm avatar first keeps at most one per view; this also
            // destroys the shared pet, which SpawnPet then recreates.
            DestroyBuddyConfirmPlayer();
            // The callback may run after this call returns, so inCallback and the finished flag
            // follow the avatar's own readiness rather than the end of SpawnPlayer.
            _spawnedBuddyConfirmAvatar = AvatarManager.CreateAvatarNow("22087", AvatarInfo, Vector3.zero, Quaternion.identity, (avatarBase) => {
                if (inCallback != null) { inCallback(); }
                _finishedSpawning = true;
                return;
            });
            _spawnedBuddyConfirmPlayer = _spawnedBuddyConfirmAvatar.Mesh;
            _spawnedBuddyConfirmPlayer.UpdateBodyColors();
            _spawnedBuddyConfirmPlayer.transform.parent = UI_AvatarViewer.instance.playerParent;
            // The turn angle comes from the avatar definition's uiDaisRotation, applied as a
            // Y-axis Euler rotation relative to the parent.
            Vector3 rotationY = new Vector3(0, AvatarInfo.avatarInfo.Def.uiDaisRotation, 0);
            _spawnedBuddyConfirmAvatar.transform.localRotation = Quaternion.Euler(rotationY);
            // Every child is moved onto the layer named for this view, and the same layer number
            // is passed on to the pet.
            layer = LayerMask.NameToLayer("BuddyViewerBuddyConfirm");
            _spawnedBuddyConfirmPlayer.gameObject.SetLayerRecursively(layer);
            _spawnedBuddyConfirmPlayer.transform.localPosition = CoreSharedUtils.Zero;

            // SpawnPet does nothing when the user has no current pet.
            SpawnPet(petInfo, layer);
        } else {
            DestroyBuddyCardPlayer();
            Vector3 rotationY = new Vector3(0, AvatarInfo.avatarInfo.Def.uiDaisRotation, 0);
            _spawnedBuddyCardAvatar = AvatarManager.CreateAvatarNow("22087", AvatarInfo, Vector3.zero, Quaternion.identity, (avatarBase) => {
                if (inCallback != null) { inCallback(); }
                _finishedSpawning = true;
                return;
            });
            _spawnedBuddyCardPlayer = _spawnedBuddyCardAvatar.Mesh;
            _spawnedBuddyCardPlayer.UpdateBodyColors();
            _spawnedBuddyCardPlayer.transform.parent = UI_AvatarViewer.instance.playerParent;
            _spawnedBuddyCardPlayer.transform.localPosition = CoreSharedUtils.Zero;
            _spawnedBuddyCardPlayer.transform.localRotation = Quaternion.Euler(rotationY);
            layer = LayerMask.NameToLayer("BuddyViewerBuddyCard");
            _spawnedBuddyCardAvatar.gameObject.SetLayerRecursively(layer);

            SpawnPet(petInfo, layer);
        }
        // Turns on UI_AvatarViewer's background and shows groupOnOff; the spawn sound plays on
        // every call, with or without a pet.
        UI_AvatarViewer.instance.SetEnvironmentBG(true);
        SetVisibility(true);

        CoreAudioManager.PlayUISound(avatarSpawnSound);
    }
    /// <summary>
    /// Creates the pet with no callback, parents it under UI_AvatarViewer's petParentCard for both
    /// views, turns it by the pet definition's uiDaisRotation and resets its local position and
    /// scale. The new pet replaces _spawnedPetAvatar without destroying an earlier one, so the old
    /// pet must be removed first, as both Destroy methods called from SpawnPlayer do.
    /// </summary>
    void SpawnPet(PetInfo inPetInfo, int inLayer) {
        if (inPetInfo != null) {
            ActorBase petAvatar = AvatarManager.CreateAvatarNow("30212", inPetInfo, Vector3.zero, Quaternion.identity, null);
            ActorMesh petPlayer = petAvatar.Mesh;
            petPlayer.UpdateBodyColors();
            petPlayer.transform.parent = UI_AvatarViewer.instance.petParentCard;
            Vector3 rotationY = new Vector3(0, inPetInfo.Def.uiDaisRotation, 0);
            petAvatar.transform.localRotation = Quaternion.Euler(rotationY);
            petPlayer.gameObject.SetLayerRecursively(inLayer);
            petPlayer.transform.localPosition = CoreSharedUtils.Zero;
            petPlayer.transform.localScale = CoreSharedUtils.One;
            _spawnedPetAvatar = petAvatar;
        }
    }

    /// <summary>
    /// Stores inInfo before spawning because SpawnPlayer reads AvatarInfo.
    /// </summary>
    public void Refresh(
            ActorInfo inInfo, 
            bool inZoomToFit, 
            bool isTreasureHunt, 
            bool treasureHuntComplete = false, 
            DeviceQualityLevel inTextureQuality = DeviceQualityLevel.High, 
            DeviceQualityLevel inShaderQuality = DeviceQualityLevel.High,
            SpawnedPlayerTransform _spawnedPlayerTransform = SpawnedPlayerTransform.buddyCard,
            Action inCallback = null
            ) {
        _avatarInfo = inInfo;

        // For a treasure hunt the caller's callback is wrapped so the card avatar's animation is
        // set first, once spawning reports finished; treasureHuntComplete is copied to a local
        // that the lambda captures.
        if(isTreasureHunt) {
            bool isFinished = treasureHuntComplete;
            SpawnPlayer(inZoomToFit, inTextureQuality, inShaderQuality, _spawnedPlayerTransform, () => {
                SetPlayerAnim(isTreasureHunt, isFinished);
                if(inCallback != null) { inCallback(); }
            });
        } else {
            SpawnPlayer(inZoomToFit, inTextureQuality, inShaderQuality, _spawnedPlayerTransform, inCallback);
        }
        // Runs right after SpawnPlayer returns, which may be before the spawn callback fires.
        SetTreasureHunt(isTreasureHunt);
    }

    public void DestroyBuddyConfirmPlayer() {
        // The background is turned off only when UI_AvatarViewer is off and the card view holds no
        // avatar; this test runs before anything is destroyed.
        if (!UI_AvatarViewer.instance.isOn && _spawnedBuddyCardAvatar == null && _spawnedBuddyCardPlayer == null) {
            UI_AvatarViewer.instance.SetEnvironmentBG(false);
        }

        if (_spawnedBuddyConfirmPlayer != null) {
            GameObject.Destroy(_spawnedBuddyConfirmPlayer.gameObject);
            _spawnedBuddyConfirmPlayer = null;
        }

        if (_spawnedBuddyConfirmAvatar != null) {
            GameObject.Destroy(_spawnedBuddyConfirmAvatar.gameObject);
            _spawnedBuddyConfirmAvatar = null;
        }

        // The pet is shared by both views, so clearing the confirm view also removes a pet spawned
        // for the card view.
        if (_spawnedPetAvatar != null) {
            GameObject.Destroy(_spawnedPetAvatar.gameObject);
            _spawnedPetAvatar = null;
        }
    }
    public void DestroyBuddyCardPlayer() {
        if (!UI_AvatarViewer.instance.isOn && _spawnedBuddyConfirmAvatar == null && _spawnedBuddyConfirmPlayer == null) {
            UI_AvatarViewer.instance.SetEnvironmentBG(false);
        }
        
        if(_spawnedBuddyCardPlayer != null) {
            GameObject.Destroy(_spawnedBuddyCardPlayer.gameObject);
            _spawnedBuddyCardPlayer = null;
        }

        if (_spawnedBuddyCardAvatar != null) {
            GameObject.Destroy(_spawnedBuddyCardAvatar.gameObject);
            _spawnedBuddyCardAvatar = null;
        }

        if (_spawnedPetAvatar != null) {
            GameObject.Destroy(_spawnedPetAvatar.gameObject);
            _spawnedPetAvatar = null;
        }

        // Clearing the card view also hides groupOnOff, which the confirm version does not do.
        SetVisibility(false);
    }
    void SpawnPlayerCallback(ActorInfo inInfo) {
        _finishedSpawning = true;
        SetVisibility(true);
    }

    /// <summary>
    /// Acts only on the card avatar. inBool true with isFinished false gives movement animation at
    /// move speed 1; true with isFinished true plays "Action_Dance" with move speed 0; inBool false
    /// gives movement animation at move speed 0.
    /// </summary>
    public void SetPlayerAnim(bool inBool, bool isFinished) {
        if (UI_AvatarViewer.instance) {
            // Re-shows UI_AvatarViewer's groupOnOff, which SetTreasureHunt(true) hides; this runs
            // even if the card avatar is missing and the method returns next.
            SharedUtils.SetActiveUI(UI_AvatarViewer.instance.groupOnOff, true);
        }
        if (spawnedBuddyCardPlayer == null || spawnedBuddyCardAvatar == null) { return; }
        if (inBool) {
            if (!isFinished) {
                spawnedBuddyCardPlayer.IsMovementAnimation = true;
                spawnedBuddyCardAvatar.Mesh.SetAnimationFloat(ActorMesh.AnimationIDMoveSpeed, 1f);
            } else {
                spawnedBuddyCardPlayer.PlayAnim("Action_Dance", false);
                spawnedBuddyCardAvatar.Mesh.SetAnimationFloat(ActorMesh.AnimationIDMoveSpeed, 0f);
            }
        } else {
            spawnedBuddyCardPlayer.IsMovementAnimation = true;
            spawnedBuddyCardAvatar.Mesh.SetAnimationFloat(ActorMesh.AnimationIDMoveSpeed, 0f);
        }
    }
    /// <summary>
    /// A treasure hunt hides UI_AvatarViewer's groupOnOff and groupUserBG and shows
    /// groupOnTreasureHunt; false reverses all three. The Unity object test skips the work when the
    /// viewer is gone.
    /// </summary>
    public void SetTreasureHunt(bool inBool) {
        if (UI_AvatarViewer.instance) {
            SharedUtils.SetActiveUI(UI_AvatarViewer.instance.groupOnOff, !inBool);
            SharedUtils.SetActiveUI(UI_AvatarViewer.instance.groupUserBG, !inBool);
            SharedUtils.SetActiveUI(UI_AvatarViewer.instance.groupOnTreasureHunt, inBool);
        }
    }
    public void SetVisibility(bool inValue) {
        SharedUtils.SetActiveUI(groupOnOff, inValue);
    }
}
