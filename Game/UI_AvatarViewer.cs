/*
 * Runs the 3D viewer that shows an avatar and an optional pet on a dais with its own camera.
 * Refresh is the entry point: it applies a theme that decides render-to-texture, spawns the player
 * and pet, turns the viewer on and loads the exterior environment only when its type changes. The
 * static instance is set on enable and cleared on disable and destroy, and other UI classes reach
 * the viewer through it. Camera moves are DOTween tweens between preset transforms that notify the
 * customizer, while MUpdate eases the field of view toward a target, finishes pet exits on a timer
 * and checks the spin count that triggers the dizzy animation.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_AvatarViewer : ManagedBehaviour {
    /// <summary>
    /// Set in MOnEnable and nulled in MOnDisable and MOnDestroy, so callers need a null check when
    /// the viewer may be closed.
    /// </summary>
    public static UI_AvatarViewer instance = null;

    /// <summary>
    /// Preset camera positions; each Move method tweens cam.tween's transform to one of them.
    /// </summary>
    [Serializable]
    public struct CameraMovement
    {
        public TweenTransform   tween;
        public Transform        transformCenter;
        public Transform        transformRight;
        public Transform        transformTopRight;
        public Transform        transformTopCenter;
        public Transform        transformPet;
        public Transform        transformColorMenu;
        public Transform        transformOutfits;
        public Transform        transformPetRename;
    }

    /// <summary>
    /// buddyCard renders to texture and dressingRoom shows groupDressingRoom; none matches no case
    /// in Refresh, so renderToTexture keeps its last value.
    /// </summary>
    public enum ThemeSelection
    {
        buddyCard,
        dressingRoom,
        customizer,
        none,
    }

    // Serialized fields
    public bool                 isOn;
    /// <summary>
    /// Read by SetRenderTexture, and set by Refresh for each theme except none.
    /// </summary>
    public bool                 renderToTexture;
    public ThemeSelection       theme;
    public Camera               camViewer;
    public GameObject           groupDressingRoom;
    public GameObject           groupUserBG;
    public GameObject           groupOnOff;
    public GameObject           groupOnTreasureHunt;

    public Transform            avatarNamePlacement;
    public Transform            petNamePlacement;
    public Transform            environmentParent;

    public CameraMovement       cam;

    public SharedUtils.UIAvatarCamera   avatarCamera;
    public Transform            playerParent;
    public Transform            petParent;
    public Transform            petParentCard;
    /// <summary>
    /// spawnedPlayer is the Mesh of spawnedAvatar; DestroyPlayer destroys and clears both.
    /// </summary>
    public ActorMesh            spawnedPlayer { get; private set; }
    public ActorMesh            spawnedPetMesh { get; private set; }
    public ActorBase            spawnedAvatar { get; private set; }
    public ActorBase            spawnedPetAvatar { get; private set; }
    /// <summary>
    /// The previous pet while it plays its exit clip; MUpdate destroys it when _petDestroyTimer
    /// runs out.
    /// </summary>
    public ActorBase            spawnedPetAvatarToDestroy { get; private set; }

    private float               _initialFOV;
    /// <summary>
    /// Target field of view for the lerp in MUpdate: either _initialFOV or the value computed by
    /// SetupBounds.
    /// </summary>
    private float               _desiredFOV;

    public bool                 finishedSpawning { get; private set; }
    public AvatarInfo           avatarInfo { get; private set; }

    /// <summary>
    /// Counted by AddToSpinCount; reaching 8 before spinTimer expires triggers the dizzy animation.
    /// </summary>
    private int                 spinCount;
    public bool                 spinCountCheck = true;
    public TweenTransform       tweenToZero;
    public List<UI_SpinWithMouse> currentSpinScripts = new List<UI_SpinWithMouse>();
    private float               spinTimer;
    /// <summary>
    /// -1 means no pet exit is pending; otherwise it holds the seconds left of the petExit clip.
    /// </summary>
    private float               _petDestroyTimer = -1;

    public GameObject           groupOnIfPet;
    
    public UIWidget             widgetNoPetAssigned;
    /// <summary>
    /// Reset to 0 on enable and disable and incremented by each pet spawn callback.
    /// </summary>
    private int                 _petSpawnCount;
    public  bool                camZoomedToPet;

    // cached environment state
    CustomizerData.ECustomizerType loadedCustomizerType = CustomizerData.ECustomizerType.NONE; 
    /// <summary>
    /// Multiplier applied to the fit angle in SetupBounds.
    /// </summary>
    float magicNumber = 7500;

    [Header("Audio")]
    public  CoreAudioSource     avatarSpawnSound;
    public  CoreAudioSource     pcExit;
    public  CoreAudioSource     pcEnter;

    /// <summary>
    /// Null when no HUD exists, in which case SetRenderTexture assigns no texture.
    /// </summary>
    public RenderTexture        renderTexture
    {
        get
        {
            if (UI_HUD.instance == null) return null;
            return UI_HUD.instance.renderTextureAvatarViewer;
        }
    }

    public override void MOnEnable()
    {
        base.MOnEnable();
        instance = this;
        _petSpawnCount = 0;
        // Starts a camera tween but leaves camZoomedToPet as it was.
        MoveToTopRight();
    }

    public override void MOnDisable()
    {
        base.MOnDisable();
        // Clearing the models and the pet counter on disable means a later enable starts without
        // leftover actors.
        DestroyPlayer();
        DestroySpawnedPets();
        _petSpawnCount = 0;

        instance = null;
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        instance = null;
    }

    // Use this for initialization
    public override void MAwake()
    {
        // The camera's field of view at wake is kept as _initialFOV, which spawns without
        // zoom-to-fit return to.
        base.MAwake();
        SetToCenter();
        _initialFOV = camViewer.fieldOfView;

        SharedUtils.SetActiveUI(groupOnOff, false);

        // Leaves environmentParent empty, which forces the first Refresh to load an environment.
        SharedUtils.DestroyChildren(environmentParent);

        // The no-pet sign starts invisible; FadeNoPetSignIn fades it in or out.
        widgetNoPetAssigned.alpha = 0;
    }

	// Update is called once per frame
	public override void MUpdate()
    {
        base.MUpdate();
        // The viewer camera renders only while isOn is true.
        camViewer.enabled = isOn;

        if (isOn)
        {
            // Exponential ease: at 60 fps the factor is 4/60, about 0.067, so each frame closes
            // roughly 6.7% of the remaining gap.
            camViewer.fieldOfView = Mathf.Lerp(camViewer.fieldOfView, _desiredFOV, Time.deltaTime * 4);
        }
        
        DizzyUpdate();

        // The timer only runs while an exiting pet exists; after destroying it the timer returns
        // to -1.
        if(spawnedPetAvatarToDestroy != null && _petDestroyTimer >= 0) //destroy pet after it animates out
        {
            _petDestroyTimer -= Time.deltaTime;
            if(_petDestroyTimer <= 0)
            {
                DestroyPet();
                _petDestroyTimer = -1;
            }
        }
    }

    // Set AvatarInfo
    public void Refresh(AvatarInfo inAvatarInfo, bool inZoomToFit, DeviceQualityLevel inTextureQuality = DeviceQualityLevel.High, DeviceQualityLevel inShaderQuality = DeviceQualityLevel.High)
    {
        // These overloads fill in the local user's current pet and/or the current theme, then call
        // the full overload.
        Refresh(inAvatarInfo, UserInfo.Me.User.CurrentPetInfo, inZoomToFit, this.theme, inTextureQuality, inShaderQuality);
    }

    public void Refresh(AvatarInfo inAvatarInfo, bool inZoomToFit, ThemeSelection inTheme, DeviceQualityLevel inTextureQuality = DeviceQualityLevel.High, DeviceQualityLevel inShaderQuality = DeviceQualityLevel.High)
    {
        Refresh(inAvatarInfo, UserInfo.Me.User.CurrentPetInfo, inZoomToFit, inTheme, inTextureQuality, inShaderQuality);
    }

    // Set avatar and pet
    public void Refresh(AvatarInfo inAvatarInfo, PetInfo inPetInfo, bool inZoomToFit, DeviceQualityLevel inTextureQuality = DeviceQualityLevel.High, DeviceQualityLevel inShaderQuality = DeviceQualityLevel.High)
    {
        Refresh(inAvatarInfo, inPetInfo, inZoomToFit, this.theme, inTextureQuality, inShaderQuality);
    }

    /// <summary>
    /// Applies the theme first, because SetRenderTexture and SetOn further down read
    /// renderToTexture and theme.
    /// </summary>
    public void Refresh(AvatarInfo inAvatarInfo, PetInfo inPetInfo, bool inZoomToFit, ThemeSelection inTheme, DeviceQualityLevel inTextureQuality = DeviceQualityLevel.High, DeviceQualityLevel inShaderQuality = DeviceQualityLevel.High)
    {
        theme = inTheme;

        SharedUtils.SetActiveUI(groupDressingRoom, theme == ThemeSelection.dressingRoom);

        switch (theme)
        {
            case ThemeSelection.buddyCard:
                renderToTexture = true;
                // Plays the camera tween with forward set to false; the customizer theme leaves
                // the tween alone.
                cam.tween.Play(false);
                break;

            case ThemeSelection.dressingRoom:
                renderToTexture = false;
                cam.tween.Play(false);
                break;

            case ThemeSelection.customizer:
                renderToTexture = false;
                break;
        }

        switch (RoomManager.instance.CurrentLevelID)
        {
            // In this level the avatar comes from the minigame manager, so inAvatarInfo and
            // inPetInfo are ignored and no pet is spawned.
            case "21886": // Best dressed level
                MiniGames.BestDressed.BestDressedGameManager bestDressedManager = MiniGames.BestDressed.BestDressedGameManager.instance;
                avatarInfo = bestDressedManager.bestDressedAvatarInfo;
                SpawnPlayerBestDressed(inZoomToFit, inTextureQuality, inShaderQuality);
                break;
            default:
                avatarInfo = inAvatarInfo;
                SpawnPlayer(inZoomToFit, inTextureQuality, inShaderQuality);            
                if (inPetInfo != null)
                {
                    SpawnPet(inPetInfo, inZoomToFit, inTextureQuality, inShaderQuality);
                }
                break;
        }

        SetRenderTexture();
        SetOn();
        
        // Set the exterior environment
        
        CustomizerData.ECustomizerType environment = CustomizerData.ECustomizerType.CUSTOMIZER;
        
        if (RoomManager.instance.CurrentLevelID == "21886") // Best dressed level
        {
           environment = CustomizerData.ECustomizerType.CUSTOMIZER_BESTDRESSED;
        }
        else
        {         
           // Members get the member environment; a null avatarInfo falls back to the plain one.
           if (avatarInfo != null && avatarInfo.userInfo.isMember)
               environment = CustomizerData.ECustomizerType.CUSTOMIZER_MEMBER;
           else
               environment = CustomizerData.ECustomizerType.CUSTOMIZER;             
        }
        
        // Reloads only when the type changes or the parent was emptied by SetOff or
        // SetEnvironmentBG(false); two Refresh calls for the same member load once.
        if (environment != loadedCustomizerType || environmentParent.childCount == 0)
        {            
            SharedUtils.DestroyChildren(environmentParent);
            SharedUtils.LoadCustomizerEnvironment(environment, environmentParent);
            loadedCustomizerType = environment;
        }
    }

    public void SetOn()
    {
        isOn = true;
        SharedUtils.SetActiveUI(groupOnOff, true);
        // Each Refresh resets the dais yaw to 20 degrees and clears the spin count.
        playerParent.transform.localEulerAngles = new Vector3(0, 20, 0);
        spinCount = 0;
        // For the dressing room theme this passes false, which turns groupOnOff and groupUserBG
        // back off and empties environmentParent.
        SetEnvironmentBG((theme != ThemeSelection.dressingRoom));
    }

    public void SetOff()
    {
        isOn = false;
        SharedUtils.SetActiveUI(groupOnOff, false);

        SharedUtils.DestroyChildren(environmentParent);
        DestroyPlayer();
        DestroySpawnedPets();
    }

    public void SetEnvironmentBG(bool enabled)
    {
        // Only clearing happens here; enabling shows the groups but does not reload the
        // environment, which Refresh does.
        if (!enabled) SharedUtils.DestroyChildren(environmentParent);

        SharedUtils.SetActiveUI(groupOnOff, enabled);
        SharedUtils.SetActiveUI(groupUserBG, enabled);
    }

    void SpawnPlayerCallback(ActorInfo inInfo)
    {
        // Last thing to trigger as the player model finishes loading.
        finishedSpawning = true;
    }

    void SpawnPlayerBestDressedCallback(ActorInfo inInfo)
    {
        // Last thing to trigger as the player model finishes loading.
        finishedSpawning = true;
    }

    // Instantiate the model based on current avatarInfo
    void SpawnPlayerBestDressed(bool inZoomToFit, DeviceQualityLevel inTextureQuality = DeviceQualityLevel.High, DeviceQualityLevel inShaderQuality = DeviceQualityLevel.High)
    {
        // Unlike SpawnPlayer, the model keeps identity rotation instead of the def's dais
        // rotation, and the best-dressed callback is used.
        finishedSpawning = false;

        DestroyPlayer();

        // The returned actor's Mesh is used immediately, while finishedSpawning waits for the
        // callback.
        spawnedAvatar = AvatarManager.CreateAvatarNow("22087", avatarInfo, Vector3.zero, Quaternion.identity, SpawnPlayerBestDressedCallback);

        AvatarDef avatarDef = spawnedAvatar.Mesh.AvatarDef;

        spawnedPlayer = spawnedAvatar.Mesh;
        spawnedPlayer.UpdateBodyColors();
        spawnedPlayer.transform.parent = playerParent;
        spawnedPlayer.transform.localPosition = CoreSharedUtils.Zero;
        spawnedPlayer.transform.localRotation = CoreSharedUtils.Identity;
        spawnedPlayer.transform.localScale = CoreSharedUtils.One;
        spawnedPlayer.transform.SetLayer(playerParent.gameObject.layer);

        if (inZoomToFit)
        {
            // The coroutine runs on GCR.instance, so its owner is that object rather than this
            // viewer.
            GCR.instance.StartCoroutine(SetupBounds());
        }
        else
        {
            _desiredFOV = _initialFOV;
        }

        SharedUtils.AdjustCameraForAvatarSize(avatarDef, avatarCamera, true);
        CoreAudioManager.PlayUISound(avatarSpawnSound);
    }

    public void SpawnPlayer(bool inZoomToFit, DeviceQualityLevel inTextureQuality = DeviceQualityLevel.High, DeviceQualityLevel inShaderQuality = DeviceQualityLevel.High)
    {
        finishedSpawning = false;

        DestroyPlayer();

        spawnedAvatar = AvatarManager.CreateAvatarNow("22087", avatarInfo, Vector3.zero, Quaternion.identity, SpawnPlayerCallback);

        AvatarDef avatarDef = spawnedAvatar.Mesh.AvatarDef;

        spawnedPlayer = spawnedAvatar.Mesh;
        spawnedPlayer.UpdateBodyColors();
        spawnedPlayer.transform.parent = playerParent;
        spawnedPlayer.transform.localPosition = CoreSharedUtils.Zero;

        // Turns the model by the yaw stored in its def as uiDaisRotation.
        var rotateTo = new Vector3 (0, avatarInfo.Def.uiDaisRotation, 0);
        spawnedPlayer.transform.localRotation = Quaternion.Euler(rotateTo);
        spawnedPlayer.transform.localScale = CoreSharedUtils.One;
        spawnedPlayer.transform.SetLayer(playerParent.gameObject.layer);

        // Without zoom-to-fit the camera eases back to its wake-time field of view; otherwise
        // SetupBounds sets the target once renderers exist.
        if (!inZoomToFit)
        {
            _desiredFOV = _initialFOV;
        }
        else
        {
            GCR.instance.StartCoroutine(SetupBounds());
        }

        SharedUtils.AdjustCameraForAvatarSize(avatarDef, avatarCamera, true);
        CoreAudioManager.PlayUISound(avatarSpawnSound);
    }

    /// <summary>
    /// Returns early when the same info object is already shown or in the best-dressed level; a
    /// null info only sends the current pet out and spawns nothing, without fading the no-pet sign
    /// in.
    /// </summary>
    public void SpawnPet(PetInfo inPetInfo, bool inZoomToFit, DeviceQualityLevel inTextureQuality = DeviceQualityLevel.High, DeviceQualityLevel inShaderQuality = DeviceQualityLevel.High, int inLayer = -1)
    {
        //bail
        if (spawnedPetAvatar != null && inPetInfo == spawnedPetAvatar.info) return;
        if (RoomManager.instance.CurrentLevelID == "21886") return;
            
        if (spawnedPetAvatar != null)
        {
            spawnedPetAvatarToDestroy = spawnedPetAvatar;
        }

        // A second swap while an exit is still running wipes every pet at once instead of stacking
        // exits; e.g. switching pets twice within the petExit clip length.
        if (_petDestroyTimer > 0) //if first destroy timer still processing, just destroy them all
        {
            DestroySpawnedPets();
        } else if (spawnedPetAvatarToDestroy != null) {
            AnimatePetInOut(spawnedPetAvatarToDestroy.gameObject, true);
        }

        //spawn new pet animate in
        if(inPetInfo == null)
        {
            return;
        }

        FadeNoPetSignIn(false);
        spawnedPetAvatar = AvatarManager.CreateAvatarNow("30212", inPetInfo, Vector3.zero, Quaternion.identity, onPetSpawnedFinished);

        spawnedPetMesh = spawnedPetAvatar.Mesh;
        spawnedPetMesh.UpdateBodyColors();
        spawnedPetMesh.transform.parent = petParent;

        // This branch parks the new pet 100 units below petParent's origin before its enter
        // animation is started in onPetSpawnedFinished.
        if(_petSpawnCount >= 0) {
            spawnedPetMesh.transform.localPosition = new Vector3(0, -100, 0);
        } else {
            spawnedPetMesh.transform.localPosition = CoreSharedUtils.Zero;
        }

        spawnedPetMesh.transform.localRotation = Quaternion.identity;
        spawnedPetMesh.transform.localScale = CoreSharedUtils.One;
        // -1 means no explicit layer, so the pet takes petParent's layer.
        if(inLayer != -1)
        {
            spawnedPetMesh.transform.SetLayer(inLayer);
        } else {
            spawnedPetMesh.transform.SetLayer(petParent.gameObject.layer);
        }

        CoreAudioManager.PlayUISound(avatarSpawnSound);
    }

    void onPetSpawnedFinished(ActorInfo inActorInfo)
    {
        //animate pet in after it spawns
        if(_petSpawnCount >= 0 && spawnedPetMesh != null)
        {
            // Animates spawnedPetMesh, the most recent pet, rather than looking up the actor from
            // inActorInfo.
            AnimatePetInOut(spawnedPetMesh.gameObject, false);
        }
        // The dais rotation that follows reads the mesh's first child, so the visual must have
        // loaded as that child by the time this callback runs.
        _petSpawnCount++;

        // Set the rotation now that we have spawned the visual aspect
        SharedUtils.SetDaisRotation(spawnedPetMesh.transform.GetChild(0).transform, inActorInfo.def, false);
    }

    void AnimatePetInOut(GameObject inGameObject, bool inExit)
    {
        // Needs an Animation component holding petExit and petEnter clips; exit sets the destroy
        // timer to the clip length so MUpdate removes the pet when it ends.
        Animation anim = inGameObject.GetComponent<Animation>();
        if (inExit)
        {
            anim.Play("petExit", PlayMode.StopAll);
            AnimationClip clip = anim.GetClip("petExit");
            _petDestroyTimer = clip.length;
            CoreAudioManager.PlayUISound(pcExit);
        } else {
            // Entering resets petParent's rotation so the new pet faces forward.
            petParent.localRotation = CoreSharedUtils.Identity;
            anim.Play("petEnter", PlayMode.StopAll);
            CoreAudioManager.PlayUISound(pcEnter);
        }
    }

    // Move the camera so that the model is completely in view.
    IEnumerator                 SetupBounds()
    {
        // Wait one frame, then get the bounds
        yield return new WaitForEndOfFrame();

        // After waiting for the end of the frame, this polls once per frame until the player has
        // at least two renderers.
        List<Renderer> rends = spawnedPlayer.gameObject.transform.GetAllComponentsOfType<Renderer>();

        while (rends.Count <= 1)
        {
            rends = spawnedPlayer.gameObject.transform.GetAllComponentsOfType<Renderer>();
            yield return null;
        }

        BoxCollider bc = spawnedPlayer.gameObject.AddComponent<BoxCollider>();

        bool found = false;

        // Uses only the first renderer whose lowercase name contains "body"; a temporary collider
        // on it supplies the size, and its local position shifts the centre into the player's
        // space.
        foreach (Renderer rend in rends)
        {
            string name = rend.gameObject.name.ToLower();

            if (name.Contains("body"))
            {
                BoxCollider colliderUsedToGetBounds = rend.gameObject.AddComponent<BoxCollider>();
                bc.size = colliderUsedToGetBounds.size;
                bc.center = colliderUsedToGetBounds.center + rend.transform.localPosition;
                Destroy(colliderUsedToGetBounds);

                found = true;
                break;
            }
        }

        // The BoxCollider and the gravity-free kinematic Rigidbody stay on the player after this
        // coroutine.
        var rb = spawnedPlayer.gameObject.AddComponent<Rigidbody>();

        if (rb)
        {
            rb.useGravity = false;
            rb.isKinematic = true;
        }

        Vector3 diff = spawnedPlayer.transform.position - camViewer.transform.position;

        float dot = Vector3.Dot(diff, camViewer.transform.position);

        // Half the box height over the dot product gives a half-angle; e.g. height 2 and dot 10
        // give atan(0.1), about 0.0997 rad, doubled to about 11.4 degrees, then multiplied by
        // magicNumber.
        float angle = Mathf.Atan(bc.size.y * 0.5f / dot);

        float fov = (angle * 2 * Mathf.Rad2Deg) * magicNumber;

        _desiredFOV = fov;
    }

    public void DestroyPlayer()
    {
        // The mesh and the actor are destroyed and cleared separately; with nothing spawned
        // neither branch runs.
        if (spawnedPlayer != null)
        {
            Destroy(spawnedPlayer.gameObject);
            spawnedPlayer = null;
        }

        if (spawnedAvatar != null)
        {
            Destroy(spawnedAvatar.gameObject);
            spawnedAvatar = null;
        }
    }

    public void DestroyPet()
    {
        // Removes only the pet that is animating out, never the current one.
        if (spawnedPetAvatarToDestroy != null)
        {
            Destroy(spawnedPetAvatarToDestroy.gameObject);
            spawnedPetAvatarToDestroy = null;
        }
    }

    public void DestroySpawnedPets()
    {
        // Clears both pet parents, including petParentCard children that no field tracks, and
        // cancels any pending exit timer.
        SharedUtils.DestroyChildren(petParent);
        SharedUtils.DestroyChildren(petParentCard);

        spawnedPetAvatar = null;
        spawnedPetAvatarToDestroy = null;
        _petDestroyTimer = -1;

        petParent.localRotation = CoreSharedUtils.Identity;
        petParentCard.localRotation = CoreSharedUtils.Identity;
    }

    void                        SetRenderTexture()
    {
        // When rendering to the screen, an existing target texture is released and detached.
        if(renderToTexture)
        {
            camViewer.targetTexture = renderTexture;
        }
        else if(camViewer.targetTexture != null)
        {
            camViewer.targetTexture.Release();
            camViewer.targetTexture = null;
        }
    }

    //Camera Movement
    public void MoveForColor()
    {
        MoveCamera(cam.transformColorMenu.position);
        camZoomedToPet = false;
    }

    public void MoveToTopCenter()
    {
        MoveCamera(cam.transformTopCenter.position);
        camZoomedToPet = false;
    }

    public void MoveToCenter()
    {
        // With a pet on the dais the centre preset is shifted 0.22 on x before the tween starts.
        if(instance.spawnedPetMesh != null)
        {
            cam.transformCenter.localPosition = new Vector3(0.22f, cam.transformCenter.localPosition.y, cam.transformCenter.localPosition.z); ;
        } else {
            cam.transformCenter.localPosition = new Vector3(0f, cam.transformCenter.localPosition.y, cam.transformCenter.localPosition.z); ;
        }

        MoveCamera(cam.transformCenter.position);
        camZoomedToPet = false;
    }

    public void MoveToRight()
    {
        MoveCamera(cam.transformRight.position);
        camZoomedToPet = false;
    }

    public void MoveToTopRight()
    {
        MoveCamera(cam.transformTopRight.position);
    }

    public void MoveToPet()
    {
        MoveCamera(cam.transformPet.position);
        // camZoomedToPet is true after moving to the pet, pet-rename or outfit presets, and false
        // after the other presets except top right.
        camZoomedToPet = true;
    }

    public void MoveToPetRename()
    {
        MoveCamera(cam.transformPetRename.position);
        camZoomedToPet = true;
    }

    public void MoveToOutfit()
    {
        MoveCamera(cam.transformOutfits.position);
        camZoomedToPet = true;
    }

    public void SetToCenter()
    {
        MoveCamera(cam.transformCenter.position);
        camZoomedToPet = false;
    }

    void MoveCamera(Vector3 inVector3)
    {
        OnCameraMoveStart();
        // Killing tweens on the same transform lets a new move replace a running one; the killed
        // tween does not complete, so the customizer can get a start without a matching
        // completion.
        DOTween.Kill(cam.tween.transform);
        cam.tween.transform.DOMove(inVector3, 1f).SetEase(Ease.InOutSine).OnComplete(OnCameraMoveComplete);
    }

    void OnCameraMoveStart()
    {
        if (UI_AvatarCustomizer.instance != null)
        {
            UI_AvatarCustomizer.instance.OnCameraMoveStart();
        }
    }

    void OnCameraMoveComplete()
    {
        if (UI_AvatarCustomizer.instance != null)
        {
            UI_AvatarCustomizer.instance.OnCameraMoveComplete();
        }
    }

    public void FadeNoPetSignIn(bool inValue)
    {
        float targetAlpha;
        if(inValue)
        {
            targetAlpha = 1;
        } else {
            targetAlpha = 0;
        }

        // Fades the sign over 0.5 seconds.
        widgetNoPetAssigned.DOFade(targetAlpha, 0.5F);
    }

	void DizzyUpdate()
    {
		// Dizziness is never checked for the buddy card theme.
		if(isOn && theme != ThemeSelection.buddyCard)
        {
            // The window runs from the first spin; e.g. 8 trigger passes within 4 s play the dizzy
            // animation, while at 5 passes when the timer expires the count resets to 0.
            if(spinCount > 0 && spinTimer > 0)
            {
                spinTimer -= Time.deltaTime;
                if (spinTimer <= 0)
                {
                    spinCount = 0;
                }
            }

            if (spinCount >= 8)
            {
                PlayDizzyAnim();
            }
        }
	}

    public void PlayDizzyAnim()
    {
        // Restarts the animation only if it is not already playing, then zeroes the count,
        // restarts tweenToZero, stops spinning and re-enables it 2 s later through FinishDizzy,
        // which is invoked by its string name.
        if(this.spawnedAvatar.Mesh.CurrentAnimationName != "Selection_Dizzy")
            this.spawnedAvatar.Mesh.PlayAnim("Selection_Dizzy", true);

        spinCount = 0;
        tweenToZero.ResetToBeginning();
        tweenToZero.PlayForward();
        ToggleSpinScripts(false);
        Invoke("FinishDizzy", 2f);
    }

    public void UpdateCurrentSpinScripts(UI_SpinWithMouse[] inSpinArray)
    {
        // Replaces the list's contents with the array's entries, null entries included;
        // ToggleSpinScripts skips nulls.
        currentSpinScripts.Clear();

        for(int i = 0; i < inSpinArray.Length; i++)
        {
            currentSpinScripts.Add(inSpinArray[i]);
        }
    }

    void ToggleSpinScripts(bool inBool)
    {
        if (currentSpinScripts != null && currentSpinScripts.Count > 0)
        {
            for (int i = 0; i < currentSpinScripts.Count; i++)
            {
                if (currentSpinScripts[i] != null)
                {
                    currentSpinScripts[i].enabled = inBool;
                    if (inBool)
                    {
                        currentSpinScripts[i].speed = 1;
                    } else {
                        currentSpinScripts[i].speed = 0;
                    }
                }
            }
        }
    }

	void FinishDizzy()
    {
        ToggleSpinScripts(true);
	}

	public void AddToSpinCount()
    {
        // The first spin of a window starts the 4 second countdown that DizzyUpdate uses.
        if(spinCount == 0)
        {
            spinTimer = 4f;
        }
		spinCount++;
	}
}
