/*
 * Draws and drives the on-screen overlay for one world actor: a name bar, a chat, thought, emote
 * or host-offer bubble, a loading spiral, a persistent emote model above the head, and an
 * edge-of-screen tag. InitWithActor binds the actor, hides every bubble, subscribes to network and
 * buddy messages keyed by that actor's id or name (pets excepted), then InitRoutine fills the name
 * bar once actor info exists. Each MUpdate counts down the bubble timer, moves the active UI to
 * the actor's projected screen position, fades the name bar by camera distance, and spins or
 * shrinks the persistent emote. Three enum-backed properties hold the bubble, name bar and
 * persistent emote state, and their setters toggle GameObjects on each transition, so Show and
 * Hide methods must go through them rather than the fields. MOnDestroy removes exactly the
 * listeners InitWithActor added, with the same keys.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using MiniGames.CottonCandy;

[ManagedBehaviourManager( "AJPWWindowManager" )]
public class UI_Actor : ManagedBehaviour, System.IComparable
{
	/// <summary>
	/// Set each MUpdate to the actor's world z; CompareTo orders instances by this value.
	/// </summary>
	public float sortID { get; private set; }

	/// <summary>
	/// Last anchored position written to the name bar panel; null until the first write, so the
	/// first UpdateNameBarPosition always writes.
	/// </summary>
	private Vector3? _lastNameBarPos;
	/// <summary>
	/// Squared camera-to-actor distance at the last alpha calculation; MUpdate recomputes the name
	/// bar alpha only when this changes.
	/// </summary>
	private float _lastNameBarSqrDistance;
	/// <summary>
	/// Alpha the name bar canvas group lerps toward each frame; 0 or 1 is snapped to directly on
	/// low-quality devices.
	/// </summary>
	private float _nameBarTargetAlpha;
	/// <summary>
	/// Countdown that throttles most of MUpdate on low-quality devices, reloaded from _updateTime.
	/// </summary>
	private float _updateTimer;

	public CoreAudioSource clickSound;

	private BubbleState _currentBubbleState;
	/// <summary>
	/// Seconds left before the bubble reverts through GetCurrentBubbleOffState; null means the
	/// bubble stays until another state is set.
	/// </summary>
	private float? _currentBubbleTimer;
	private NameBarState _currentNameBarState;
	private LoadingSpiralState _currentLoadingSpiralState;
	private PersistentEmoteState _currentPersistentEmoteState;

	private ActorBase _actor;
	private ActorMesh _actorMesh;
	/// <summary>
	/// True when this actor's user name equals the local user's; gates the pack-join listener and
	/// the local-player icon.
	/// </summary>
	private bool _isLocal;

	public RectTransform nameBarPanelTrans;
	public RectTransform nameBarTrans;
	public Image nameBarBG;
	public Image nameBarIcon;
	public Image nameBarIconBG;
	public UI_CrestImage nameBarCrest;
	public Image[] nameBarMemberSprites;
	public CanvasGroup nameBarCanvasGroup;
	public Text nameBarText;
	/// <summary>
	/// Candidate name bar backgrounds, picked by matching each sprite's name against
	/// NameBarDef.assetName.
	/// </summary>
	public Sprite[] namebars;
	public HorizontalLayoutGroup nameBarHorLayout;

	public RectTransform chatBubbleTrans;
	public Image chatBubbleBG;
	public Text chatBubbleChatText;
	public Text chatBubbleTitleText;
	public LayoutElement chatBubbleChatTextLayout;

	public RectTransform thoughtBubbleTrans;
	public Text thoughtBubbleChatText;

	public RectTransform emoteBubbleTrans;
	public Image emoteBubbleIcon;
	/// <summary>
	/// Emote shown in the bubble; cleared whenever the bubble leaves the Emote state, which
	/// LoadAndShowEmoteBubble checks after its load.
	/// </summary>
	private AvatarEmoteDef _currentEmoteBubbleDef;
	private AvatarEmoteDef _currentPersistentEmoteDef;
	/// <summary>
	/// Root of the instantiated persistent emote; destroyed when CurrentPersistentEmoteState leaves
	/// Active.
	/// </summary>
	private GameObject _currentPersistentEmoteObject;

	public RectTransform hostCloseButtonTrans;
	public RectTransform hostAcceptButtonTrans;
	public RawImage hostIcon;
	/// <summary>
	/// Must be set before the state becomes HostPVP, because that setter branch reads its
	/// localizedNameID.
	/// </summary>
	private MiniGameDef _currentHostPVPMiniGameDef;

	public Transform modelParent;
	private GameObject _tradeItemModel;
	/// <summary>
	/// Must be set before the state becomes HostTrade, because that setter branch reads its
	/// localizedNameID.
	/// </summary>
	private PurchasableDef _currentHostTradeItemDef;
	private TradeItem _currentHostTradeItem;
	public Sprite spriteTradeIcon;
	public UITexture tradeItemTextureTarget;
	public RawImage tradeItemImage;

	public Sprite spriteChatBubbleUsername;
	public Sprite spriteChatBubble;
	public Sprite spriteIsLocalPlayer;
	public Sprite spriteIsAJPremiumMember;

	public RectTransform rectOffscreenTag;
	public RawImage imageOffscreenTagAvatarIcon;
	public CanvasGroup canvasGroupOffscreenTag;

	[Header( "Level" )]
	public Text textLevel;
	public Image imageLevelProgress;
	public Image imageLevelBG;
	public Image imageLevelFG;
	public Color colorLevelBGisGuest;
	public Color colorLevelFGisGuest;
	public Color colorLevelTextisGuest;
	public Color colorLevelBGisBuddy;
	public Color colorLevelFGisBuddy;
	public Color colorLevelTextisBuddy;
	public Color colorLevelBGdefault;
	public Color colorLevelFGdefault;
	public Color colorLevelTextdefault;

	public RectTransform loadingSpiralTrans;

	private string _settingsBasedUsername;
	private NameBarDef _currentNameBarDef;
	private NameBarDef _selectedNameBarDef;
	/// <summary>
	/// Non-null while LoadAndShowPersistentEmote runs; ShowEmote rejects every persistent emote
	/// while it is set.
	/// </summary>
	private Coroutine _loadPersistentEmoteCoroutine;
	/// <summary>
	/// Lazily cached OffsetBase of the actor mesh, read through BaseNode.
	/// </summary>
	private Transform _baseNode;
	/// <summary>
	/// Last offscreen tag alpha, carried between frames so the tag fades in and out with a lerp.
	/// </summary>
	private float _offscreenLastAlpha;

	/// <summary>
	/// Seconds the name bar remains Selected; -1 means no countdown. SetNameBarSelected(true) loads
	/// _nameBarSelectedTime (2 s) and MUpdate deselects when it reaches zero.
	/// </summary>
	private float _nameBarSelectedTimer = -1f;
	private float _nameBarSelectedTime = 2f;

	[Header( "Namebar Tween Properties" )]
	public float namebarScaleTweenTime = 0.25f;
	public float namebarMinScale = 1f;
	public float namebarMaxScale = 1.5f;

	/// <summary>
	/// Smoothed extra inset of the offscreen tag from the screen edge; eases toward its target each
	/// frame and rests at 5.
	/// </summary>
	private float _offscreenLastEdgeBuffer = 5f;

	/// <summary>
	/// Chat through HostTradeChat all share chatBubbleTrans, Thought and Emote have their own
	/// transforms, and Off has none (see GetBubbleTransform).
	/// </summary>
	public enum BubbleState
	{
		Off,
		Chat,
		ChatEllipsis,
		Thought,
		Emote,
		HostPVP,
		HostPVPChat,
		HostTrade,
		HostTradeChat
	}

	private enum NameBarState
	{
		Off,
		Standard,
		Selected
	}

	/// <summary>
	/// Arguments are swapped before CompareTo, so a sort with this comparer puts the larger sortID
	/// first. Example: sortIDs 3 and 5 give CompareUIActor(a3, a5) = a5.CompareTo(a3) = 1, placing
	/// a3 after a5. Returns 1 when either side is null.
	/// </summary>
	public static int CompareUIActor( UI_Actor inActor1, UI_Actor inActor2 )
	{
		int result = 1;
		if( inActor1 != null && inActor2 != null )
		{
			result = inActor2.CompareTo( inActor1 );
		}
		return result;
	}

	/// <summary>
	/// Returns 1 for null or a non-UI_Actor argument, ranking this instance after it; otherwise
	/// compares sortID values ascending.
	/// </summary>
	public int CompareTo( object inObj )
	{
		int result = 1;
		if( inObj != null && inObj is UI_Actor )
		{
			UI_Actor other = (UI_Actor)inObj;
			result = sortID.CompareTo( other.sortID );
		}
		return result;
	}

	public bool IsInChatBubbleState()
	{
		return CurrentBubbleState == BubbleState.Chat || CurrentBubbleState == BubbleState.ChatEllipsis;
	}

	public BubbleState CurrentBubbleState
	{
		get { return _currentBubbleState; }
		// Every transition below runs in order: clear the timer, clean up the old state, swap
		// bubble GameObjects, tint, set up the new state, then resize the text.
		private set
		{
			// Setting the same state again is normally a no-op, but HostPVP and HostTrade are let
			// through so a repeated host offer re-runs the setup below and refreshes the title, the
			// offered name and the buttons.
			if( _currentBubbleState == value && CurrentBubbleState != BubbleState.HostPVP && CurrentBubbleState != BubbleState.HostTrade ) { return; }

			// Cleared first so only the states below that assign a timer auto-expire; HostPVP,
			// HostTrade and Emote with zero duration stay up until changed.
			_currentBubbleTimer = null;
			// Host offers are closed only when an emote replaces them. CloseHostPVP and
			// CloseHostTrade re-enter this setter with Off, so by the following lines the current
			// state is already Off, the chat bubble is hidden, and prevBubbleTrans comes back
			// null.
			switch( _currentBubbleState )
			{
				case BubbleState.Emote:
					_currentEmoteBubbleDef = null;
					break;

				case BubbleState.HostPVP:
				case BubbleState.HostPVPChat:
					if( value == BubbleState.Emote )
					{
						CloseHostPVP();
					}
					break;

				case BubbleState.HostTrade:
				case BubbleState.HostTradeChat:
					if( value == BubbleState.Emote )
					{
						CloseHostTrade();
					}
					break;
			}

			// Both transforms are compared so moving between states that share chatBubbleTrans,
			// such as Chat to HostPVPChat, keeps the object active instead of turning it off and
			// on.
			RectTransform prevBubbleTrans = GetCurrentBubbleTransform();
			RectTransform nextBubbleTrans = GetBubbleTransform( value );
			if( prevBubbleTrans != null && ( nextBubbleTrans != prevBubbleTrans ) )
			{
				prevBubbleTrans.gameObject.SetActive( false );
			}
			_currentBubbleState = value;
			if( nextBubbleTrans != null && ( nextBubbleTrans != prevBubbleTrans ) )
			{
				nextBubbleTrans.gameObject.SetActive( true );
			}

			switch( _currentBubbleState )
			{
				case BubbleState.Chat:
				case BubbleState.ChatEllipsis:
				case BubbleState.HostPVP:
				case BubbleState.HostPVPChat:
				case BubbleState.HostTrade:
				case BubbleState.HostTradeChat:
					// Only buddies and the local actor get a tint here; buddy takes precedence,
					// and the local actor changes only the background.
					if( IsBuddy )
					{
						chatBubbleBG.color = SharedUtils.SetColor( 151, 253, 156 );
						chatBubbleChatText.color = SharedUtils.SetColor( 73, 103, 38 );
						chatBubbleTitleText.color = SharedUtils.SetColor( 73, 103, 38 );
					}
					else if( _actor.IsLocal )
					{
						chatBubbleBG.color = SharedUtils.SetColor( 199, 243, 255 );
					}
					break;
			}

			// Chat, ChatEllipsis, Thought and the two host-chat states get an 8-second timer;
			// plain chat states hide all host widgets.
			switch( _currentBubbleState )
			{
				case BubbleState.ChatEllipsis:
					hostAcceptButtonTrans.gameObject.SetActive( false );
					hostCloseButtonTrans.gameObject.SetActive( false );
					modelParent.gameObject.SetActive( false );
					hostIcon.gameObject.SetActive( false );
					_currentBubbleTimer = 8.0f;
					break;

				case BubbleState.Chat:
					hostAcceptButtonTrans.gameObject.SetActive( false );
					hostCloseButtonTrans.gameObject.SetActive( false );
					modelParent.gameObject.SetActive( false );
					hostIcon.gameObject.SetActive( false );
					_currentBubbleTimer = 8.0f;
					break;

				case BubbleState.HostPVP:
					// The host sees only the close button and everyone else sees only the accept
					// button.
					hostAcceptButtonTrans.gameObject.SetActive( !_actor.IsLocal );
					hostCloseButtonTrans.gameObject.SetActive( _actor.IsLocal );
					modelParent.gameObject.SetActive( false );
					hostIcon.gameObject.SetActive( true );
					chatBubbleTitleText.text = LocalizationChartData.GetString( "27647" );
					chatBubbleChatText.text = LocalizationChartData.GetString(
						_currentHostPVPMiniGameDef.localizedNameID );
					break;

				case BubbleState.HostPVPChat:
					// Only the timer is set; when it expires MUpdate sets HostPVP again, whose
					// branch above restores the offer title and game name over the chat text.
					_currentBubbleTimer = 8.0f;
					break;

				case BubbleState.HostTrade:
					hostAcceptButtonTrans.gameObject.SetActive( !_actor.IsLocal );
					hostCloseButtonTrans.gameObject.SetActive( _actor.IsLocal );
					modelParent.gameObject.SetActive( true );
					hostIcon.gameObject.SetActive( true );
					chatBubbleTitleText.text = "Trade Me!";
					chatBubbleChatText.text = LocalizationChartData.GetString( _currentHostTradeItemDef.localizedNameID );
					break;

				case BubbleState.HostTradeChat:
					// Same round trip as HostPVPChat: expiry returns to HostTrade, which rewrites
					// the title and item name.
					_currentBubbleTimer = 8.0f;
					break;

				case BubbleState.Thought:
					_currentBubbleTimer = 8.0f;
					break;

				// _currentEmoteBubbleDef is already set here because LoadAndShowEmoteBubble
				// assigns it before entering this state; a duration of 0 leaves no timer.
				case BubbleState.Emote:
					if( _currentEmoteBubbleDef.duration != 0.0f )
					{
						_currentBubbleTimer = _currentEmoteBubbleDef.duration;
					}
					break;
			}

			// Runs after every transition and measures the text already placed in
			// chatBubbleChatText by the caller.
			AdjustChatTextWidth();
		}
	}

	/// <summary>
	/// Leaving Standard hides nameBarTrans and entering Standard shows it with reset position and
	/// scale. Selected has no branch here; SetNameBarSelected writes the field directly so the bar
	/// stays shown.
	/// </summary>
	private NameBarState CurrentNameBarState
	{
		get { return _currentNameBarState; }
		set
		{
			if( _currentNameBarState == value ) { return; }

			switch( _currentNameBarState )
			{
				case NameBarState.Standard:
					nameBarTrans.gameObject.SetActive( false );
					break;
			}

			_currentNameBarState = value;

			switch( _currentNameBarState )
			{
				case NameBarState.Standard:
					nameBarTrans.gameObject.SetActive( true );
					nameBarTrans.localPosition = CoreSharedUtils.Zero;
					nameBarTrans.localScale = CoreSharedUtils.One;
					break;
			}
		}
	}

	/// <summary>
	/// Looks up the buddy list by user name on every read; false when the actor has no userInfo.
	/// </summary>
	private bool IsBuddy
	{
		get
		{
			if( _actor.userInfo == null ) { return false; }
			return SingletonManagerBase<BuddyManager>.instance.GetBuddyByUserName( _actor.userInfo.GetUserName( false ) ) != null;
		}
	}

	/// <summary>
	/// The opposite of IsGuest except for a missing userInfo, which makes both this and IsMember
	/// false and IsGuest true.
	/// </summary>
	private bool IsPlayWildMember
	{
		get
		{
			if( _actor.userInfo == null ) { return false; }
			return _actor.userInfo.userNameStatus != UserNameStatus.GuestJammer;
		}
	}

	private bool IsMember
	{
		get
		{
			if( _actor.userInfo == null ) { return false; }
			return _actor.userInfo.isMember;
		}
	}

	private bool IsPackMember
	{
		get
		{
			return PackManager.packsEnabled && _actor.userInfo != null && _actor.userInfo.IsInPack;
		}
	}

	private bool IsGuest
	{
		get
		{
			if( _actor.userInfo == null ) { return true; }
			return _actor.userInfo.userNameStatus == UserNameStatus.GuestJammer;
		}
	}

	/// <summary>
	/// Compares the avatar def with one fixed chart def; a match makes ShowChatBubble always show
	/// the title.
	/// </summary>
	private bool IsNPC
	{
		get
		{
			if( _actor == null || _actor.avatarInfo == null ) { return false; }
			return _actor.avatarInfo.def == ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID( "41070" );
		}
	}

	/// <summary>
	/// Order matters: bind the actor, hide each bubble transform (Off maps to null and is skipped),
	/// hide the spiral and name bar, work out _isLocal, subscribe, then start InitRoutine.
	/// </summary>
	public void InitWithActor( ActorBase inActor )
	{
		_actor = inActor;
		_actorMesh = inActor.Mesh;
		var values = System.Enum.GetValues( typeof( BubbleState ) );
		for( int i = 0; i < values.Length; ++i )
		{
			RectTransform trans = GetBubbleTransform( (BubbleState)values.GetValue( i ) );
			if( trans == null ) { continue; }
			trans.gameObject.SetActive( false );
		}

		loadingSpiralTrans.gameObject.SetActive( false );
		nameBarTrans.gameObject.SetActive( false );
			
		_isLocal = _actor.userInfo != null && _actor.userInfo.GetUserName() == UserInfo.Me.UserName;
		// Pets get no listeners and _registeredForListeners stays false, so MOnDestroy removes
		// nothing for them.
		if( _actor is Actor_Pet == false )
		{
			_registeredForListeners = true;
			// Chat messages are keyed by the cached SFS user id string so this instance receives
			// only its own actor's chat; MOnDestroy reuses the same cached value, so the keys
			// match.
			CoreMessageManager.AddListener<ChatTypedMessage>( "Network.uct", OnChatTypedResponse, CachedSFSUserID.ToString() );
			CoreMessageManager.AddListener<ChatBubbleMessage>( "Network.ucb", OnChatBubbleResponse, CachedSFSUserID.ToString() );
			CoreMessageManager.AddListener( "OnBuddyAdded", OnNameBarRefresh, string.Empty );
			CoreMessageManager.AddListener( "OnBuddyRemoved", OnNameBarRefresh, string.Empty );
			CoreMessageManager.AddListener( "Network.zs", OnNameBarRefresh, string.Empty );
			// Promotion, rename, pack-update and level messages are keyed by the actor's user
			// name.
			CoreMessageManager.AddListener<AvatarMemberPromotionMessage>( "Network.amp", OnMemberPromotion, _actor.info.userName );
			CoreMessageManager.AddListener<AvatarRenameMessage>( "Network.arn", OnRename, _actor.info.userName );
			// No key here, so every instance receives pack point and crest messages;
			// OnPackPointUpdate acts only when _isLocal.
			CoreMessageManager.AddListener<PackPointUpdateMessage>( "Network.#pp", OnPackPointUpdate );
			CoreMessageManager.AddListener<PackCrestChangeMessage>( "Network.#pcc", OnPackCrestChange );
			CoreMessageManager.AddListener( "Network.#pk", OnPackChange, string.Empty );
			CoreMessageManager.AddListener( "Network.#pl", OnPackChange, string.Empty );
			CoreMessageManager.AddListener<AvatarPackUpdateMessage>( "Network.a#", OnPackChange, _actor.info.userName );
			CoreMessageManager.AddListener<LevelUpdateMessage>( "Network.#lu", OnPackPointLevelUpdate, _actor.info.userName );
			// Only the local actor's overlay listens for pack joins.
			if( _isLocal )
			{
				CoreMessageManager.AddListener<PackJoinMessage>( "Network.#pj", OnPackJoin );
			}
		}

		StartCoroutine( InitRoutine() );
	}	

	/// <summary>
	/// Throttle interval on low-quality devices: the throttled part of MUpdate runs about 20 times
	/// per second.
	/// </summary>
	float _updateTime = 0.05f;

	private bool _registeredForListeners = false;
	private int? _cachedSFSUserID = null;
	/// <summary>
	/// Computed on first read and never refreshed; -100 is stored when info or userInfo is missing
	/// and stays even if they arrive later.
	/// </summary>
	private int? CachedSFSUserID
	{
		get
		{
			if( _cachedSFSUserID == null )
			{
				if( _actor.info != null && _actor.userInfo != null )
				{
					_cachedSFSUserID = _actor.info.userInfo.sfsUserId;
				}
				else
				{
					_cachedSFSUserID = -100;
				}
			}
			return _cachedSFSUserID;
		}
	}

	/// <summary>
	/// Mirrors InitWithActor's registration call for call; any listener added there must be removed
	/// here with the same key.
	/// </summary>
	public override void MOnDestroy()
	{
		if( _registeredForListeners )
		{
			CoreMessageManager.RemoveListener<ChatTypedMessage>( "Network.uct", OnChatTypedResponse, CachedSFSUserID.ToString() );
			CoreMessageManager.RemoveListener<ChatBubbleMessage>( "Network.ucb", OnChatBubbleResponse, CachedSFSUserID.ToString() );
			CoreMessageManager.RemoveListener( "OnBuddyAdded", OnNameBarRefresh, string.Empty );
			CoreMessageManager.RemoveListener( "OnBuddyRemoved", OnNameBarRefresh, string.Empty );
			CoreMessageManager.RemoveListener( "Network.zs", OnNameBarRefresh, string.Empty );
			CoreMessageManager.RemoveListener<AvatarMemberPromotionMessage>( "Network.amp", OnMemberPromotion, _actor.info.userName );
			CoreMessageManager.RemoveListener<AvatarRenameMessage>( "Network.arn", OnRename, _actor.info.userName );
			CoreMessageManager.RemoveListener<PackPointUpdateMessage>( "Network.#pp", OnPackPointUpdate );
			CoreMessageManager.RemoveListener<PackCrestChangeMessage>( "Network.#pcc", OnPackCrestChange );
			CoreMessageManager.RemoveListener( "Network.#pk", OnPackChange, string.Empty );
			CoreMessageManager.RemoveListener( "Network.#pl", OnPackChange, string.Empty );
			CoreMessageManager.RemoveListener<AvatarPackUpdateMessage>( "Network.a#", OnPackChange, _actor.info.userName );
			CoreMessageManager.RemoveListener<LevelUpdateMessage>( "Network.#lu", OnPackPointLevelUpdate, _actor.info.userName );
			if( _isLocal )
			{
				CoreMessageManager.RemoveListener<PackJoinMessage>( "Network.#pj", OnPackJoin );
			}
		}
	}

	/// <summary>
	/// Polls each frame until the actor and its info exist, since the name text and level depend on
	/// them.
	/// </summary>
	IEnumerator InitRoutine()
	{
		while( _actor == null || _actor.info == null )
		{
			yield return null;
		}
		// The local actor's name bar background stops receiving pointer raycasts.
		if( _actor != null && _actor.IsLocal )
		{
			Image nameBarBackground = nameBarTrans.GetComponent<Image>();

			if( nameBarBackground != null )
			{
				nameBarBackground.raycastTarget = false;
			}
		}

		// Pets and actors that opt out of the actor UI name bar end with the bar Off and skip the
		// fill below.
		if( _actor is Actor_Pet )
		{
			CurrentNameBarState = NameBarState.Off;
			yield break;
		}

		if( _actor.usesActorUINamebar == false )
		{
			CurrentNameBarState = NameBarState.Off;
			yield break;
		}

		// Text, background and crest are filled while the bar is still hidden, so it appears
		// already complete.
		UpdateNameBarText();
		UpdateNameBarTexture();
		UpdateNameBarCrest();

		// Only enables from Off, so a state set while waiting is left as it is.
		if( CurrentNameBarState == NameBarState.Off )
		{
			EnableNameBar();
		}
	}

	/// <summary>
	/// Writes the name and level, then resets the progress fill; only the local actor gets a fill,
	/// from its own points. Example: 30 of 120 points gives 0.25.
	/// </summary>
	public void UpdateNameBarText()
	{
		if( nameBarText != null )
		{
			nameBarText.text = SettingsBasedUsername;
		}
		if( _actor.userInfo != null)
		{
			textLevel.text = _actor.userInfo.level.ToString();
		}
		else
		{
			Debug.LogError("userinfo is null or packMemberInfo is null, can't set level on namebar");
		}
		imageLevelProgress.fillAmount = 0.0f; 
		if( _actor.IsLocal )
		{
			imageLevelProgress.fillAmount = (float)UserInfo.Me.PointsTowardNext / (float)UserInfo.Me.PointsNeededForNext;
		}
    }

    /// <summary>
    /// Standard and Off both use the actor's current def; only Selected swaps to the highlight def.
    /// </summary>
    public void UpdateNameBarTexture()
	{
		switch( _currentNameBarState )
		{
			case NameBarState.Standard:
				SetNameBarTextureWithDef( CurrentNameBarDef );
				break;

			case NameBarState.Off:
				SetNameBarTextureWithDef( CurrentNameBarDef );
				break;

			case NameBarState.Selected:
				SetNameBarTextureWithDef( SelectedNameBarDef );
				break;
		}
	}

	/// <summary>
	/// Crest content refreshes only for pack members, and its visibility follows the same check.
	/// </summary>
	public void UpdateNameBarCrest()
	{
		if( IsPackMember )
		{
			nameBarCrest.RefreshWithActorInfo( _actor.info );
		}

		SharedUtils.SetActiveUI( nameBarCrest.gameObject, IsPackMember );
	}
	/// <summary>
	/// Cached until OnNameBarRefresh clears it. Choice order: pet, then buddy, then non-guest, then
	/// the rest; pets and guests share one def ID.
	/// </summary>
	private NameBarDef CurrentNameBarDef
	{
		get
		{
			if( _currentNameBarDef == null )
			{
				bool isPet = _actor is Actor_Pet;
				if( isPet )
				{
					_currentNameBarDef = ChartDataObject<NameBarDef, NameBarChartData>.GetDefWithDefID( "22195" );
				}
				else
				{
					if( IsBuddy )
					{
						_currentNameBarDef = ChartDataObject<NameBarDef, NameBarChartData>.GetDefWithDefID( "30351" );
					}
					else if(IsPlayWildMember)
					{
						_currentNameBarDef = ChartDataObject<NameBarDef, NameBarChartData>.GetDefWithDefID( "22193" );
					}
					else
					{
						_currentNameBarDef = ChartDataObject<NameBarDef, NameBarChartData>.GetDefWithDefID( "22195" );
					}
				}
			}
			return _currentNameBarDef;
		}
	}
    
	/// <summary>
	/// The highlight def, looked up once and cached.
	/// </summary>
	private NameBarDef SelectedNameBarDef
	{
		get
		{
			if( _selectedNameBarDef == null )
			{
				_selectedNameBarDef = ChartDataObject<NameBarDef, NameBarChartData>.GetDefWithDefID( "17722" );
			}
			return _selectedNameBarDef;
		}
	}
	/// <summary>
	/// A null def changes nothing. If no sprite name matches assetName the previous background
	/// stays; if several match, the last wins.
	/// </summary>
	public void SetNameBarTextureWithDef( NameBarDef inDef )
	{
		if( inDef == null ) { return; }

		for( int i = 0; i < namebars.Length; ++i )
		{
			if( namebars[ i ].name == inDef.assetName )
			{
				nameBarBG.sprite = namebars[ i ];
			}
		}

		nameBarText.color = inDef.labelColor;
		nameBarIcon.color = inDef.defaultColor;
		nameBarIconBG.color = inDef.defaultColor;
		// Guest is checked before buddy, so a guest on the buddy list gets the guest level
		// colours.
		if(IsGuest)
		{
			imageLevelBG.color = colorLevelBGisGuest;
			imageLevelFG.color = colorLevelFGisGuest;
			textLevel.color = colorLevelTextisGuest;
		}
		else if( IsBuddy)
		{
			imageLevelBG.color = colorLevelBGisBuddy;
			imageLevelFG.color = colorLevelFGisBuddy;
			textLevel.color = colorLevelTextisBuddy;
		}
		else
		{
			imageLevelBG.color = colorLevelBGdefault;
			imageLevelFG.color = colorLevelFGdefault;
			textLevel.color = colorLevelTextdefault;
		}


		// Crest and icon background are switched off first and then re-enabled below; the Selected
		// state also hides the level badge.
		SharedUtils.SetActiveUI( nameBarCrest.gameObject, false );
		SharedUtils.SetActiveUI( nameBarIconBG.gameObject, false );
		SharedUtils.SetActiveUI( imageLevelBG.gameObject, _currentNameBarState != NameBarState.Selected );

		// Membership here comes from accountType, not the isMember flag that IsMember reads.
		bool isMember = _actor.userInfo != null && _actor.userInfo.accountType != AccountType.NonMember;
		// A pack crest hides the icon background even when the premium or local icon would
		// otherwise show.
		bool showCrest = PackManager.packsEnabled && IsPackMember && _currentNameBarState != NameBarState.Selected;
		bool showAJPremium = isMember && _currentNameBarState != NameBarState.Selected;
		SharedUtils.SetActiveUI( nameBarIconBG.gameObject, !showCrest && (showAJPremium || _isLocal ) );
		SharedUtils.SetActiveUI( nameBarCrest.gameObject, showCrest );
		// Right padding shrinks to -20 when a crest or icon sits at the end and grows to 60 when
		// none does; Selected then widens the left padding to 60.
		if( showCrest || showAJPremium || _isLocal )
		{
			nameBarHorLayout.padding.left = -15;
			nameBarHorLayout.padding.right = -20;
		}
		else
		{
			nameBarHorLayout.padding.left = -15;
			nameBarHorLayout.padding.right = 60;
		}

		if( _currentNameBarState == NameBarState.Selected )
		{
			nameBarHorLayout.padding.left = 60;
			nameBarText.text = LocalizationChartData.GetString( "2595" );
		}
		else
		{
			nameBarText.text = SettingsBasedUsername;
		}

		// Premium membership wins over the local-player icon; other actors keep their existing
		// icon sprite, which is hidden with its background anyway.
		if( isMember || _isLocal )
		{
			nameBarIcon.color = inDef.defaultColor;
			if( isMember )
			{
				nameBarIcon.sprite = spriteIsAJPremiumMember;
			}
			else if( _isLocal )
			{
				nameBarIcon.sprite = spriteIsLocalPlayer;
			}
		}
	}

	/// <summary>
	/// Writes _currentNameBarState directly, bypassing the property setter, so nameBarTrans is not
	/// toggled. True while Selected and false while Standard do nothing; false while Off moves the
	/// field to Standard.
	/// </summary>
	private void SetNameBarSelected( bool inValue )
	{
		if( inValue && _currentNameBarState == NameBarState.Selected ) { return; }
		if( inValue == false && _currentNameBarState == NameBarState.Standard ) { return; }

		if( inValue )
		{
			_currentNameBarState = NameBarState.Selected;
			UpdateNameBarTexture();
			_nameBarSelectedTimer = _nameBarSelectedTime;
		}
		else
		{
			_currentNameBarState = NameBarState.Standard;
			UpdateNameBarTexture();

			_nameBarSelectedTimer = -1;
		}

		// Selecting snaps the background to scale 0 and grows it to namebarMaxScale (1.5) over
		// 0.25 s with an overshooting ease; deselecting snaps to max and shrinks linearly to
		// namebarMinScale.
		if( inValue )
		{
			nameBarBG.transform.DOScale( 0.0f, 0.0f );
			nameBarBG.transform.DOScale( namebarMaxScale, namebarScaleTweenTime ).SetEase( Ease.InOutBack ); // ease from old to new
		}
		else
		{
			nameBarBG.transform.DOScale( namebarMaxScale, 0.0f );
			nameBarBG.transform.DOScale( namebarMinScale, namebarScaleTweenTime ).SetEase( Ease.Linear ); // ease from new to old
		}
	}

	public void EnableNameBar()
	{
		CurrentNameBarState = NameBarState.Standard;
	}
	public void DisableNameBar()
	{
		CurrentNameBarState = NameBarState.Off;
	}

	/// <summary>
	/// Text is set before the state so the thought bubble shows with its content already in place.
	/// </summary>
	public void ShowThoughtBubble( string inThoughtText )
	{
		thoughtBubbleChatText.text = inThoughtText;

		CurrentBubbleState = BubbleState.Thought;
	}

	/// <summary>
	/// Ignored unless a PVP offer is up. A second chat while already in HostPVPChat hits the
	/// setter's same-state guard, so the 8-second timer is not restarted.
	/// </summary>
	public void ShowHostPVPChatBubble( string inChatText )
	{
		if( ( CurrentBubbleState != BubbleState.HostPVP
			&& CurrentBubbleState != BubbleState.HostPVPChat ) )
		{
			return;
		}

		chatBubbleBG.sprite = spriteChatBubbleUsername;
		SharedUtils.SetActiveUI( chatBubbleTitleText.gameObject, true );
		chatBubbleChatText.text = inChatText;

		CurrentBubbleState = BubbleState.HostPVPChat;

		// The ellipsis string gets no chat animation; animations also need above-low device
		// quality, a movement animation playing and speed at most 0.05.
		bool playJibber = (inChatText != LocalizationChartData.GetString("17458"));

		if(playJibber && (int)CorePlatformManager.DeviceQuality > (int)DeviceQuality.Low && _actorMesh.IsMovementAnimation
		   && _actorMesh.Mover.VelocityMagnitude <= 0.05f)
		{
			// "?" is checked first, so "Really?!" plays the bashful animation.
			if( inChatText.Contains( "?" ) )
			{
				_actor.PlayAnim( "Social_ChatBashful", true );
			}
			else if( inChatText.Contains( "!" ) )
			{
				_actor.PlayAnim( "Social_ChatExcited", true );
			}
			else
			{
				_actor.PlayAnim( "Social_Chat", true );
			}
		}
	}

	/// <summary>
	/// Same flow as ShowHostPVPChatBubble, for a trade offer.
	/// </summary>
	public void ShowHostTradeChatBubble( string inChatText )
	{
		if( ( CurrentBubbleState != BubbleState.HostTrade
			&& CurrentBubbleState != BubbleState.HostTradeChat ) )
		{
			return;
		}

		chatBubbleBG.sprite = spriteChatBubbleUsername;
		SharedUtils.SetActiveUI( chatBubbleTitleText.gameObject, true );
		chatBubbleChatText.text = inChatText;

		CurrentBubbleState = BubbleState.HostTradeChat;

		bool playJibber = ( inChatText != LocalizationChartData.GetString( "17458" ) );

		if( playJibber && (int)CorePlatformManager.DeviceQuality > (int)DeviceQuality.Low && _actorMesh.IsMovementAnimation
		   && _actorMesh.Mover.VelocityMagnitude <= 0.05f )
		{
			if( inChatText.Contains( "?" ) )
			{
				_actor.PlayAnim( "Social_ChatBashful", true );
			}
			else if( inChatText.Contains( "!" ) )
			{
				_actor.PlayAnim( "Social_ChatExcited", true );
			}
			else
			{
				_actor.PlayAnim( "Social_Chat", true );
			}
		}
	}

	/// <summary>
	/// While an offer is up, chat goes into that offer's bubble and reverts to it afterwards;
	/// otherwise it becomes a plain chat bubble.
	/// </summary>
	public void ShowChat( string inChatText, string inOverrideName = null )
	{
		
		//Add new BubbleStates here instead of having to pass various multiple 'Show' functions around with a bunch of different parameters
		switch( CurrentBubbleState )
		{
			case BubbleState.HostPVP:
			case BubbleState.HostPVPChat:
				ShowHostPVPChatBubble( inChatText );
				break;
			case BubbleState.HostTrade:
			case BubbleState.HostTradeChat:
				ShowHostTradeChatBubble( inChatText );
				break;
			default:
				ShowChatBubble( inChatText );
				break;
		}
	}

	/// <summary>
	/// Host states always use 180. Plain text of 20 characters or fewer sets -1, which a
	/// LayoutElement treats as unset so the text keeps its natural width; longer text is held to
	/// 180 and wraps. Example: "hi there" is 8 characters, giving -1.
	/// </summary>
	void AdjustChatTextWidth()
	{
		if( chatBubbleChatTextLayout == null )
		{
			return;
		}
		if( _currentBubbleState == BubbleState.HostPVP
			|| _currentBubbleState == BubbleState.HostPVPChat
			|| _currentBubbleState == BubbleState.HostTrade
			|| _currentBubbleState == BubbleState.HostTradeChat )
		{
			chatBubbleChatTextLayout.preferredWidth = 180;
			return;
		}
		if( chatBubbleChatText.text.Length <= 20 )
		{
			chatBubbleChatTextLayout.preferredWidth = -1;
		}
		else
		{
			chatBubbleChatTextLayout.preferredWidth = 180;
		}
	}

	/// <summary>
	/// Null text is ignored. Any text other than the ellipsis string goes through purchasable
	/// parsing and is replaced by the processed message when parsing succeeds.
	/// </summary>
	public void ShowChatBubble( string inChatText, string inOverrideName = null )
	{
		if( inChatText == null ) { return; }
		string chatMessage = inChatText;
		bool isJubble = chatMessage == LocalizationChartData.GetString( "17458" );
		if( !isJubble )
		{
			string processedMessage = string.Empty;
			PurchasableDef purchasable = null;

			if( SharedUtils.GetMessageAndGetPurchasableFromMessage( chatMessage, out purchasable, out processedMessage ) )
			{
				chatMessage = processedMessage;
			}
		}

		if( chatBubbleChatText == null || chatBubbleTitleText == null ) { return; }

		// Chat to Chat would be a no-op in the setter, so a different message passes through Off
		// first; the next assignment then reruns the Chat setup, restarting the 8-second timer and
		// width. Repeating the same text leaves the timer running.
		if( CurrentBubbleState == BubbleState.Chat && chatMessage != chatBubbleChatText.text )
		{
			CurrentBubbleState = BubbleState.Off;
		}
		chatBubbleChatText.text = chatMessage;

		// The title appears when the local user's setting asks for it or the speaker is the fixed
		// NPC; the top padding changes with it, 3 with a title and 8 without.
		if( UserInfo.Me.UserNameChatBubble || IsNPC )
		{
			SharedUtils.SetActiveUI( chatBubbleTitleText.gameObject, true );
			chatBubbleTitleText.text = inOverrideName ?? SettingsBasedUsername;
			chatBubbleBG.gameObject.GetComponent<VerticalLayoutGroup>().padding.top = 3;
			chatBubbleBG.sprite = spriteChatBubbleUsername;
		}
		else
		{
			SharedUtils.SetActiveUI( chatBubbleTitleText.gameObject, false );
			chatBubbleBG.gameObject.GetComponent<VerticalLayoutGroup>().padding.top = 8;
			chatBubbleBG.sprite = spriteChatBubble;
		}

		CurrentBubbleState = isJubble ? BubbleState.ChatEllipsis : BubbleState.Chat;

		if( !isJubble && (int)CorePlatformManager.DeviceQuality > (int)DeviceQuality.Low && _actorMesh.IsMovementAnimation
			&& _actorMesh.Mover.VelocityMagnitude <= 0.05f )
		{
			if( chatMessage.Contains( "?" ) )
			{
				_actor.PlayAnim( "Social_ChatBashful", true );
			}
			else if( chatMessage.Contains( "!" ) )
			{
				_actor.PlayAnim( "Social_ChatExcited", true );
			}
			else
			{
				_actor.PlayAnim( "Social_Chat", true );
			}
		}
	}

	/// <summary>
	/// Chat events for this actor route through ShowChat so host offers absorb them.
	/// </summary>
	void OnChatTypedResponse( ChatTypedMessage inMessage )
	{
		ShowChat( inMessage.TypedMessage );
	}

	void OnChatBubbleResponse( ChatBubbleMessage inMessage )
	{
		ShowChat( inMessage.GetMessage() );
	}

	/// <summary>
	/// Affects only plain chat bubbles; host offers, thoughts and emotes stay.
	/// </summary>
	public void HideChatBubble()
	{
		if( CurrentBubbleState == BubbleState.Chat || CurrentBubbleState == BubbleState.ChatEllipsis )
		{
			CurrentBubbleState = BubbleState.Off;

			SharedUtils.SetActiveUI( chatBubbleTitleText.gameObject, false );
		}
	}

	/// <summary>
	/// The def is stored before the state change because the HostPVP setter branch reads it. The
	/// icon coroutine runs on GCR.instance, not on this behaviour.
	/// </summary>
	public void ShowHostPVPBubble( MiniGameDef inDef )
	{
		if( inDef == null ) { return; }

		_currentHostPVPMiniGameDef = inDef;

		CurrentBubbleState = BubbleState.HostPVP;

		chatBubbleTitleText.text = LocalizationChartData.GetString( "27647" );
		chatBubbleBG.sprite = spriteChatBubbleUsername;
		SharedUtils.SetActiveUI( chatBubbleTitleText.gameObject, true );

		GCR.instance.StartCoroutine( UpdateHostPVPBubbleIcon() );
	}
	/// <summary>
	/// Hides the icon, checks that the level and image defs exist, and downloads the preview. The
	/// texture is applied only if a PVP offer is still up when the download ends; every early exit
	/// leaves the icon hidden.
	/// </summary>
	IEnumerator UpdateHostPVPBubbleIcon()
	{
		hostIcon.gameObject.SetActive( false );

		LevelDef leveldef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID( _currentHostPVPMiniGameDef.levelRef );

		if( leveldef == null )
		{
			yield break;
		}

		Texture asset = null;

		// Load Level Preview Image
		ImageDef imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID( _currentHostPVPMiniGameDef.imageRef );
		if( imageDef == null )
		{
			yield break;
		}

		yield return GCR.instance.StartCoroutine(
			SharedUtils.DownloadIconUsingImageDef( imageDef, hostIcon, SharedUtils.EImageQuality.DeviceHigh, (Texture2D loadedAsset) => { asset = loadedAsset; } ) );

		if( asset == null )
		{
			yield break;
		}

		if( CurrentBubbleState == BubbleState.HostPVP
			|| CurrentBubbleState == BubbleState.HostPVPChat )
		{
			hostIcon.texture = asset;
			hostIcon.SetNativeSize();
			hostIcon.gameObject.SetActive( true );
		}
	}
	public void HideHostPVPBubble()
	{
		if( CurrentBubbleState == BubbleState.HostPVP
			|| CurrentBubbleState == BubbleState.HostPVPChat )
		{
			CurrentBubbleState = BubbleState.Off;
		}
	}

	/// <summary>
	/// Both arguments are required. The trade icon is drawn at twice its texture size, e.g. 32×32
	/// becomes 64×64, before the item model loads.
	/// </summary>
	public void ShowHostTradeBubble( TradeItem inTradeItem, PurchasedItemInfo inItemInfo )
	{
		if( inItemInfo == null || inTradeItem == null ) { return; }

		_currentHostTradeItemDef = inItemInfo.def as PurchasableDef;
		_currentHostTradeItem = inTradeItem;

		CurrentBubbleState = BubbleState.HostTrade;

		chatBubbleTitleText.text = "Trade Me!";
		chatBubbleBG.sprite = spriteChatBubbleUsername;

		SharedUtils.SetActiveUI( chatBubbleTitleText.gameObject, true );

		hostIcon.texture = spriteTradeIcon.texture;
		hostIcon.rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, spriteTradeIcon.texture.width * 2 );
		hostIcon.rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, spriteTradeIcon.texture.height * 2 );
		hostIcon.gameObject.SetActive( true );

		GCR.instance.StartCoroutine( SpawnTradeItemModel( inTradeItem ) );
	}

	/// <summary>
	/// A previous model is destroyed and one frame is waited, since Destroy completes at the end of
	/// the frame. The new root sits at the identity under modelParent and takes its layer.
	/// </summary>
	IEnumerator SpawnTradeItemModel( TradeItem inTradeItem )
	{
		if( _tradeItemModel != null )
		{
			GameObject.Destroy( _tradeItemModel );
			yield return null;
		}

		_tradeItemModel = new GameObject( _currentHostTradeItemDef.defName );
		_tradeItemModel.transform.parent = modelParent;
		_tradeItemModel.transform.localPosition = CoreSharedUtils.Zero;
		_tradeItemModel.transform.localRotation = CoreSharedUtils.Identity;
		_tradeItemModel.transform.localScale = CoreSharedUtils.One;
		_tradeItemModel.SetLayerRecursively( modelParent.gameObject.layer );

		yield return GCR.instance.StartCoroutine( SharedUtils.GetModel(
			_tradeItemModel,
			tradeItemTextureTarget,
			_currentHostTradeItemDef,
			inTradeItem.color1DefID,
			inTradeItem.color2DefID,
			inTradeItem.color3DefID,
			inTradeItem.color4DefID,
			true,
			true, 
			true ) );

		// One extra frame before reading the render target, so a texture produced by GetModel is
		// visible here.
		yield return null;

		// A rendered texture is shown as a flat image; otherwise the model itself is shown at 0.3
		// scale, its first child spins a full turn every 4 seconds forever, and mesh colliders
		// under modelParent are removed.
		if( tradeItemTextureTarget.mainTexture != null )
		{
			tradeItemImage.enabled = true;
			tradeItemImage.texture = tradeItemTextureTarget.mainTexture;
		}
		else
		{
			tradeItemImage.enabled = false;
			_tradeItemModel.transform.localScale = Vector3.one * .3f;
			Transform child = _tradeItemModel.transform.GetChild( 0 );
			child.localPosition = new Vector3( child.localPosition.x, child.localPosition.y, 0 );
			child.DORotate( new Vector3( 0, 360, 0 ), 4, RotateMode.FastBeyond360 ).SetEase( Ease.Linear ).SetLoops( -1 ).SetRelative();

			if( modelParent != null )
			{ 
				List<MeshCollider> meshColliders = modelParent.GetAllChildMeshColliders();

				for( int i = 0; i < meshColliders.Count; ++i )
				{
					if( meshColliders[ i ] != null )
					{ 
						Object.Destroy( meshColliders[ i ] );
					}
				}
			}
		}
	}

	/// <summary>
	/// Destroys the item model before the state change; does nothing unless a trade offer is up.
	/// </summary>
	public void HideHostTradeBubble()
	{
		if( CurrentBubbleState == BubbleState.HostTrade
			|| CurrentBubbleState == BubbleState.HostTradeChat )
		{
			if( _tradeItemModel != null )
			{
				GameObject.Destroy( _tradeItemModel );
			}

			CurrentBubbleState = BubbleState.Off;
		}
	}

	/// <summary>
	/// Zero-duration emotes are dropped while a PVP offer is up, since entering Emote from there
	/// would close the offer.
	/// </summary>
	public void ShowEmote( AvatarEmoteDef inEmote, string inOptionalData = null )
	{
		if( inEmote.duration == 0.0f )
		{
			// If we are selectable then prevent emotes from display
			if( CurrentBubbleState == BubbleState.HostPVPChat
				|| CurrentBubbleState == BubbleState.HostPVP )
			{
				return;
			}
		}

		// Persistent emotes are ignored while a load is running. Re-sending the active emote with
		// Tray options only toggles pieces: hidden pieces stay hidden and shown ones stay only if
		// listed. Unparsable data gives null options and falls through to a full reload.
		if( inEmote.isPersistent )
		{
			if( _loadPersistentEmoteCoroutine != null )
			{
				return;
			}

			if( _currentPersistentEmoteState == PersistentEmoteState.Active
					&& _currentPersistentEmoteDef.defID == inEmote.defID )
			{
				SharedEmoteOptions options = null;
				try
				{ 
					options = JsonUtility.FromJson( inOptionalData, typeof( SharedEmoteOptions ) ) as SharedEmoteOptions;
				}
				catch {	}
				if( options != null && options.type == SharedEmoteOptionType.Tray )
				{
					// Toggle the mesh we need to remove/add
					for( int i = 1; i <= _currentPersistentEmoteDef.sharedChildMeshCount; ++i )
					{
						Transform piece = GetSharedEmoteMeshWithIndex( i );
						if( piece == null ) { continue; }
						if( piece.gameObject.activeSelf == false )
						{
							continue;
						}
						piece.gameObject.SetActive( options.actMeshIDs.Contains( i ) );
					}
					return;
				}
			}
			// Off destroys the old model before the new def is stored on the actor info and the
			// load coroutine starts.
			CurrentPersistentEmoteState = PersistentEmoteState.Off;

			_actor.info.persistentEmote = inEmote;
			_actor.info.persistentEmoteData = inOptionalData;
			_currentPersistentEmoteDef = inEmote;
			if( _loadPersistentEmoteCoroutine != null )
				GCR.instance.StopCoroutine( _loadPersistentEmoteCoroutine );
			_loadPersistentEmoteCoroutine = GCR.instance.StartCoroutine( LoadAndShowPersistentEmote( inOptionalData ) );
		}
		else
		{
			// A new bubble load starts only for a different emote; repeating the current one
			// neither reloads nor resets its timer.
			if( _currentEmoteBubbleDef == null ||
				_currentEmoteBubbleDef != inEmote )
			{
				_currentEmoteBubbleDef = inEmote;
				GCR.instance.StartCoroutine( LoadAndShowEmoteBubble() );
			}
		}

		// Zero-duration emotes get a small blue bubble at 0.7 scale with its icon tween off; timed
		// ones are white at full scale, or 0.6 for pets. Styling applies at once, though the
		// bubble appears only after the sprite loads.
		bool smallText = inEmote.duration == 0.0f;
		Image emoteBG = emoteBubbleTrans.GetComponent<Image>();
		DOTweenAnimator emoteIconDotween = emoteBubbleIcon.GetComponent<DOTweenAnimator>();

		if( smallText )
		{
			if( emoteBG != null )
			{
				emoteBG.color = SharedUtils.SetColor( 114, 191, 255 );
			}

			if( emoteIconDotween != null )
			{
				emoteIconDotween.enabled = false;
			}
			emoteBubbleTrans.transform.localScale = new Vector3( 0.7f, 0.7f, 0.7f );
		}
		else
		{
			if( emoteBG != null )
			{
				emoteBubbleTrans.GetComponent<Image>().color = SharedUtils.SetColor( 255, 255, 255 );
			}

			if( emoteIconDotween != null )
			{
				emoteIconDotween.enabled = true;
			}
			emoteBubbleTrans.transform.localScale = CoreSharedUtils.One;
			if( _actor is Actor_Pet )
			{
				emoteBubbleTrans.localScale = new Vector3( 0.6f, 0.6f, 0.6f );
			}
		}
	}

	void SetEmoteBubbleIcon( Sprite inSprite )
	{
		if( emoteBubbleIcon != null )
		{
			emoteBubbleIcon.sprite = inSprite;
		}
	}

	/// <summary>
	/// Read by HideEmoteBubble, which waits for it to clear before hiding.
	/// </summary>
	bool isEmoteLoading;
	/// <summary>
	/// Rechecks the def after the load because leaving the Emote state nulls it; only then is the
	/// icon set and the state entered.
	/// </summary>
	IEnumerator LoadAndShowEmoteBubble()
	{
		isEmoteLoading = true;

		if(_currentEmoteBubbleDef == null)
			yield break;

		Sprite loadedEmoteSprite = null;

		yield return GCR.instance.StartCoroutine( ObjectCacheManager.instance.GetCachedObject<Sprite>( _currentEmoteBubbleDef.bundleID,
			gameObject, 
			BundleLoadType.LoadAsset,
			BundleQueue.UI,
			(Sprite loadedTexture) =>
			{
				loadedEmoteSprite = loadedTexture;
			},
			AssetQualityLevel.None,
			string.Empty ) );

		if(_currentEmoteBubbleDef == null)
			yield break;

		SetEmoteBubbleIcon(loadedEmoteSprite);
		CurrentBubbleState = BubbleState.Emote;

		isEmoteLoading = false;
	}

	/// <summary>
	/// A coroutine, so callers must start it. Does nothing unless an emote bubble is shown, then
	/// waits for any load before hiding.
	/// </summary>
	public IEnumerator HideEmoteBubble()
	{
		if( CurrentBubbleState != BubbleState.Emote )
		{
			yield break;
		}

		yield return new WaitUntil( () => { return !isEmoteLoading; } );
		CurrentBubbleState = BubbleState.Off;
	}


	Transform GetSharedEmoteBaseMesh()
	{
		if( _currentPersistentEmoteObject == null )
		{
			return null;
		}
		return _currentPersistentEmoteObject.transform.FindChildByName( "Base" );
	}

	/// <summary>
	/// Pieces are named Piece_1 through Piece_N, numbered from 1 to match sharedChildMeshCount.
	/// </summary>
	Transform GetSharedEmoteMeshWithIndex( int inIndex )
	{
		if( _currentPersistentEmoteObject == null )
		{
			return null;
		}
		return _currentPersistentEmoteObject.transform.FindChildByName( "Piece_" + inIndex );
	}

	/// <summary>
	/// Returns the 1-based indices of pieces active in the hierarchy. Example: three pieces with
	/// Piece_2 hidden give [1, 3]. Empty when no emote object exists.
	/// </summary>
	public List<int> AvailableSharedEmoteMeshIndices
	{
		get
		{
			var ids = new List<int>();
			if( _currentPersistentEmoteObject != null )
			{
				for( int i = 1; i <= _currentPersistentEmoteDef.sharedChildMeshCount; ++i )
				{
					Transform piece = GetSharedEmoteMeshWithIndex( i );
					if( piece == null ) { continue; }
					if( piece.gameObject.activeInHierarchy )
					{
						ids.Add( i );
					}
				}
			}
			return ids;
		}
	}

	/// <summary>
	/// Each "this == null" uses Unity's overloaded equality, true once the component is destroyed.
	/// The routine waits for an active GameObject and a finished mesh before building anything.
	/// </summary>
	IEnumerator LoadAndShowPersistentEmote( string inOptionalData = null )
	{
		if( this == null )
		{
			yield break;
		}

		while( gameObject.activeInHierarchy == false )
		{
			if( this == null )
			{
				yield break;
			}
			yield return null;
		}

		if( _actorMesh == null )
		{
			yield break;
		}

		// wait for the mesh to be finished building
		while( _actorMesh.finishedBuilding == false )
		{
			yield return null;
			if( _actorMesh == null )
			{
				yield break;
			}
		}

		// bail if the def got nulled out, which can happen during the yield statement above

		if( _currentPersistentEmoteDef == null )
		{
			yield break;
		}

		// bail if we don't have an object cache

		if( ObjectCacheManager.instance == null )
		{
			yield break;
		}

		// Showing a persistent emote ends any hosted PVP offer.
		CloseHostPVP();

		string emoteFxPath = "FX/Emote/";
		GameObject emoteSpawnFx = null;
		yield return StartCoroutine(
								BundleManager.instance.LoadBundledAsset<GameObject>(
								emoteFxPath,
								(GameObject loadedAsset) =>
								{
									emoteSpawnFx = loadedAsset;
								} ) );


		// Without list IDs a single cached model is loaded from bundleID + "/Model_HQ/"; otherwise
		// the model is assembled piece by piece.
		if( _currentPersistentEmoteDef.persistentListsDefIDs.Count <= 0 )
		{
			GameObject loadedObject = null;
			string path = _currentPersistentEmoteDef.bundleID + "/Model_HQ/";

			yield return StartCoroutine( ObjectCacheManager.instance.GetCachedObject<GameObject>( path,
				gameObject,
				BundleLoadType.LoadAsset,
				BundleQueue.UI,
				(GameObject loadedObj) => { loadedObject = loadedObj; },
				AssetQualityLevel.None,
				string.Empty ) );

			if( loadedObject != null )
			{
				_currentPersistentEmoteObject = (GameObject)loadedObject.Instance();
			}
		}
		else
		{
			yield return StartCoroutine( BuildPersistentEmoteFromLists( inOptionalData ) );
		}

		// make sure we didn't unload while loading
		if( this == null || _currentPersistentEmoteDef == null || _currentPersistentEmoteObject == null ||
			_actorMesh == null || _actorMesh.PersistentEmoteNode == null )
		{
			GameObject.Destroy( _currentPersistentEmoteObject );
			_loadPersistentEmoteCoroutine = null;

			yield break;
		}

		if( emoteSpawnFx != null )
		{
			GameObject go = (GameObject)emoteSpawnFx.Instance( _actorMesh.PersistentEmoteNode.position, CoreSharedUtils.Identity );
			go.transform.parent = _actorMesh.PersistentEmoteNode;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one * _currentPersistentEmoteDef.scale;
		}

		// Set before parenting; ShowEmote already moved the state to Off, so this Off-to-Active
		// step destroys nothing.
		CurrentPersistentEmoteState = PersistentEmoteState.Active;

		_currentPersistentEmoteObject.transform.parent = _actorMesh.PersistentEmoteNode;
		_currentPersistentEmoteObject.transform.localPosition = Vector3.zero;
		_currentPersistentEmoteObject.transform.localScale = Vector3.one * _currentPersistentEmoteDef.scale;

		// Tray shows only the listed pieces. Single hides the base and every piece except meshID
		// and centres that piece.
		if( inOptionalData != null )
		{
			SharedEmoteOptions options = null;
			try
			{ 
				options = JsonUtility.FromJson( inOptionalData, typeof( SharedEmoteOptions ) ) as SharedEmoteOptions;
			}
			catch {	}
			if( options != null )
			{
				switch( options.type )
				{
					case SharedEmoteOptionType.Tray:
						// Toggle the mesh we need to remove/add
						for( int i = 1; i <= _currentPersistentEmoteDef.sharedChildMeshCount; ++i )
						{
							Transform piece = GetSharedEmoteMeshWithIndex( i );
							if( piece == null ) { continue; }
							piece.gameObject.SetActive( options.actMeshIDs.Contains( i ) );
						}
						break;
					case SharedEmoteOptionType.Single:
						// Toggle the single piece
						if( GetSharedEmoteBaseMesh() != null )
						{
							GetSharedEmoteBaseMesh().gameObject.SetActive( false );
						}
						for( int i = 1; i <= _currentPersistentEmoteDef.sharedChildMeshCount; ++i )
						{
							if( i == options.meshID )
							{
								continue;
							}
							Transform pieceToDisable = GetSharedEmoteMeshWithIndex( i );
							if( pieceToDisable == null ) { continue; }
							pieceToDisable.gameObject.SetActive( false );
						}
						Transform selectedPiece = GetSharedEmoteMeshWithIndex( options.meshID );
						if( selectedPiece != null )
						{
							selectedPiece.localPosition = Vector3.zero;
						}
						// Toggle off only if I am local
						if( options.userID == UserInfo.Me.User.sfsUserId && options.meshID != -1 )
						{
							SharedEmoteOptions myOptions = null;
							try
							{
								myOptions = JsonUtility.FromJson( UserInfo.Me.User.CurrentAvInfo.persistentEmoteData, typeof( SharedEmoteOptions ) ) as SharedEmoteOptions;
							}
							catch { }
							if( myOptions != null && myOptions.actMeshIDs.Contains( options.meshID ) )
							{
								myOptions.actMeshIDs.Remove( options.meshID );
								if( myOptions.actMeshIDs.Count == 0 )
								{
									ChatXtHandler.ClearPersistentEmote();
								}
								else
								{
									string json = JsonUtility.ToJson( myOptions );
									Avatar_Local.instance.Emote( _currentPersistentEmoteDef, json );
								}
							}
						}
						break;
				}
			}
		}

		// On other players' shared emotes, each piece becomes tappable only, with a box collider
		// and an InteractableEmote carrying the first shared child def and the piece's 1-based
		// index.
		if( _actor.IsLocal == false && _currentPersistentEmoteDef.sharedChildrenDefIDs != null && _currentPersistentEmoteDef.sharedChildrenDefIDs.Count > 0 )
		{
			for( int i = 1; i <= _currentPersistentEmoteDef.sharedChildMeshCount; ++i )
			{
				Transform piece = GetSharedEmoteMeshWithIndex( i );
				if( piece == null ) { continue; }
				GameObject pieceObject = piece.gameObject;
				BoxCollider bc = pieceObject.AddComponent<BoxCollider>();
				Touchable tOut = pieceObject.AddComponent<Touchable>();
				tOut.isTappable = true;
				tOut.passThroughToWorldOnDrag = true;
				tOut.requiresTapToSelect = false;
				tOut.isSelectable = false;
				tOut.isHoverable = false;
				tOut.isRotatable = false;
				tOut.colliderRef = bc;
				tOut.UsesTouchLayerID = "34325";
				InteractableEmote ie = pieceObject.AddComponent<InteractableEmote>();
				ie.sharedTapEmoteID = _currentPersistentEmoteDef.sharedChildrenDefIDs[0];
				ie.sharedTapEmoteIndex = i;
			} 
		}
		// The local player's edible emote becomes one tappable object handled by EdibleEmote.
		if( _actor.IsLocal && _currentPersistentEmoteDef.isEdible )
		{
			BoxCollider bc = _currentPersistentEmoteObject.AddComponent<BoxCollider>();
			Touchable tOut = _currentPersistentEmoteObject.AddComponent<Touchable>();
			tOut.isTappable = true;
			tOut.passThroughToWorldOnDrag = true;
			tOut.requiresTapToSelect = false;
			tOut.isSelectable = false;
			tOut.isHoverable = false;
			tOut.isRotatable = false;
			tOut.colliderRef = bc;
			tOut.UsesTouchLayerID = "34325";
			_currentPersistentEmoteObject.AddComponent<EdibleEmote>();
		}
		// Cleared on full success and by the unload check above. Earlier exits leave the handle
		// set, so ShowEmote keeps rejecting persistent emotes.
		_loadPersistentEmoteCoroutine = null;
	}

	/// <summary>
	/// The root starts inactive so pieces do not appear while loading. One fixed def is built by
	/// CottonCandy_GM; others take one piece per slot, chosen by the indices SharedUtils derives
	/// from inOptionalData.
	/// </summary>
	private IEnumerator BuildPersistentEmoteFromLists( string inOptionalData )
	{
		_currentPersistentEmoteObject = new GameObject( _currentPersistentEmoteDef.defName );
		_currentPersistentEmoteObject.SetActive( false );
		if( _currentPersistentEmoteDef.defID == "37896" )
		{
			yield return GCR.instance.StartCoroutine( CottonCandy_GM.BuildCottonCandyEmote( _currentPersistentEmoteDef.defID, inOptionalData, _currentPersistentEmoteObject ) );
		}
		else
		{
			List<List<string>> bundleIDLists = SharedUtils.GetPersistentEmoteBundleIDsWithEmoteDefID( _currentPersistentEmoteDef.defID );
			int[] indicies = SharedUtils.GetPersistentEmoteIndicesFromInt( inOptionalData );

			for( int i = 0; i < bundleIDLists.Count; ++i )
			{
				List<string> manifestDefIDs = bundleIDLists[ i ];

				if( manifestDefIDs.Count <= 0 ) { continue; }

				// Empty slots and unknown bundle defs are skipped, so a slot may end with no
				// piece.
				BundleIDDef emotePieceDef = ChartDataObject<BundleIDDef, BundleIDChartData>.GetDefWithDefID( manifestDefIDs[ indicies[ i ] ] );

				if( emotePieceDef == null ) { continue; }

				GameObject emotePiece = null;
				yield return GCR.instance.StartCoroutine(
				BundleManager.instance.LoadBundledAsset<GameObject>(
				emotePieceDef.path,
				(GameObject loadedAsset) => { emotePiece = loadedAsset; }, BundleLoadType.InstantiateAsset, BundleQueue.UI ) );

				if( emotePiece )
				{
					emotePiece.transform.parent = _currentPersistentEmoteObject.transform;
				}
			} 
		}
		_currentPersistentEmoteObject.transform.localScale = Vector3.one * _currentPersistentEmoteDef.scale;
		_currentPersistentEmoteObject.SetActive( true );
	}

	/// <summary>
	/// Only the Active-to-Off transition does work, so this is a no-op when nothing is shown.
	/// </summary>
	public void HidePersistentEmote()
	{
		CurrentPersistentEmoteState = PersistentEmoteState.Off;
	}

	private enum PersistentEmoteState
	{
		Off,
		Active
	}
	/// <summary>
	/// Leaving Active clears the def and destroys the model; entering Active has no side effects.
	/// </summary>
	private PersistentEmoteState CurrentPersistentEmoteState
	{
		get { return _currentPersistentEmoteState; }
		set
		{
			if( _currentPersistentEmoteState == value ) { return; }

			switch( _currentPersistentEmoteState )
			{
				case PersistentEmoteState.Active:
					_currentPersistentEmoteDef = null;
					if( _currentPersistentEmoteObject != null )
					{
						Object.Destroy( _currentPersistentEmoteObject );
						_currentPersistentEmoteObject = null;
					}
					break;
			}

			_currentPersistentEmoteState = value;
		}
	}

	/// <summary>
	/// The model spins 40 degrees per second about its own up axis. While the actor plays
	/// "Action_Eat" it shrinks by 1 per second, never below 0.01.
	/// </summary>
	void UpdatePersistentEmote()
	{
		if( _actorMesh == null || _actorMesh.HeadNode == null ) { return; }
		if( _currentPersistentEmoteDef == null || _currentPersistentEmoteObject == null ) { return; }

		_currentPersistentEmoteObject.transform.rotation = Quaternion.AngleAxis( 40.0f * Time.deltaTime, _currentPersistentEmoteObject.transform.up )
			* _currentPersistentEmoteObject.transform.rotation;

		if( _actorMesh.CurrentAnimationName == "Action_Eat" )
		{
			float currentScale = _currentPersistentEmoteObject.transform.localScale.x;
			currentScale -= Time.deltaTime;
			_currentPersistentEmoteObject.transform.localScale = Vector3.one * Mathf.Max( 0.01f, currentScale );

			// The stored scale never drops below 0.01, so currentScale reaches zero only on a
			// frame whose deltaTime is at least 0.01 s; the local player then clears the emote and
			// performs a fixed follow-up action.
			if( _actor.IsLocal && currentScale <= 0.0f )
			{
				ChatXtHandler.ClearPersistentEmote();

				Avatar_Local.instance.Action(
					ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID( "18637" ) );
			}
		}
	}

	public void EnableLoadingSpiral()
	{
		CurrentLoadingSpiralState = LoadingSpiralState.CreatingAvatar;
	}
	public void DisableLoadingSpiral()
	{
		CurrentLoadingSpiralState = LoadingSpiralState.Off;
	}

	private enum LoadingSpiralState
	{
		Off,
		CreatingAvatar
	}
	private LoadingSpiralState CurrentLoadingSpiralState
	{
		get { return _currentLoadingSpiralState; }
		set
		{
			if( _currentLoadingSpiralState == value ) { return; }

			switch( _currentLoadingSpiralState )
			{
				case LoadingSpiralState.CreatingAvatar:
					if( loadingSpiralTrans != null && loadingSpiralTrans.gameObject != null )
					{
						loadingSpiralTrans.gameObject.SetActive( false );
					}
					break;
			}

			_currentLoadingSpiralState = value;

			switch( _currentLoadingSpiralState )
			{
				case LoadingSpiralState.CreatingAvatar:
					if( loadingSpiralTrans != null && loadingSpiralTrans.gameObject != null )
					{
						loadingSpiralTrans.gameObject.SetActive( true );
					}
					break;
			}
		}
	}

	/// <summary>
	/// Nothing updates, timers included, without an active camera, the actor and the local avatar.
	/// </summary>
	public override void MUpdate()
	{
        if (Camera3D.instance == null || Camera3D.instance.cachedCamera == null || Camera3D.instance.cachedCamera.gameObject.activeInHierarchy == false || _actor == null || Avatar_Local.instance == null )
        {
            return;
        }

        sortID = _actor.transform.position.z;
		// The bubble timer runs before the throttle, so countdowns keep real time on low-quality
		// devices.
		if( CurrentBubbleState != BubbleState.Off && _currentBubbleTimer != null )
		{
			_currentBubbleTimer = _currentBubbleTimer - Time.deltaTime;
			if( _currentBubbleTimer <= 0.0f )
			{
				CurrentBubbleState = GetCurrentBubbleOffState();
			}
		}

		// On low-quality devices everything below runs only when _updateTimer has run out, about
		// every 0.05 s.
		if( (int)CorePlatformManager.DeviceQuality <= (int)DeviceQuality.Low )
		{
			_updateTimer -= Time.deltaTime;
			if( _updateTimer > 0.0f ) { return; }
			_updateTimer = _updateTime;

			_updateTimer -= Time.deltaTime;
		}

		if( CurrentBubbleState != BubbleState.Off )
		{
			UpdateCurrentBubblePosition();
		}
        // Offscreen tags run after bubble positioning so they can move the bubble to the screen
        // edge; they run only in the level whose ID is checked here.
        bool isInChapala = SingletonManagerBase<RoomManager>.instance.CurrentLevelID == "47595";
        if (isInChapala)
        {
            UpdateOffscreenTags();
        }       

        if( CurrentNameBarState != NameBarState.Off )
        {
            // Sliding, loading, world-exit moves and an unfinished mesh hide the bar; the local
            // actor's bar is always shown otherwise.
            if( _actor.Mover.State == ActorMoverState.Slide
				|| CoreLoadingManager.IsLoading
				|| _actor.Mover.State == ActorMoverState.WorldExitTransition
				|| _actor.Mover.State == ActorMoverState.WorldExitTransitionNoSync )
			{
				nameBarCanvasGroup.gameObject.SetActive( false );
			}
			else if( _actor.Mesh.finishedBuilding == false )
			{
				nameBarCanvasGroup.gameObject.SetActive( false );
			}
			else if( _actor.IsLocal )
			{
				nameBarCanvasGroup.gameObject.SetActive( true );
			}
			else if( TouchManager.instance.TouchHold == true && nameBarCanvasGroup.alpha == 0.0f )
			{
				nameBarCanvasGroup.gameObject.SetActive( false );
			}
			else if( _actor.IsLocal == false )
			{ 
				Vector3 cameraPos = PlayerCamera.instance.CachedCamera.transform.position;
				Vector3 actorPos = _actorMesh.OffsetBase.position;
				Vector3 localUserPos = Avatar_Local.instance.Mesh.OffsetBase.position;
				float fSqrMag = (cameraPos - actorPos).sqrMagnitude;
				// Alpha is recalculated only when the camera distance changes. The fade lerp and
				// the selection timer below still run every frame.
				if(!Mathf.Approximately(fSqrMag, _lastNameBarSqrDistance))
				{
					_lastNameBarSqrDistance = fSqrMag;

					float distance = Vector3.Distance( cameraPos, actorPos );
					// Alpha is one minus SharedUtils.GetPercentage over the 8 to 30 range; a
					// game-controlled camera forces 1, and anything below 0.5 drops to 0.
					float namebarAlpha = 1.0f - SharedUtils.GetPercentage( distance, 8, 30 );

					if( PlayerCamera.instance != null && PlayerCamera.instance.Mode == PlayerCameraMode.GameControlled)
					{
						namebarAlpha = 1.0f;
					}

                    if (namebarAlpha<0.5)
                    {
                        namebarAlpha = 0;
                    }

                    // Hidden when this actor is within 5 units of the local avatar, behind it in z
                    // and within 2 units in x, so the bar does not cover the local player.
                    distance = Vector3.Distance(localUserPos, actorPos);
                    if (distance <= 5 && localUserPos.z < actorPos.z && Mathf.Abs(localUserPos.x - actorPos.x) <= 2)
                    {
                        namebarAlpha = 0;
                    }

					// A touch hold hides every bar except buddies'.
					if( TouchManager.instance.TouchHold == true && IsBuddy == false)
					{
						namebarAlpha = 0.0f;
					}
					_nameBarTargetAlpha = namebarAlpha;
				}

					// Activation follows the live alpha; a bar that fades fully out is also
					// deselected and reset.
					if( nameBarCanvasGroup.alpha == 0.0f && nameBarCanvasGroup.gameObject.activeSelf )
					{
						nameBarCanvasGroup.gameObject.SetActive( false );
						SetNameBarSelected( false );
						nameBarTrans.localPosition = CoreSharedUtils.Zero;
						nameBarTrans.localScale = CoreSharedUtils.One;

					}
					else if( nameBarCanvasGroup.alpha > 0.0f && nameBarCanvasGroup.gameObject.activeSelf == false )
					{
						nameBarCanvasGroup.gameObject.SetActive( true );
					}

					// Low-quality devices snap to 0 or 1; others lerp at 4·deltaTime per frame,
					// e.g. 1 toward 0 at 0.016 s gives 0.936, and values under 0.01 snap to 0.
					if( (int)CorePlatformManager.DeviceQuality <= (int)DeviceQuality.Low )
					{
						if( _nameBarTargetAlpha == 0.0f )
						{
							nameBarCanvasGroup.gameObject.SetActive( false );
							nameBarCanvasGroup.alpha = 0;
						}
						else
						{
							nameBarCanvasGroup.gameObject.SetActive( true );
							nameBarCanvasGroup.alpha = 1;
						}
					}
					else if( nameBarCanvasGroup.alpha != _nameBarTargetAlpha * 1.0f )
					{
						nameBarCanvasGroup.alpha =
							Mathf.Lerp( nameBarCanvasGroup.alpha, _nameBarTargetAlpha * 1.0f, Time.deltaTime * 4.0f );
						if( nameBarCanvasGroup.alpha < 0.01f )
						{
							nameBarCanvasGroup.alpha = 0.0f;
						}
					}
					if( _nameBarSelectedTimer > 0.0f )
					{
						_nameBarSelectedTimer -= Time.deltaTime;
						if( _nameBarSelectedTimer <= 0.0f )
						{
							SetNameBarSelected( false );
						}
					}
			}

			// Runs for every actor with a name bar, local included.
			UpdateNameBarPosition();
		}

		if( CurrentLoadingSpiralState != LoadingSpiralState.Off )
		{
			UpdateLoadingSpiralPosition();
		}

		UpdatePersistentEmote();
	}
	private Transform BaseNode
	{
		get
		{
			if( _baseNode == null ) { _baseNode = _actorMesh.OffsetBase; }
			return this._baseNode;
		}
	}
	/// <summary>
	/// Prefers the mesh's chat bubble node, then the head, then OffsetBase.
	/// </summary>
	private Transform ChatBubbleNode
	{
		get
		{
			if( _actorMesh.ChatBubbleNode != null ) { return _actorMesh.ChatBubbleNode; }
			if( _actorMesh.HeadNode != null ) { return _actorMesh.HeadNode; }
			return _actorMesh.OffsetBase;
		}
	}
	/// <summary>
	/// Uses the node's y and z, and its x only when the actor asks for it, else the base x. The
	/// screen depth is dropped in the Vector2 result.
	/// </summary>
	private Vector2 GetUIPositionWithNode( Transform inNode )
	{
		Vector3 pos = PlayerCamera.instance.CachedCamera.WorldToScreenPoint(
			new Vector3( ( _actor.usesChatNodeX ) ? inNode.position.x : BaseNode.position.x, inNode.position.y, inNode.position.z ) );
		return pos;
	}
	private RectTransform GetBubbleTransform( BubbleState inState )
	{
		switch( inState )
		{
			case BubbleState.Chat:
			case BubbleState.ChatEllipsis:
			case BubbleState.HostPVP:
			case BubbleState.HostPVPChat:
			case BubbleState.HostTrade:
			case BubbleState.HostTradeChat:
				return chatBubbleTrans;

			case BubbleState.Thought:
				return thoughtBubbleTrans;

			case BubbleState.Emote:
				return emoteBubbleTrans;

			default:
				return null;
		}
	}
	private RectTransform GetCurrentBubbleTransform()
	{
		return GetBubbleTransform( CurrentBubbleState );
	}
	/// <summary>
	/// Host chat falls back to the host offer; every other state falls back to Off.
	/// </summary>
	private BubbleState GetCurrentBubbleOffState()
	{
		switch( CurrentBubbleState )
		{
			// If you want this to always remain on (like chat), then return the "On" state, otherwise return the "Off" state
			case BubbleState.HostPVPChat:
				return BubbleState.HostPVP;
			case BubbleState.HostTradeChat:
				return BubbleState.HostTrade;
			default:
				return BubbleState.Off;
		}
	}

	public void OnNameBarPress()
	{
		nameBarBG.color = SharedUtils.SetColor( 0, 0, 0, 100 );
	}

	public void OnNameBarRelease()
	{
		nameBarBG.color = SharedUtils.SetColor( 0, 0, 0, 100 );
	}

	/// <summary>
	/// The local actor's bar opens the XP window and returns before the click sound. For others,
	/// the first click selects the bar and starts its 2-second timer, and a click while selected
	/// opens the buddy card.
	/// </summary>
	public void OnNameBarClick()
	{
		if( _actor.IsLocal )
		{
			UI_Window_UserXP.OpenWindow();
			return;
		}
		else
		{
			if( _currentNameBarState == NameBarState.Selected )
			{
				OpenBuddyCard();

				SetNameBarSelected( false );
			}
			else if( _currentNameBarState == NameBarState.Standard )
			{
				SetNameBarSelected( true );
			}
		}
		CoreAudioManager.PlaySound( clickSound, 0, null );
	}

	public void OnHostCloseButtonClick()
	{
		if( CurrentBubbleState == BubbleState.HostPVP
			|| CurrentBubbleState == BubbleState.HostPVPChat )
		{
			CloseHostPVP();
		}
		else if( CurrentBubbleState == BubbleState.HostTrade
			|| CurrentBubbleState == BubbleState.HostTradeChat )
		{
			CloseHostTrade();
		}
	}

	/// <summary>
	/// Hides the offer, and when this actor is the local user also tells the server to clear the
	/// hosted PVP.
	/// </summary>
	public void CloseHostPVP()
	{
		HideHostPVPBubble();

		int? sfsID = CachedSFSUserID;
		if( sfsID == UserInfo.Me.User.sfsUserId &&
			sfsID != null )
		{
			ChatXtHandler.ClearHostPvp();
		}
	}

	public void CloseHostTrade()
	{
		HideHostTradeBubble();
	}

	/// <summary>
	/// Only non-local actors act here; a trade is blocked with a popup when the local user cannot
	/// trade.
	/// </summary>
	public void OnHostAcceptButtonClick()
	{
		int? sfsID = CachedSFSUserID;
		if( sfsID != UserInfo.Me.User.sfsUserId ||
			sfsID == null )
		{
			if( CurrentBubbleState == BubbleState.HostPVP
				|| CurrentBubbleState == BubbleState.HostPVPChat )
			{
				MinigameXtHandler.JoinHostedPVP( _actor.info.userName, _actor.info.hostPvpDef.defID );
			}
			else if( CurrentBubbleState == BubbleState.HostTrade
				|| CurrentBubbleState == BubbleState.HostTradeChat )
			{
				if( UserInfo.Me.CanTrade == false )
				{
					AJPWWindowManager.QueuePopupOK( LocalizationChartData.GetString( "34788" ), LocalizationChartData.GetString( "17640" ) );
					return;
				}
				UI_Window_Trade_Request.Open( _actor.userInfo, _currentHostTradeItem );
			}
		}
	}

	public void OpenBuddyCard()
	{
		UI_BuddyCard.Open( _actor.info.userName );
	}
	/// <summary>
	/// Screen pixels are divided by the canvas scale factor to get canvas units, e.g. (800, 600) at
	/// scale 2 gives (400, 300). The position is written only when it moves by 0.1 units or more.
	/// </summary>
	private void UpdateNameBarPosition()
	{
		if( nameBarCanvasGroup.gameObject.activeSelf == false ) { return; }

		float canvasScale = UI_Actor_Canvas.instance.canvas.scaleFactor;
		Vector3 namebarPos = GetUIPositionWithNode(  BaseNode ) / canvasScale;
		if( _lastNameBarPos == null || Vector3.SqrMagnitude( _lastNameBarPos.Value - namebarPos ) >= 0.01f )
		{
			_lastNameBarPos = namebarPos;
            nameBarPanelTrans.anchoredPosition = namebarPos;
        }
	}
	private void UpdateLoadingSpiralPosition()
	{
		float canvasScale =  UI_Actor_Canvas.instance.canvas.scaleFactor;
        loadingSpiralTrans.anchoredPosition = GetUIPositionWithNode( BaseNode ) / canvasScale;
	}

	/// <summary>
	/// Points at or behind the camera plane are pushed just in front by removing 1.01 of their
	/// forward component, so they project on the correct side. Example: forward (0,0,1), offset
	/// (3,0,-2) becomes (3,0,0.02), to the right.
	/// </summary>
	static Vector2 WorldToScreenPointProjected( Camera inCam, Vector3 inWorldPos )
	{
		Vector3 camForward = inCam.transform.forward;
		Vector3 camToPoint = inWorldPos - inCam.transform.position;
		float forwardDot = Vector3.Dot( camForward, camToPoint );

		if( forwardDot <= 0.0f )
		{
			Vector3 behindOffset = camForward * forwardDot * 1.01f;
			inWorldPos = inCam.transform.position + ( camToPoint - behindOffset );
		}

		return RectTransformUtility.WorldToScreenPoint( inCam, inWorldPos );
	}

	/// <summary>
	/// The angle is measured from screen up. Distances to the horizontal and vertical edges are the
	/// half-sizes minus the buffer over |cos| and |sin|, and the smaller wins. Example: 1000×600,
	/// buffer 30, pointing right gives 470, at (970, 300).
	/// </summary>
	static Vector3 ScreenPointEdgeClamp( Vector2 inScreenRes, Vector2 inScreenPos, float inEdgeBuffer, out float inAngleDeg )
	{
		Vector2 centerScreenPos = new Vector2( inScreenRes.x / 2, inScreenRes.y / 2 );

		Vector2 offsetScreenDir = ( inScreenPos - centerScreenPos ).normalized;

		float screenAngle = Mathf.Atan2( offsetScreenDir.x, offsetScreenDir.y );

		float screenEdgeDistance0 = Mathf.Abs( ( centerScreenPos.y - inEdgeBuffer ) / Mathf.Cos( screenAngle ) );
		float screenEdgeDistance1 = Mathf.Abs( ( centerScreenPos.x - inEdgeBuffer ) / Mathf.Cos( screenAngle + Mathf.PI / 2 ) );

		float screenEdgeDistance = Mathf.Min( screenEdgeDistance0, screenEdgeDistance1 );

		inAngleDeg = screenAngle * Mathf.Rad2Deg;

		return centerScreenPos + offsetScreenDir * screenEdgeDistance;
	}

	/// <summary>
	/// Static state shared by every instance: the first instance to run each frame resets the zone
	/// counts, and later ones add to them.
	/// </summary>
	static int _offscreenEdgeLastFrame = -1;
	static int[] _offscreenEdgeCount = new int[ 4 ];

	/// <summary>
	/// Keys run 0, 4, ... 360 (91 entries), so rounding up to 360 always has a key.
	/// </summary>
	static Dictionary<int, int> _offscreenZoneCount = null;
	static int _offscreenZoneDegrees = 4;

	/// <summary>
	/// When the projected base lies outside the viewport, the tag fades in at the screen edge in
	/// the actor's direction, and any active bubble is moved there too.
	/// </summary>
	void UpdateOffscreenTags()
	{
		if( _offscreenEdgeLastFrame != Time.frameCount )
		{
			_offscreenEdgeLastFrame = Time.frameCount;
			if( _offscreenZoneCount == null )
			{
				_offscreenZoneCount = new Dictionary<int, int>();
				for( int i = 0; i <= 360; i += _offscreenZoneDegrees )
				{
					_offscreenZoneCount.Add( i, 0 );
				}
			}
			for( int i = 0; i <= 360; i += _offscreenZoneDegrees )
			{
				_offscreenZoneCount[ i ] = 0;
			}
		}
		if( imageOffscreenTagAvatarIcon.texture != _actor.AvatarIcon )
		{
			imageOffscreenTagAvatarIcon.texture = _actor.AvatarIcon;
		}

		float canvasScale = UI_Actor_Canvas.instance.canvas.scaleFactor;
		Vector2 screenPos = WorldToScreenPointProjected( PlayerCamera.instance.CachedCamera, BaseNode.position ) / canvasScale;
		Vector2 viewportPos = PlayerCamera.instance.CachedCamera.ScreenToViewportPoint( screenPos );
		if( viewportPos.x <= 0.0f || viewportPos.x >= 1.0f || viewportPos.y <= 0.0f || viewportPos.y >= 1.0f )
		{
			RectTransform canvasSize = UI_Actor_Canvas.instance.canvas.transform as RectTransform;
			Vector2 screenRes = canvasSize.sizeDelta;
			
			Vector2 screenMidPoint = new Vector2( screenRes.x / 2, screenRes.y / 2 );
			Vector2 offsetScreenDir = ( screenPos - screenMidPoint ).normalized;
			float screenAngle = (float)( Mathf.Atan2( offsetScreenDir.x, offsetScreenDir.y ) / System.Math.PI * 180 );
			if( screenAngle < 0.0f )
			{
				screenAngle += 360.0f;
			}
			// System.Math.Round rounds halves to even, so 90 degrees (22.5 zones) maps to zone 88
			// and 93.7 degrees maps to 92.
			int zoneRounded = (int)( System.Math.Round( screenAngle / _offscreenZoneDegrees ) * _offscreenZoneDegrees );
			if( zoneRounded > 360 )
			{
				zoneRounded = 0; 
			}
			_offscreenZoneCount[ zoneRounded ]++;

			rectOffscreenTag.gameObject.SetActive( true );
			float alpha = Mathf.Lerp( _offscreenLastAlpha, 1.0f, Time.deltaTime * 3 );
			_offscreenLastAlpha = alpha;
			canvasGroupOffscreenTag.alpha = alpha;

			// Each actor already counted in the same zone this frame pushes this tag 10 units
			// further in, plus 50 while a bubble is shown; the inset eases toward that at
			// 1·deltaTime.
			float edgeBuffer = ( _offscreenZoneCount[ zoneRounded ] * 10 );
			if( CurrentBubbleState != BubbleState.Off )
			{
				edgeBuffer += 50;
			}
			float edgeBufferLerp = Mathf.Lerp( _offscreenLastEdgeBuffer, edgeBuffer, Time.deltaTime );
			_offscreenLastEdgeBuffer = edgeBufferLerp;

			float screenOffScreenAngle = 0.0f;
			Vector2 edgeScreenPos = ScreenPointEdgeClamp( screenRes, screenPos, 30.0f + edgeBufferLerp, out screenOffScreenAngle );
			rectOffscreenTag.anchoredPosition = edgeScreenPos;

			if( CurrentBubbleState != BubbleState.Off )
			{
				RectTransform currentBubble = GetCurrentBubbleTransform();
				currentBubble.anchoredPosition = edgeScreenPos;
			}
		}
		else if( _offscreenLastAlpha > 0 )
		{
			float alpha = Mathf.Lerp( _offscreenLastAlpha, 0.0f, Time.deltaTime * 3 );
			_offscreenLastAlpha = alpha;
			canvasGroupOffscreenTag.alpha = alpha;

			float edgeBuffer = 5.0f;
			float edgeBufferLerp = Mathf.Lerp( _offscreenLastEdgeBuffer, edgeBuffer, Time.deltaTime );
			_offscreenLastEdgeBuffer = edgeBufferLerp;
		}
		else
		{
			_offscreenLastEdgeBuffer = 5.0f;
			_offscreenLastAlpha = 0.0f;
			rectOffscreenTag.gameObject.SetActive( false );
		}
	}

	private void UpdateCurrentBubblePosition()
	{
		if( CurrentBubbleState == BubbleState.Off ) { return; }
		float canvasScale = UI_Actor_Canvas.instance.canvas.scaleFactor;
		RectTransform currentBubble = GetCurrentBubbleTransform();
		currentBubble.anchoredPosition = GetUIPositionWithNode( ChatBubbleNode ) / canvasScale;
	}

	/// <summary>
	/// Uses the user name when the local setting asks for it and no avatar-create window is open,
	/// otherwise the localized name. A missing userInfo keeps the previous value; no actor info
	/// gives null.
	/// </summary>
	public string SettingsBasedUsername
	{
		get
		{
			if( _actor != null && _actor.info != null)
			{
				if( UserInfo.Me.BarIsUserName && UI_Window_AvatarCreate.instance == null )
				{
					if( _actor.info.userInfo != null )
					{
						_settingsBasedUsername = _actor.info.userInfo.GetUserName( true );
					}
				}
				else
				{
					_settingsBasedUsername = _actor.info.LocalizedName;
				}
				return _settingsBasedUsername;
			}
			return null;
		}
	}
	/// <summary>
	/// Clearing the cached def makes buddy changes pick a different background.
	/// </summary>
	private void OnNameBarRefresh( Message inMessage )
	{
		_currentNameBarDef = null;
		UpdateNameBarTexture();
		UpdateNameBarCrest();
		UpdateNameBarText();
	}
	private void OnRename( AvatarRenameMessage inMessage )
	{
		UpdateNameBarText();
	}
	private void OnMemberPromotion( AvatarMemberPromotionMessage inMessage )
	{
		UpdateNameBarText();
	}
	/// <summary>
	/// Local actor only. The fill animates from the old fraction to the new one over 2 s; on a
	/// level-up it goes to full and OnProgressFinished continues. Example: 40/100 to a new level at
	/// 10/200 gives 0.4 to 1, then 1 to 0.05.
	/// </summary>
	private void OnPackPointUpdate( PackPointUpdateMessage inMessage )
	{
		if( _isLocal )
		{
			bool didLevelUp = inMessage.PreviousLevel != inMessage.Level;
			float prevFill = 0.0f;
			if( inMessage.PreviousPointsTowardNext != 0 )
			{
				prevFill = inMessage.PreviousPointsTowardNext / (float)inMessage.PreviousPointsNeeded;
			}
			float targetFill = 0.0f;
			if( didLevelUp )
			{
				targetFill = 1.0f;
			}
			else
			{ 
				if( inMessage.PointsTowardNext != 0 )
				{
					targetFill = inMessage.PointsTowardNext / (float)inMessage.PointsNeeded;
				}
			}
			imageLevelProgress.fillAmount = prevFill;
			DOTween.To( () => imageLevelProgress.fillAmount, x => imageLevelProgress.fillAmount = x, targetFill, 2 ).SetEase( Ease.Linear ).OnComplete( () => { OnProgressFinished( inMessage ); } );
		}
	}

	/// <summary>
	/// The refresh is deferred through LCR.instance.DoAfterThreeYields rather than run at once.
	/// </summary>
	public void OnPackJoin( PackJoinMessage msg )
	{
		if( msg.Success == false ) { return; }

		if( msg.Member.username == UserInfo.Me.UserName )
		{
			LCR.instance.DoAfterThreeYields( () =>
			{
				UpdateNameBarTexture();
				UpdateNameBarCrest();
				UpdateNameBarText();
			} );
		}
	}
	/// <summary>
	/// Shared by three pack messages; deferred the same way as OnPackJoin.
	/// </summary>
	private void OnPackChange( IMessage inMessage )
	{
		LCR.instance.DoAfterThreeYields( () =>
		{
			UpdateNameBarTexture();
			UpdateNameBarCrest();
			UpdateNameBarText();
		} );
	}
	
	/// <summary>
	/// Stores the new level on the user info before redrawing the text.
	/// </summary>
	private void OnPackPointLevelUpdate( LevelUpdateMessage msg )
	{
		_actor.userInfo.level = msg.Level;
		UpdateNameBarText();
	}

	/// <summary>
	/// Runs after the 2-second tween; on a level-up it moves from the current fill down to the new
	/// level's fraction over 1 s.
	/// </summary>
	private void OnProgressFinished( PackPointUpdateMessage inMessage )
	{
		UpdateNameBarText();
		bool didLevelUp = inMessage.PreviousLevel != inMessage.Level;
		if( didLevelUp )
		{
			float targetFill = (float)inMessage.PointsTowardNext / (float)inMessage.PointsNeeded;
			DOTween.To( () => imageLevelProgress.fillAmount, x => imageLevelProgress.fillAmount = x, targetFill, 1 ).SetEase( Ease.Linear );
		}
	}
	
	/// <summary>
	/// Losing focus outside the editor closes any host offer shown on this actor; for the local
	/// user that also clears the hosted PVP on the server.
	/// </summary>
	private void OnApplicationFocus( bool hasFocus )
	{
		if( hasFocus == false && Application.isEditor == false )
		{
			OnHostCloseButtonClick();
		}
	}

    public void OnPackCrestChange( PackCrestChangeMessage msg )
    {
        if( msg.Success == false ) { return; }

        UpdateNameBarCrest();
    }
}
