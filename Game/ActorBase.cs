/*
 * Manages one in-world character on top of ManagedBehaviour. It finds its ActorMesh and
 * Actor_Mover_World components on first use and creates its UI, loading spiral and pet node
 * transforms the same way. UpdateAvatarInfo swaps the ActorInfo and, when the new info has data,
 * runs UpdateAvatarInfoCoroutine. That coroutine rebuilds or retextures the mesh, then applies
 * colours, accessories and the icon, replays emotes, and wraps everything in switch FX when
 * needed. Actions and navigation are queued on the mover, and chat, emotes and host bubbles go
 * through ActorUI. MUpdate blends idle variations and keeps the pet node behind the actor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

[ManagedBehaviourManager("AvatarManager")]
public class ActorBase : ManagedBehaviour
{
	public bool usesActorUINamebar = true;

	[RootSelector( "Animator Bundle", "BundleIDChartData")]
	public string animatorBundleIDDefID;

	/// <summary>
	/// When set, MUpdate destroys this GameObject as soon as RealServerManager.RoomId no longer
	/// matches, so the actor does not outlive the room it was created in.
	/// </summary>
	public int? roomIDAtCreation;

	/// <summary>
	/// Unity stores a serialized enum field as its number, so saved data keeps its meaning if names
	/// are reordered but not if a value is changed.
	/// </summary>
	[Serializable]
	public enum ActorParentGroup
	{
		Actor 		= 0,
		Avatar 		= 15,
		AvatarLocal	= 20,
		Pet 		= 25,
		MiniGame 	= 30,
		NPC 		= 35
	}

	/// <summary>
	/// Copied into the mover once, when the Mover getter first finds the component.
	/// </summary>
	public ActorMoverNavType navType;
	public ActorParentGroup parentGroup;

	public bool loadAllAnimationGroups;

	public bool usesLoadingSpiral;
	/// <summary>
	/// In this class, usesActorUI gates all UI creation and teardown, usesSpawnFX forces the switch
	/// FX path in UpdateAvatarInfo, usesPets allows a pet to spawn, and hideAccessoriesOnLQ skips
	/// accessory loading on low-quality devices.
	/// </summary>
	public bool usesActorUI, usesSpawnFX, usesPets, usesPetLODs, usesMovementOffset, usesAccessoryLODs, hideAccessoriesOnLQ, usesAccessoryFX, usesJiggle, usesChatNodeX;
	/// <summary>
	/// Played only for the local actor, at the start of StartSwitchFX.
	/// </summary>
	public CoreAudioSource avatarSwitchSound;
	public GameObject fxSpawnPrefab;
	/// <summary>
	/// When null, both switch FX steps in UpdateAvatarInfoCoroutine are skipped even during a
	/// switch.
	/// </summary>
	public GameObject fxSwitchPrefab;

	/// <summary>
	/// Set by StartSwitchFX and polled by WaitForSwitchFX. The object is scheduled for destruction
	/// after its main duration, after which Unity's null check reports it as null and ends the
	/// wait.
	/// </summary>
	ParticleSystem _fxSwitchParticleObject;

	/// <summary>
	/// Read-only views of the three serialized quality holders. Texture quality drives pattern
	/// loading, shader quality drives BuildActor and SetShaderQuality, and mesh quality gates idle
	/// blending and the local FX updaters.
	/// </summary>
	public AssetQualityLevel ShaderQuality
	{
		get { return _shaderQuality.QualityLevel; }
	}

	[SerializeField]
	public DynamicAssetQualityLevel _shaderQuality = new DynamicAssetQualityLevel();

	public AssetQualityLevel TextureQuality
	{
		get { return _textureQuality.QualityLevel; }
	}

	[SerializeField]
	DynamicAssetQualityLevel _textureQuality = new DynamicAssetQualityLevel();

	public AssetQualityLevel MeshQuality
	{
		get { return _meshQuality.QualityLevel; }
	}

	[SerializeField]
	DynamicAssetQualityLevel _meshQuality = new DynamicAssetQualityLevel();

	/// <summary>
	/// Assigning this directly skips the RegisterActor/UnregisterActor pairing that
	/// UpdateAvatarInfo and UpdateAvatarInfoCoroutine maintain.
	/// </summary>
	public ActorInfo info
	{
		get;
		set;
	}

	/// <summary>
	/// These are 'as' casts, so each is null when info is null or is a different ActorInfo subtype.
	/// </summary>
	public AvatarInfo avatarInfo
	{
		get { return info as AvatarInfo; }
	}

	public PetInfo petInfo
	{
		get { return info as PetInfo; }
	}

	/// <summary>
	/// Dereferences info directly, so info must be set before this is read.
	/// </summary>
	public UserInfo userInfo
	{
		get { return info.userInfo; }
	}

	protected ActorMesh _mesh;
	/// <summary>
	/// Cached after the first successful lookup. The 'this != null' test uses Unity's lifetime
	/// check, so a destroyed actor returns whatever is cached instead of querying components.
	/// </summary>
	public ActorMesh Mesh
	{
		get
		{
			if( _mesh == null && this != null && (gameObject != null) )
			{
				_mesh = gameObject.GetComponent<ActorMesh>();
			}
			return _mesh;
		}
	}

	protected Actor_Mover_World _mover;
	/// <summary>
	/// navType is pushed only on the first successful lookup. Changing navType later does not reach
	/// a mover that is already cached.
	/// </summary>
	public Actor_Mover_World Mover
	{
		get
		{
			if( _mover == null && this != null )
			{
				_mover = GetComponent<Actor_Mover_World>();
				if( _mover )
				{
					_mover.NavType = navType;
				}
			}
			return _mover;
		}
	}

	protected UI_Actor _actorUI;
	/// <summary>
	/// Creates the UI on first access, parented under the shared UI canvas rather than under this
	/// actor. When a check fails, it returns null without caching anything, so a later access tries
	/// again.
	/// </summary>
	public UI_Actor ActorUI
	{
		get
		{
			if(!usesActorUI)
				return null;

			if (this == null || gameObject == null || AJPWWindowManager.instance == null || UI_Actor_Canvas.instance == null)
			{
				return null;
			}

			if (_actorUI == null)
			{
				GameObject objectUIActor = (GameObject)SharedUtils.Instance(AJPWWindowManager.instance.uiActorPrefab);
				if (objectUIActor == null)
				{
					return null;
				}
				// Passing false keeps the prefab's local layout instead of preserving its world
				// position under the canvas.
				objectUIActor.transform.SetParent(UI_Actor_Canvas.instance.transform, false);
				_actorUI = objectUIActor.GetComponent<UI_Actor>();

				_actorUI.InitWithActor(this);
			}
			return _actorUI;
		}
	}

	protected UI_Actor_LoadingSpiral _actorUILoadingSpiral;
	/// <summary>
	/// Created only while UI_HUD.instance exists. It is parented to the actor, shrunk to 0.002 of
	/// unit scale and centred on the actor's origin.
	/// </summary>
	public UI_Actor_LoadingSpiral ActorUILoadingSpiral
	{
		get
		{
			if( _actorUILoadingSpiral == null && UI_HUD.instance != null )
			{
				GameObject newUI  = (GameObject)SharedUtils.Instance(AJPWWindowManager.instance.uiActorLoadingPrefab);
				_actorUILoadingSpiral = newUI.GetComponent<UI_Actor_LoadingSpiral>();
				_actorUILoadingSpiral.gameObject.transform.parent = gameObject.transform;
				_actorUILoadingSpiral.gameObject.transform.localScale = CoreSharedUtils.One * .002f;
				_actorUILoadingSpiral.gameObject.transform.localPosition = CoreSharedUtils.Zero;
				_actorUILoadingSpiral.gameObject.transform.localRotation = CoreSharedUtils.Identity;
			}
			return _actorUILoadingSpiral;
		}
	}

	/// <summary>
	/// Acts only on a spiral that ActorUILoadingSpiral has already created; calling this never
	/// creates one.
	/// </summary>
	public void SetLoadingSpiralActive( bool inBool )
	{
		if( usesLoadingSpiral && _actorUILoadingSpiral != null )
		{
			ActorUILoadingSpiral.SetLoadingSpiralActive( inBool );
		}
	}

	Transform[] _petNodes;
	/// <summary>
	/// Holds a single node, one unit behind the parent on local -Z and offset sideways by
	/// Random.value in [0,1], so different actors' pets do not line up exactly.
	/// </summary>
	public Transform[] PetNodes
	{
		get
		{
			if( _petNodes == null )
			{
				_petNodes = new Transform[1];
				_petNodes[0] = new GameObject("PetNode").transform;
				_petNodes[0].SetParent( PetNodeParent, false );
				_petNodes[0].localPosition = new Vector3( UnityEngine.Random.value, 0, -1.0f );
			}
			return _petNodes;
		}
	}

	Transform _petNodeParent;
	/// <summary>
	/// Sits at the actor's origin. MUpdate turns it so the pet node swings around the actor.
	/// </summary>
	public Transform PetNodeParent
	{
		get
		{
			if( _petNodeParent == null )
			{
				_petNodeParent = new GameObject("PetNodeParent").transform;
				_petNodeParent.SetParent( transform, false );
				_petNodeParent.localPosition = new Vector3( 0, 0, 0 );
			}
			return _petNodeParent;
		}
	}

	/// <summary>
	/// Target local yaw for PetNodeParent, approached gradually in MUpdate.
	/// </summary>
	[NonSerialized]
	public float petNodeRotDest;

	/// <summary>
	/// Filled near the end of UpdateAvatarInfoCoroutine. It is null while loading and stays null
	/// when the AvatarDef has no matching ImageDef.
	/// </summary>
	Texture2D _avatarIcon;
	public Texture2D AvatarIcon
	{
		get
		{
			return _avatarIcon;
		}
	}

	AvatarActionDef _currentActionDef;

	public AvatarActionDef CurrentActionDef
	{
		get{ return _currentActionDef; }
		private set{ _currentActionDef = value; }
	}

	/// <summary>
	/// Set in ShowAction when the local actor starts suit audio for a dance.
	/// </summary>
	protected bool _resetMusicOnFinishAction;
	
	/// <summary>
	/// _idleTimer counts up to 2 seconds between new idle picks, _destIdleType is the picked target
	/// and _currentIdleType moves toward it at 0.75 per second.
	/// </summary>
	float _idleTimer;
	float _currentIdleType;
	float _destIdleType;

	string _username;

	Coroutine _waitForNavigationQueueAndShowActionRoutine;

	/// <summary>
	/// When non-null, replaces info.EquippedAccessories as the list
	/// UpdateAccessoriesFromInfoCoroutine attaches.
	/// </summary>
	public List<ClothingInfo> overrideAccessories;

	[NonSerialized]
	public bool isInNoSwitchTrigger;

	/// <summary>
	/// Decided purely by runtime type.
	/// </summary>
	public bool IsLocal
	{
		get
		{
			return this is Avatar_Local;
		}
	}

	/// <summary>
	/// Set by UpdatePetFromInfo and cleared by DestroyActivePet.
	/// </summary>
	public Actor_Pet ActivePet
	{
		get;
		private set;
	}

	public bool preloadActorUI = true;

	/// <summary>
	/// Reading ActorUI here forces the UI to be created at start instead of when the first bubble
	/// is shown.
	/// </summary>
	public override void MStart()
	{
		if(usesActorUI && preloadActorUI)
		{
			_actorUI = ActorUI;
		}
	}

	/// <summary>
	/// The info must drop its reference to this dying actor, and the pet must go with its owner.
	/// The UI lives under the canvas, not under this object, so it has to be destroyed explicitly.
	/// </summary>
	public override void MOnDestroy()
	{
		if(info != null)
		{
			info.UnregisterActor( this );
		}

		if( ActivePet != null )
		{
			DestroyActivePet();
		}

		if(usesActorUI && _actorUI != null)
		{
			Destroy(_actorUI.gameObject);
		}
	}

	/// <summary>
	/// Does not play anything immediately; it queues an AvatarUpdateNode on the mover. An explicit
	/// rotation wins. Otherwise rotateTowardCamera uses rotateDegrees, and if neither applies the
	/// current yaw is truncated, for example 123.7 becomes 123. While the mover is sliding, the
	/// node type is ActionSlide.
	/// </summary>
	public virtual void Action( AvatarActionDef inAction, Vector3? inPositionOverride = null, float? inRotationOverride = null )
	{
		if(inAction == null)
			return;

		int eulerRotation = (int)transform.eulerAngles.y;
		bool rotateTowardForward = (inRotationOverride == null && inAction.rotateTowardCamera == true);

		if(inRotationOverride != null)
		{
			eulerRotation = (int)inRotationOverride;
		}
		else if(rotateTowardForward == true)
		{
			eulerRotation = (int)inAction.rotateDegrees;
		}

		AddAvatarUpdateNode(new AvatarUpdateNode()
		{
			pos = inPositionOverride == null ? CachedTrans.position : (Vector3)inPositionOverride,
			rot = eulerRotation,
			rotateForward = rotateTowardForward,
			updateType = Mover.State == ActorMoverState.Slide || Mover.State == ActorMoverState.SlideTransition ? AvatarUpdateType.ActionSlide : AvatarUpdateType.Action,
			actionDefID = inAction.defID
		});
	}

	/// <summary>
	/// With an accessory set equipped, two specific action IDs can be swapped for a set-defined
	/// action. The def ID is the second '&amp;'-separated field of specialPropertyRef, so a ref of
	/// "a&amp;42" plays def "42". A ref without '&amp;' would throw on danceSplit[1] or
	/// jumpSplit[1].
	/// </summary>
	public void ShowAction( AvatarActionDef inAction, float? inRotationOverride = null  )
	{
		if( Mesh.ActiveAccessorySetDef != null )
		{
			if( inAction.defID == "1858" && Mesh.ActiveAccessorySetDef.specialPropertyType == SpecialPropertyType.Dance )
			{
				// Suit audio starts only for the local actor, and the flag is set only when it
				// actually started.
				if(IsLocal == true)
				{
					if (SuitAudioPlayer.StartSuitAudio(Mesh.ActiveAccessorySetDef.defID))
					{
						_resetMusicOnFinishAction = true;
					}
				}

				string[] danceSplit = Mesh.ActiveAccessorySetDef.specialPropertyRef.Split('&');
				inAction = ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID(danceSplit[1]);
			}

			if(inAction.defID == "1856" && Mesh.ActiveAccessorySetDef.specialPropertyType == SpecialPropertyType.Jump )
			{
				string[] jumpSplit = Mesh.ActiveAccessorySetDef.specialPropertyRef.Split('&');
				inAction = ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID(jumpSplit[1]);
			}
		}

		PlayAnim(inAction.animationName);
	}

	/// <summary>
	/// Overridable entry point. The base version just forwards to ShowChat.
	/// </summary>
	public virtual void Chat( string inChatString, ChatType inChatType )
	{
		ShowChat( inChatString, inChatType);
	}

	public void ShowChat( string inChatString, ChatType inChatType )
	{
		if( ActorUI != null )
		{
			ActorUI.ShowChat(inChatString, null);
		}
	}


	public virtual void ShowHostPVP( MiniGameDef inDef )
	{
		if( ActorUI != null )
		{
			ActorUI.ShowHostPVPBubble( inDef );
		}
	}

	public virtual void HideHostPVP()
	{
		if( ActorUI != null )
		{
			ActorUI.HideHostPVPBubble();
		}
	}

	public virtual void ShowHostTrade( TradeItem inTradeItem, PurchasedItemInfo inItemInfo )
	{
		if( ActorUI != null )
		{
			ActorUI.ShowHostTradeBubble( inTradeItem, inItemInfo );
		}
	}

	public virtual void HideHostTrade()
	{
		if( ActorUI != null )
		{
			ActorUI.HideHostTradeBubble();
		}
	}

	public virtual void Emote( AvatarEmoteDef inEmote, string inOptionalData = null)
	{
		ShowEmote( inEmote, inOptionalData);
	}

	public void ShowEmote( AvatarEmoteDef inEmote, string inOptionalData = null)
	{
		if( ActorUI != null )
		{
			ActorUI.ShowEmote( inEmote, inOptionalData );
		}
	}

	public void HideChat()
	{
		if( ActorUI != null )
		{
			ActorUI.HideChatBubble();
		}
	}

	/// <summary>
	/// HideEmoteBubble is a coroutine. It runs on GCR.instance, so it keeps going even if this
	/// actor is disabled or destroyed.
	/// </summary>
	public void HideEmote()
	{
		if( ActorUI != null )
		{
			GCR.instance.StartCoroutine( ActorUI.HideEmoteBubble() );
		}
	}

	public void HidePersistentEmote()
	{
		if( ActorUI != null )
		{
			ActorUI.HidePersistentEmote();
		}
	}

	/// <summary>
	/// Stops any navigation in progress first, then plays the animation on the mesh.
	/// </summary>
	public void PlayAnim( string inAnimationName, bool inOneShot = false )
	{
		if( Mover != null )
		{
			Mover.NavigateStop();
		}

		if (Mesh == null)
		{
			Dbg.Report("Mesh is NULL");
		}
		Mesh.PlayAnim( inAnimationName, inOneShot );
	}
	
	InteractiveSlide _currentSlide;
	/// <summary>
	/// Undoes BeginSlide. The pet is told to finish too, and for the local actor the world-only
	/// camera and HUD colliders are restored.
	/// </summary>
	public void FinishSlide()
	{
		if( _currentSlide != null )
		{
			_currentSlide = null;
		}

		if( ActivePet != null )
		{
			ActivePet.FinishSlide();
		}

		if(IsLocal)
		{
			PlayerCamera.instance.ActivateOnlyWorldVirtualCamera();

			if(UI_HUD.instance!=null)
			{
				UI_HUD.instance.ToggleBoxColliders(true);
			}
		}
	}

	InteractiveTeleporter _currentTeleporter;
	/// <summary>
	/// Undoes BeginTeleporter in the same way as FinishSlide, but leaves the camera alone.
	/// </summary>
	public void FinishTeleporter()
	{
		if( _currentTeleporter != null )
		{
			_currentTeleporter = null;
		}
		
		if( ActivePet != null )
		{
			ActivePet.FinishTeleporter();
		}
		
		if(IsLocal)
		{
			if(UI_HUD.instance!=null)
			{
				UI_HUD.instance.ToggleBoxColliders(true);
			}
		}
	}

	/// <summary>
	/// Ignored while sliding or while a teleporter is active, so only one teleport runs until
	/// FinishTeleporter clears _currentTeleporter. For avatars, the pet follows through the same
	/// teleporter ID.
	/// </summary>
	public void BeginTeleporter( string inTeleporterID )
	{
		if( Mover.State == ActorMoverState.Slide || Mover.State == ActorMoverState.SlideTransition || _currentTeleporter != null )
		{
			return;
		}

		_currentTeleporter = InteractiveTeleporter.GetRegisteredTeleporterWithName( inTeleporterID );
		_currentTeleporter.StartTeleporter( this );

		if(IsLocal)
		{
			if( info.hostPvpDef != null )
			{
				ActorUI.CloseHostPVP();
			}

			if(UI_HUD.instance != null)
			{
				UI_HUD.instance.ToggleBoxColliders(false);
			}
		}

		if( avatarInfo != null )
		{
			if( ActivePet != null )
			{
				ActivePet.BeginTeleporter( inTeleporterID );
			}
		}
	}

	/// <summary>
	/// Has the same guards as BeginTeleporter plus a missing-mover check. An unknown slide name
	/// leaves _currentSlide null, so a later call can try again.
	/// </summary>
	public void BeginSlide( string inSlideID )
	{
		if( Mover == null || Mover.State == ActorMoverState.Slide || Mover.State == ActorMoverState.SlideTransition || _currentSlide != null  )
		{
			return;
		}

		_currentSlide = InteractiveSlide.GetRegisteredSlideWithName( inSlideID );
		if( _currentSlide == null )
		{
			return;
		}
		_currentSlide.StartSlide( this );

		if( IsLocal )
		{
			if( info != null && info.hostPvpDef != null )
			{
				ActorUI.CloseHostPVP();
			}

			if(UI_HUD.instance != null)
			{
				UI_HUD.instance.ToggleBoxColliders(false, true);
			}
		}
		
		if( avatarInfo != null )
		{
			if( ActivePet != null )
			{
				ActivePet.BeginSlide( inSlideID );
			}
		}
		
	}

	/// <summary>
	/// These forward to the mover and need it to exist.
	/// </summary>
	public virtual void DetachFromAnimatedTransform()
	{
		Mover.DetachFromAnimatedTransform();
	}
	
	public virtual void NavigateToPos( Vector3 inPos, float? inRotation = null )
	{
		Mover.NavigateToPos( inPos, inRotation );
	}

	public virtual void AddAvatarUpdateNode( AvatarUpdateNode inNode )
	{
		Mover.AddAvatarUpdateNode( inNode );
	}

	/// <summary>
	/// Does nothing until the mesh has finished building. After that it checks the room, blends
	/// idle variants and steers the pet node.
	/// </summary>
	public override void MUpdate()
	{
		if (Mesh != null && !Mesh.finishedBuilding)
		{
			return;
		}

		if( roomIDAtCreation != null && roomIDAtCreation != RealServerManager.RoomId)
		{
			Destroy(gameObject);
			return;
		}

		// Every 2 seconds a new idle target is drawn from choices. The table holds 0 five times, 1
		// four times and 2, 3 and 4 twice each; scaled by 0.25 this gives target 0 with chance
		// 5/15 and 1.0 with chance 2/15. At 0.75 per second, going from 0 to 1 takes about 1.33 s,
		// inside one pick interval.
		if ( MeshQuality >= AssetQualityLevel.Medium && Mesh.IsMovementAnimation )
		{
			_idleTimer += Time.deltaTime;
			if( _idleTimer >= 2 )
			{
				_idleTimer = 0;
				int[] choices = new int[]{0,0,0,0,0,1,1,1,1,2,2,3,3,4,4};
				_destIdleType = choices[UnityEngine.Random.Range(0,choices.Length)] * .25f;
			}
			if( _currentIdleType < _destIdleType )
			{
				_currentIdleType += .75f * Time.deltaTime;
				if( _currentIdleType > _destIdleType )
				{
					_currentIdleType = _destIdleType;
				}
				Mesh.SetAnimationFloat( ActorMesh.AnimationIDIdleType, _currentIdleType );
			}
			else if( _currentIdleType > _destIdleType )
			{
				_currentIdleType -= .75f * Time.deltaTime;
				if( _currentIdleType < _destIdleType )
				{
					_currentIdleType = _destIdleType;
				}
				Mesh.SetAnimationFloat( ActorMesh.AnimationIDIdleType, _currentIdleType );
			}
		}

		// If the parent's world yaw drifts above 285 or below 75, it is briefly snapped to 275 or
		// 85 so the matching local yaw can be read into petNodeRotDest, and then the local
		// rotation is restored. Only the target changes. For example, with the actor at yaw 90 and
		// a world limit of 275, the local target is 185.
		if( _petNodeParent != null )
		{
			if( _petNodeParent.transform.eulerAngles.y > 285 || _petNodeParent.transform.eulerAngles.y < 75 )
			{
				Quaternion cachedRotation = _petNodeParent.localRotation;
				if( _petNodeParent.transform.eulerAngles.y > 275 )
				{
					_petNodeParent.rotation = Quaternion.Euler( new Vector3( 0, 275, 0 ) );
				}
				else
				{
					_petNodeParent.rotation = Quaternion.Euler( new Vector3( 0, 85, 0 ) );

				}
				petNodeRotDest = _petNodeParent.localEulerAngles.y;
				_petNodeParent.localRotation = cachedRotation;
			}

			Quaternion petNodeRot = Quaternion.Euler( new Vector3( 0, petNodeRotDest, 0 ) );
			// The lerp factor deltaTime*2 closes about 3% of the remaining angle per frame at 60
			// fps, which gives an easing approach.
			_petNodeParent.localRotation = Quaternion.Lerp( _petNodeParent.localRotation, petNodeRot, Time.deltaTime * 2.0f );
		}
	}

	IEnumerator UpdatePetLOD()
	{
		while( true )
		{
			if( ActivePet != null && ActivePet.Mesh != null && ( Mesh.currentLODDistance == ActorMeshLODDistance.Medium || Mesh.currentLODDistance == ActorMeshLODDistance.Far ) )
			{
				ActivePet.gameObject.SetActive( false );
			}
			if( ActivePet != null && ActivePet.Mesh != null && Mesh.currentLODDistance == ActorMeshLODDistance.Close )
			{
				ActivePet.gameObject.SetActive( true );
			}
			
			yield return null;
		}
	}

	/// <summary>
	/// Fills body colour slots 0 to 3 and the eye and pattern textures with random defs, then
	/// starts the loads that apply the textures.
	/// </summary>
	public void SetRandomLook()
	{
		Mesh.SetBodyColor( 0, ChartDataObject< ColorDef, ColorChartData >.GetRandomDef() );
		Mesh.SetBodyColor( 1, ChartDataObject< ColorDef, ColorChartData >.GetRandomDef() );
		Mesh.SetBodyColor( 2, ChartDataObject< ColorDef, ColorChartData >.GetRandomDef() );
		Mesh.SetBodyColor( 3, ChartDataObject< ColorDef, ColorChartData >.GetRandomDef() );
		Mesh.SetEyeTexture( ChartDataObject< AvatarEyeDef, AvatarEyeChartData >.GetRandomDef().bundleID );
		Mesh.SetBodyPatternTexture( ChartDataObject< AvatarPatternDef, AvatarPatternChartData >.GetRandomDef().bundleID );
		
		GCR.instance.StartCoroutine( Mesh.LoadAndApplyEye() );
		GCR.instance.StartCoroutine( Mesh.LoadAndApplyBodyPatternTexture( TextureQuality ) );
	}

	/// <summary>
	/// Runs colours, then pattern, then eyes.
	/// </summary>
	public virtual void UpdateAppearanceFromInfo()
	{
		UpdateColorsFromInfo ();
		UpdatePatternFromInfo ();
		UpdateEyesFromInfo ();
	}
	/// <summary>
	/// Slots map as 0 body1, 1 body2, 2 pattern and 3 eyes. Any missing def falls back to one fixed
	/// colour def.
	/// </summary>
	public virtual void UpdateColorsFromInfo()
	{
		ColorDef colorBody01Def = ChartDataObject< ColorDef, ColorChartData >.GetDefWithDefID( info.colorBody1DefID );
		ColorDef colorBody02Def = ChartDataObject< ColorDef, ColorChartData >.GetDefWithDefID( info.colorBody2DefID );
		ColorDef colorEyesDef = ChartDataObject< ColorDef, ColorChartData >.GetDefWithDefID( info.colorEyeDefID );
		ColorDef colorPatternDef = ChartDataObject< ColorDef, ColorChartData >.GetDefWithDefID( info.colorPatternDefID );
		ColorDef defaultWhiteColorDef = ChartDataObject< ColorDef, ColorChartData >.GetDefWithDefID( "2965" );
		
		Mesh.SetBodyColor( 0, colorBody01Def == null ? defaultWhiteColorDef : colorBody01Def ) ;
		Mesh.SetBodyColor( 1, colorBody02Def == null ? defaultWhiteColorDef : colorBody02Def ) ;
		Mesh.SetBodyColor( 2, colorPatternDef == null ? defaultWhiteColorDef : colorPatternDef ) ;
		Mesh.SetBodyColor( 3, colorEyesDef == null ? defaultWhiteColorDef : colorEyesDef ) ;
	}
	/// <summary>
	/// Pets take their eyes as a mesh. Other actors take an eye texture plus the eyelash flag. Both
	/// fall back to one fixed eye def when the ID is not found.
	/// </summary>
	public virtual void UpdateEyesFromInfo()
	{
		if( petInfo != null )
		{
			AvatarEyeDef pEyeDef = ChartDataObject< AvatarEyeDef, AvatarEyeChartData >.GetDefWithDefID( info.eyeDefID );
			
			if( pEyeDef == null )
			{
				pEyeDef = ChartDataObject< AvatarEyeDef, AvatarEyeChartData >.GetDefWithDefID( "2956" );
			}
			
			Mesh.SetEyeMesh( pEyeDef.bundleID );
		}
		else
		{
			AvatarEyeDef eyeDef = ChartDataObject< AvatarEyeDef, AvatarEyeChartData >.GetDefWithDefID( info.eyeDefID );
			if( eyeDef == null )
			{
				eyeDef = ChartDataObject< AvatarEyeDef, AvatarEyeChartData >.GetDefWithDefID( "2956" );
			}
			Mesh.SetEyeTexture( eyeDef.bundleID );
			Mesh.SetEyeLash( info.hasEyelashes );
		}
		
		GCR.instance.StartCoroutine( Mesh.LoadAndApplyEye() );
	}
	/// <summary>
	/// An unknown pattern ID falls back to one fixed pattern def before its texture is loaded.
	/// </summary>
	public virtual void UpdatePatternFromInfo ()
	{
		AvatarPatternDef patternDef = ChartDataObject< AvatarPatternDef, AvatarPatternChartData >.GetDefWithDefID( info.patternDefID );
		if( patternDef == null )
		{
			patternDef = ChartDataObject< AvatarPatternDef, AvatarPatternChartData >.GetDefWithDefID( "1990" );
		}
		Mesh.SetBodyPatternTexture( patternDef.bundleID );
		GCR.instance.StartCoroutine( Mesh.LoadAndApplyBodyPatternTexture( TextureQuality ) );
	}

	/// <summary>
	/// Puts the mover in Initializing. If the inventory ID changes, for example 5 to 7, it switches
	/// to Switch and switch FX are requested. Passing null leaves the actor with no info. Info
	/// without HasData is stored but nothing loads.
	/// </summary>
	public virtual void UpdateAvatarInfo( ActorInfo inInfo, Action<ActorInfo> callback = null )
	{
		bool needsFXToPlay = false;
		if (Mover != null)
		{
			Mover.State = ActorMoverState.Initializing;
		}
		if (Mesh != null)
		{
			Mesh.IsMovementAnimation = true;
		}
		if( info != null && inInfo != null && info.invId != inInfo.invId )
		{
			Mover.State = ActorMoverState.Switch;
			needsFXToPlay = true;
		}
		
		if( info != null )
		{
			info.UnregisterActor( this );
			
		}

		if( usesSpawnFX )
		{
			needsFXToPlay = true;
		}

		info = inInfo;
		if (info == null)
		{
			return;
		}

		if( info.HasData )
		{
			GCR.instance.StartCoroutine( UpdateAvatarInfoCoroutine(needsFXToPlay, callback) );
		}
	}
	
	/// <summary>
	/// Each yield gives the actor or mesh a chance to be destroyed, so the null checks repeat after
	/// every wait. 'this == null' is Unity's destroyed check. The callback runs only if every step
	/// succeeds.
	/// </summary>
	protected IEnumerator UpdateAvatarInfoCoroutine( bool inSwitch = false, Action<ActorInfo> callback = null )
	{
		if ( this == null )
		{
			Dbg.Report ("ActorBase is NULL!");
			yield break;
		}

		if( info == null )
		{
			yield break;
		}

		if( Mesh == null )
		{
			Dbg.Report("Mesh is NULL!");
			yield break;
		}

		info.RegisterActor( this );
		
		// The input blocker is opened only for a local switch and only when it is not already
		// opening. It is closed again near the end.
		AJPWWindow blockerWindow = AJPWWindowManager.GetWindow("UI_Window_InputBlocker");
		if (IsLocal && inSwitch == true && blockerWindow != null && blockerWindow.IsOpen == false && blockerWindow.IsOpening == false)
		{
			blockerWindow.Open(true);
		}

		// Each info update destroys the old pet and spawns a new one if pets are enabled and the
		// user has a current pet.
		if (avatarInfo != null)
		{
			if( ActivePet != null )
			{
				DestroyActivePet();
			}
			if( usesPets && userInfo != null && userInfo.CurrentPetInfo != null )
			{
				UpdatePetFromInfo();
			}
		}

		if( inSwitch && fxSwitchPrefab != null )
		{
			yield return StartCoroutine( StartSwitchFX() );
		}

		if( info == null )
		{
			Dbg.Report("info is NULL");
			yield break;
		}

		AvatarDef adef = info.Def;
		if( Mesh == null )
		{
			Dbg.Report("Mesh is NULL!");
			yield break;
		}
		
		// A different AvatarDef needs a full mesh rebuild. Otherwise only the eye and pattern
		// textures are reloaded.
		bool fullLoad = Mesh.AvatarDef != adef;

		#region non-app update options
		AvatarPatternDef patternDef = string.IsNullOrEmpty(info.patternDefID) ? ChartDataObject<AvatarPatternDef, AvatarPatternChartData>.GetDefWithDefID( "1990" ) : ChartDataObject< AvatarPatternDef, AvatarPatternChartData >.GetDefWithDefID( info.patternDefID );
		if(patternDef == null)
		{
			patternDef = ChartDataObject< AvatarPatternDef, AvatarPatternChartData >.GetDefWithDefID( "1990" );
		}
		
		if( patternDef == null )
		{
			if(Mesh.AvatarDef != null)
			{
				Dbg.Report("AvatarPatternDef (1990) is NULL for avatar: " + Mesh.AvatarDef.defName);
			}
		}
		else
		{
			Mesh.SetBodyPatternTexture( patternDef.bundleID );
		}
		
		if( petInfo != null )
		{
			AvatarEyeDef pEyeDef = ChartDataObject< AvatarEyeDef, AvatarEyeChartData >.GetDefWithDefID( info.eyeDefID );
			
			if( pEyeDef == null )
			{
				pEyeDef = ChartDataObject< AvatarEyeDef, AvatarEyeChartData >.GetDefWithDefID( "2956" );
			}
			
			if( pEyeDef != null )
			{
				Mesh.SetEyeMesh( pEyeDef.bundleID );
			}
		}
		else
		{
			AvatarEyeDef eyeDef = ChartDataObject< AvatarEyeDef, AvatarEyeChartData >.GetDefWithDefID( info.eyeDefID );
			
			if( eyeDef == null )
			{
				eyeDef = ChartDataObject< AvatarEyeDef, AvatarEyeChartData >.GetDefWithDefID( "2956" );
			}
			
			if( eyeDef == null )
			{
				if(Mesh.AvatarDef != null)
				{
					Dbg.Report("AvatarEyeDef (2956) is NULL for avatar: " + Mesh.AvatarDef.defName);
				}
			}
			else
			{			
				Mesh.SetEyeTexture( eyeDef.bundleID );
			}
			
			Mesh.SetEyeLash( info.hasEyelashes );
		}
		#endregion

		// Reset runs before loading and Init runs after it. Both are subclass hooks.
		Reset();

		if( fullLoad )
		{
			#region clear current avatar mesh
			Mesh.SetAvatarDef( adef );

			//need to clear out everything we have loaded
			Mesh.ClearAll();

			SetLoadingSpiralActive( true );
			
			yield return GCR.instance.StartCoroutine( Mesh.BuildActor( TextureQuality, ShaderQuality ) );
            
			if(this)
				SetLoadingSpiralActive( false );
			else if( _actorUILoadingSpiral != null )
				Destroy(_actorUILoadingSpiral.gameObject);
			#endregion
		}
		else
		{
			#region not a deep load, so just load up the textures
			if( Mesh == null )
			{
				Dbg.Report("Error: Mesh is NULL!");
				yield break;
			}
			yield return GCR.instance.StartCoroutine( Mesh.LoadAndApplyEye() );

			if (Mesh == null)
			{
				Dbg.Report("Error: Mesh is NULL!");
				yield break;
			}
			yield return GCR.instance.StartCoroutine( Mesh.LoadAndApplyBodyPatternTexture( TextureQuality ) );
			#endregion
		}

		if( Mover != null )
		{
			Mover.ResetGround();
		}

		if(this == null)
		{
			yield break;
		}

		if( Mesh == null )
		{
			Dbg.Report("Error: Mesh is NULL!");
			yield break;
		}

		#region app applyable
		UpdateColorsFromInfo();

		// Network avatars hand accessory loading to the AvatarManager queue instead of waiting for
		// it here, so their coroutine carries on at once.
		if(!hideAccessoriesOnLQ || CorePlatformManager.DeviceQuality > DeviceQuality.Low)
		{
			if (!(this is Avatar_Network))
			{
				yield return GCR.instance.StartCoroutine (UpdateAccessoriesFromInfoCoroutine ());
			} else {
				SingletonManagerBase<AvatarManager>.instance.QueueAccessoryInfoUpdateWithAvatarObject (this.gameObject);
			}
		}
		#endregion

		if( Mover != null )
		{
			Mover.ResetGround();
		}

		if( Mesh == null )
		{
			Dbg.Report("Error: Actor is NULL!");
			yield break;
		}

		#region get avatar icon
		Mesh.SetShaderQuality( ShaderQuality );

		// Cleared first, so readers see no icon rather than the previous avatar's icon while the
		// new one loads.
		_avatarIcon = null;

		ImageDef imageDef = ChartDataObject< ImageDef, ImageChartData >.GetDefWithDefID( adef.iconDefID );
		if( imageDef != null )
		{
			ObjectCacheManager.instance.ClearCachedObject( gameObject );
			yield return GCR.instance.StartCoroutine( ObjectCacheManager.instance.GetCachedObject ( imageDef.bundleID, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, delegate (Texture2D loadedTexture){
				_avatarIcon = loadedTexture;
			} ) );
		}
		#endregion

		if( Mesh == null )
		{
			Dbg.Report("Error: Mesh is NULL!");
			yield break;
		}

		if( Mesh.AvatarDef == null )
		{
			Dbg.Report("Error: Mesh.AvatarDef is NULL!");
			yield break;
		}
		
		// Emote and host-PVP bubbles are rebuilt from info for local and network avatars.
		if(this is Avatar_Local || this is Avatar_Network)
		{
			if( info != null)
			{
				if( info.persistentEmote != null )
				{
					ShowEmote( info.persistentEmote, info.persistentEmoteData );
				}
				if( info.activeEmote != null )
				{
					ShowEmote( info.activeEmote );
				}
				if( info.hostPvpDef != null )
				{
					ShowHostPVP( info.hostPvpDef );
				}
			}
		}

		if( inSwitch && fxSwitchPrefab != null )
		{
			yield return StartCoroutine( WaitForSwitchFX() );
		}

		// Ends the Initializing or Switch state set in UpdateAvatarInfo.
		if( Mover != null )
		{
			Mover.State = ActorMoverState.MoveInWorld;
		}

		if (IsLocal && inSwitch == true && blockerWindow != null)
		{
			blockerWindow.Close(true);
		}

		Init();

		Mesh.ActorMesh_FootFX = null;

		if(IsLocal && CorePlatformManager.DeviceQuality >= DeviceQuality.High && MeshQuality >= AssetQualityLevel.High)
		{
			Mesh.ActorMesh_BodyFX.InitUpdater();
			Mesh.ActorMesh_FootFX.InitUpdater();
		}


		// Invoked last with the new info. An early yield break anywhere above skips it.
		if(callback != null)
		{
			callback.Invoke(info);
		}
		yield break;
	}

	protected virtual void Init()
	{}
	protected virtual void Reset()
	{}
	
	/// <summary>
	/// Ignored until the mesh has finished building. Before that, the build path in
	/// UpdateAvatarInfoCoroutine loads accessories itself.
	/// </summary>
	public virtual void UpdateAccessoriesFromInfo()
	{
		if( Mesh.finishedBuilding )
		{
			GCR.instance.StartCoroutine( UpdateAccessoriesFromInfoCoroutine() );
		}
	}

	/// <summary>
	/// Spawns the particle at OffsetBase, parented to the mesh and set to destroy itself after its
	/// duration. After 0.3 s it shrinks OffsetBase toward 0.01 over about 0.5 s. The light reaches
	/// white after 0.2 s because Color.Lerp clamps i/0.2 to 1.
	/// </summary>
	public IEnumerator StartSwitchFX()
	{
		if( fxSwitchPrefab == null )
		{
			yield break;
		}

		if(IsLocal)
		{
			CoreAudioManager.PlayUISound( avatarSwitchSound );
		}

		GameObject nSwitchFXObj = GameObject.Instantiate( fxSwitchPrefab, Mesh.OffsetBase.position, Quaternion.identity ) as GameObject;
		_fxSwitchParticleObject = nSwitchFXObj.GetComponent<ParticleSystem>();
		nSwitchFXObj.transform.parent = Mesh.transform;
		Destroy( _fxSwitchParticleObject.gameObject, _fxSwitchParticleObject.main.duration );
		
		yield return new WaitForSeconds( .3f );
		for (float i = 0; i <= .5f; i += Time.deltaTime)
		{
			Mesh.OffsetBase.localScale = Vector3.Lerp( Mesh.OffsetBase.localScale, Vector3.one * .01f, i / .5f );
			
			Mesh.SetAdditiveLightColor( Color.Lerp( Color.black, Color.white, i / .2f ) );
			
			yield return null;
		}
	}

	/// <summary>
	/// Waits until the particle passes 2.8 s of playback or is gone. Then it grows OffsetBase back
	/// to one within 0.5 s, since the clamp fixes t at 1 from then on, and fades the light to black
	/// over 1 s.
	/// </summary>
	public IEnumerator WaitForSwitchFX()
	{
		while( _fxSwitchParticleObject != null && _fxSwitchParticleObject.time <= 2.8f )
		{
			yield return null;
		}

		Vector3 destScale = Vector3.one;
		for (float i = 0; i <= 1; i += Time.deltaTime)
		{
			Mesh.OffsetBase.localScale = Vector3.Lerp( Mesh.OffsetBase.localScale, destScale, Mathf.Clamp01( i / .5f ) );

			Mesh.SetAdditiveLightColor( Color.Lerp( Color.white, Color.black, i / 1 ) );

			yield return null;
		}
	}

	public void ClearAllAccessories()
	{
		Mesh.ClearAccessories( ActorMeshAccessoryAttachPoint.All );
	}
	
	/// <summary>
	/// Returns whether a pet existed. Unity destroys the object later in the frame, but ActivePet
	/// reads null immediately.
	/// </summary>
	public bool DestroyActivePet()
	{
		if( ActivePet != null )
		{
			GameObject.Destroy( ActivePet.gameObject );

			ActivePet	= null;
			
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Ignores the message content and simply refreshes the pet's accessories.
	/// </summary>
	protected void OnPetClothingChangedList(XtMessage inMessage)
	{
		if(ActivePet == null)
			return;

		ActivePet.UpdateAccessoriesFromInfo ();
	}

	protected void UpdatePetFromInfo()
	{
		if( ActivePet != null )
		{
			DestroyActivePet();
		}

		AvatarInfo avatarInfo = info as AvatarInfo;
		if( avatarInfo == null )
		{
			return;
		}
		
		PetInfo pInfo = userInfo.CurrentPetInfo;
		if( pInfo == null )
		{
			return;
		}

		// The pet prefab ID depends only on whether this actor is local.
		string petPrefabID = IsLocal == true ? "37167" : "27873";
		// Yaw is 180 + uiDaisRotation + Random.Range(-25,25). The integer maximum is exclusive, so
		// the jitter runs from -25 to 24. For example, a dais rotation of 10 with jitter -5 gives
		// 185.
		ActivePet = AvatarManager.CreateAvatarNow( petPrefabID, pInfo, PetNodes[0].position, Quaternion.Euler(0,180.0f-(-1 * avatarInfo.Def.uiDaisRotation)+UnityEngine.Random.Range(-25,25),0), null ) as Actor_Pet;
		if( ActivePet == null )
		{
			return;
		}

		if(ActivePet.Mover != null)
		{
			ActivePet.Mover.ResetGround();
		}
		
		ActivePet.OwnerActor = this;
		ActivePet.gameObject.name = "(Pet of " + info.LocalizedName + ") " + pInfo.LocalizedName;
		// Perching is keyed by the owner's sfsUserId as a string.
		ActivePet.RegisterForPerch( userInfo.sfsUserId.ToString() );
	}

	/// <summary>
	/// finishedBuildingAccessories stays false while loading. It is set true at the end, or
	/// immediately when accessories are skipped on low-quality devices. Entries whose def is not an
	/// AvatarAccessoryDef are skipped, and each accessory finishes attaching before the next
	/// starts.
	/// </summary>
	public IEnumerator UpdateAccessoriesFromInfoCoroutine()
	{
		if(hideAccessoriesOnLQ && CorePlatformManager.DeviceQuality <= DeviceQuality.Low)
		{
			Mesh.finishedBuildingAccessories = true;

			yield break;
		}

		Mesh.finishedBuildingAccessories = false;
		Mesh.ClearAccessories( ActorMeshAccessoryAttachPoint.All );

		// With no override list, info must be set.
		List<ClothingInfo> accessories = overrideAccessories == null ? info.EquippedAccessories : overrideAccessories;

		if( accessories != null )
		{
			ActorMeshAttachedAccessory attached = null;
			for( int i = 0; i < accessories.Count; i++ )
			{
				ClothingInfo ci = accessories[i];
				AvatarAccessoryDef accDef = ( ci.def as AvatarAccessoryDef );
				if( accDef != null )
				{
					yield return GCR.instance.StartCoroutine( Mesh.AttachAccessoryWithInfo( ci, delegate(ActorMeshAttachedAccessory inAttached)
					                                                          {
						attached = inAttached;
						
					}, false ) );
				}
			}
			Mesh.UpdateAttachedAccessoriesForCurrentMesh();
		}

		Mesh.finishedBuildingAccessories = true;
		yield break;
	}
}
