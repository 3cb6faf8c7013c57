/*
 * Draws and positions the overhead UI for one actor: a name bar, one speech-style bubble at a time
 * (chat, ellipsis, thought, emote or host-PVP invite), a loading spiral and a 3D persistent emote
 * attached to the actor's mesh. InitWithActor must be called first. It stores the actor and mesh,
 * hides every bubble, subscribes to network and buddy messages, and starts InitRoutine, which
 * turns the name bar on once actor info exists. Each element is driven by a private enum state
 * whose property setter switches the old element off and the new one on; the public Show and Hide
 * methods mostly just change these states. MUpdate runs each frame: it counts down the bubble
 * timer, projects mesh nodes to screen space to place active elements, scales or hides a remote
 * actor's name bar by camera and local-avatar distance, and spins the persistent emote. Emote and
 * icon assets load in coroutines started on GCR.instance, and the relevant def is checked again
 * after each load.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds per-actor state only; the camera, canvas, local avatar, user settings and buddy list are
/// read from singletons each time they are needed.
/// </summary>
[ManagedBehaviourManager("WindowManager")]
public class UI_Actor2 : ManagedBehaviour
{
    //-----------------------------------------
    // Enums
    //-----------------------------------------
    private enum BubbleState
    {
        /// <summary>
        /// Only one bubble state is current at a time. Chat, ChatEllipsis, HostPVP and HostPVPChat
        /// all share chatBubbleTrans (see GetBubbleTransform), while Off has no transform.
        /// </summary>
        Off,
        Chat,
        ChatEllipsis,
        Thought,
        Emote,
        HostPVP,
        HostPVPChat
    }

    /// <summary>
    /// Selected is entered only through SetNameBarSelected, which writes the field directly and
    /// skips the property setter, so selecting never toggles nameBarTrans.
    /// </summary>
    private enum NameBarState
    {
        Off,
        Standard,
        Selected
    }

    private enum LoadingSpiralState
    {
        /// <summary>
        /// CreatingAvatar is the only state that shows loadingSpiralTrans.
        /// </summary>
        Off,
        CreatingAvatar
    }

    private enum PersistentEmoteState
    {
        /// <summary>
        /// Leaving Active destroys the emote object; entering Active has no side effect of its own.
        /// </summary>
        Off,
        Active
    }

    //-----------------------------------------
    // Private Fields
    //-----------------------------------------

    private int?                _cachedSFSUserID                = null;
    private BubbleState         _currentBubbleState             = BubbleState.Off;
    /// <summary>
    /// Seconds left before the current bubble ends. Null means no limit: HostPVP sets none, so it
    /// stays until hidden.
    /// </summary>
    private float?              _currentBubbleTimer             = null;
    private NameBarState        _currentNameBarState            = NameBarState.Off;
    private LoadingSpiralState  _currentLoadingSpiralState      = LoadingSpiralState.Off;
    private PersistentEmoteState _currentPersistentEmoteState   = PersistentEmoteState.Off;

    private ActorBase _actor                    = null;
    private ActorMesh _actorMesh                = null;
    /// <summary>
    /// Seconds left in the Selected name bar state. -1 means no countdown is running; only
    /// MUpdate's remote-actor branch decrements it.
    /// </summary>
    private float _badgeSelectedTimer           = -1f;           
    /// <summary>
    /// Length of the Selected window in seconds, copied into _badgeSelectedTimer by
    /// SetNameBarSelected(true).
    /// </summary>
    private float _badgeSelectedTime            = 2;

    //-----------------------------------------
    // Public Fields
    //-----------------------------------------

    //-------------------
    // Name Badge
    //-------------------

    public RectTransform nameBarPanelTrans;
    public RectTransform nameBarTrans;
    public Image    nameBarBG;
    public CanvasGroup nameBarCanvasGroup;
    public Text     nameBarText;
    /// <summary>
    /// Candidate name bar backgrounds, matched by sprite name against NameBadgeDef.assetName.
    /// </summary>
    public Sprite[] namebars;
    public Image nameBadgeBG;
    public Image badgeIcon;
    public Sprite spriteIsLocalPlayer;
    public Sprite spriteIsAJPremiumMember;

    //-------------------
    // Chat Bubble
    //-------------------

    public RectTransform chatBubbleTrans;
    public Image        chatBubbleBG;
    public Text         chatBubbleChatText;
    public Text         chatBubbleTitleText;
    /// <summary>
    /// Width is rewritten by AdjustChatTextWidth after every bubble state change.
    /// </summary>
    public LayoutElement chatBubbleChatTextLayout;

    //-------------------
    // Thought Bubble
    //-------------------

    public RectTransform thoughtBubbleTrans;
    public Text         thoughtBubbleChatText;

    //-------------------
    // Emote Bubble
    //-------------------

    public RectTransform emoteBubbleTrans;
    public Image         emoteBubbleIcon;

    /// <summary>
    /// Set by ShowEmote before its sprite loads. It is cleared whenever the bubble leaves the Emote
    /// state, which is also what lets the same emote be shown again later.
    /// </summary>
    private AvatarEmoteDef _currentEmoteBubbleDef = null;
    /// <summary>
    /// Set by ShowEmote for persistent emotes and cleared when PersistentEmoteState leaves Active;
    /// the load coroutines stop when they find it null.
    /// </summary>
    private AvatarEmoteDef _currentPersistentEmoteDef = null;

    /// <summary>
    /// Either instantiated whole from a bundle or built as a root with loaded pieces under it;
    /// destroyed by the persistent-emote setter.
    /// </summary>
    private GameObject  _currentPersistentEmoteObject = null;
    //-------------------
    // Host PVP Bubble
    //-------------------

    public RectTransform hostPVPBubbleCloseButtonTrans;
    public RectTransform hostPVPBubbleAcceptButtonTrans;
    public RawImage      hostPVPBubbleIcon;

    /// <summary>
    /// Must be set before entering HostPVP, because the bubble setter and UpdateHostPVPBubbleIcon
    /// both read it.
    /// </summary>
    MiniGameDef      _currentHostPVPMiniGameDef = null;

    //-------------------
    // Loading Spiral
    //-------------------

    public RectTransform loadingSpiralTrans;

    //-------------------
    // Other
    //-------------------

    string          _settingsBasedUsername = null;
    /// <summary>
    /// Cached on the first read of CurrentNameBarDef and reused after that.
    /// </summary>
    NameBadgeDef    _currentNameBarDef = null;
    NameBadgeDef    _selectedNameBarDef = null;

    /// <summary>
    /// Handle of the running persistent-emote load, so that a newer ShowEmote can stop an older
    /// load before starting its own.
    /// </summary>
    Coroutine       _loadPersistentEmoteCoroutine = null;

    /// <summary>
    /// Copied from the actor's world z each MUpdate, but only once the early-return checks pass.
    /// </summary>
    public float    sortID { get; private set; }

    /// <summary>
    /// Lazily cached copy of the mesh's offsetBase; see BaseNode.
    /// </summary>
    Transform _baseNode;

    //-----------------------------------------
    // Public Properties
    //-----------------------------------------

    public string SettingsBasedUsername
    {
        // Returns null when no actor is set. Otherwise the local user's BadgeIsUserName setting
        // chooses the account user name, unless the avatar-create window is open, in which case
        // LocalizedName is always used. The backing field is rewritten on every read.
        get
        {
            if (_actor != null)
            {
                if (UserInfo.Me.BadgeIsUserName && UI_Window_AvatarCreate.instance == null)
                {
                    _settingsBasedUsername = _actor.info.userInfo.GetUserName(true);
                }
                else
                {
                    _settingsBasedUsername = _actor.info.LocalizedName;
                }
                return _settingsBasedUsername;
            }
            else
            {
                return null;
            }
        }
    }

    //-----------------------------------------
    // Private Properties
    //-----------------------------------------

    private int? CachedSFSUserID
    {
        // Reads sfsUserId once and keeps it. This requires _actor to be set, which InitWithActor
        // does before first use. A null id is read again on each access.
        get
        {
            if (_cachedSFSUserID == null)
            {
                _cachedSFSUserID = _actor.info.userInfo.sfsUserId;
            }
            return _cachedSFSUserID;
        }
    }

    private BubbleState CurrentBubbleState
    {
        get
        {
            return _currentBubbleState;
        }
        // Applies a transition in a fixed order: clear the timer, clean up the old state, swap the
        // visible transform, record the new state, recolor the chat bubble, then configure the new
        // state and size the chat text.
        set
        {
            // Setting the same state is ignored, except for HostPVP. This lets ShowHostPVPBubble,
            // and the return from HostPVPChat, re-apply the title, game name and buttons.
            if ( (_currentBubbleState == value) && (_currentBubbleState != BubbleState.HostPVP) )
            {
                return;
            }

            // Every state that needs a limit sets its own timer below, so any other state ends up
            // without one.
            _currentBubbleTimer = null;

            // Leaving Emote drops the emote def; an Emote-to-Emote change never reaches this point
            // because of the early return.
            switch (_currentBubbleState)
            {
                case BubbleState.Emote:
                    _currentEmoteBubbleDef = null;
                    break;
            }

            // The old transform must be read before _currentBubbleState changes, because
            // GetCurrentBubbleTransform reads that field. Changing between two chat-family states
            // gives the same transform, so the object stays active and the tween is not replayed.
            RectTransform oldBubbleTrans = GetCurrentBubbleTransform();
            RectTransform newBubbleTrans = GetBubbleTransform(value);

            if ((oldBubbleTrans != null) && (newBubbleTrans != oldBubbleTrans))
            {
                oldBubbleTrans.gameObject.SetActive(false);
            }

            _currentBubbleState = value;

            if ( (newBubbleTrans != null) && (newBubbleTrans != oldBubbleTrans) )
            {
                newBubbleTrans.gameObject.SetActive(true);

                // animate in
                UIUtils.PlayTweenGroup(newBubbleTrans.gameObject, 1, true, true);
            }

            // Buddy status is looked up by user name on every state change, so bubble colors
            // follow the current buddy list.
            bool buddy = (SingletonManagerBase<BuddyManager>.instance.GetBuddyByUserName(_actor.userInfo.GetUserName(false)) != null);

            switch (_currentBubbleState)
            {
                case BubbleState.Chat:
                case BubbleState.ChatEllipsis:
                case BubbleState.HostPVP:
                case BubbleState.HostPVPChat:
                    // Buddy colors take precedence over the local-actor tint. A remote non-buddy
                    // gets no color change here and keeps whatever colors the bubble last had.
                    if (buddy)
                    {
                        chatBubbleBG.color = SharedUtils.SetColor(151, 253, 156);
                        chatBubbleChatText.color = SharedUtils.SetColor(73, 103, 38);
                        chatBubbleTitleText.color = SharedUtils.SetColor(73, 103, 38);
                    }
                    else if (_actor.isLocal)
                    {
                        chatBubbleBG.color = SharedUtils.SetColor(199, 243, 255);
                    }
                    break;
            }


            // Chat and ChatEllipsis share the host-PVP bubble object, so they hide its buttons and
            // icon. HostPVP shows Accept to other players and Close to the host. HostPVPChat
            // leaves the buttons as they were.
            switch (_currentBubbleState)
            {
                case BubbleState.ChatEllipsis:
                    hostPVPBubbleAcceptButtonTrans.gameObject.SetActive(false);
                    hostPVPBubbleCloseButtonTrans.gameObject.SetActive(false);
                    hostPVPBubbleIcon.gameObject.SetActive(false);
                    // Chat-style bubbles last 8 seconds; only the ellipsis variant also plays a
                    // sound.
                    _currentBubbleTimer = 8.0f;
                    SingletonManagerBase<AudioManager>.instance.PlaySound("17969");
                    break;

                case BubbleState.Chat:
                    hostPVPBubbleAcceptButtonTrans.gameObject.SetActive(false);
                    hostPVPBubbleCloseButtonTrans.gameObject.SetActive(false);
                    hostPVPBubbleIcon.gameObject.SetActive(false);
                    _currentBubbleTimer = 8.0f;
                    break;

                case BubbleState.HostPVP:
                    hostPVPBubbleAcceptButtonTrans.gameObject.SetActive(!_actor.isLocal);
                    hostPVPBubbleCloseButtonTrans.gameObject.SetActive(_actor.isLocal);
                    hostPVPBubbleIcon.gameObject.SetActive(true);

                    // The title text is fixed here, and the body shows the localized name of the
                    // hosted mini game.
                    chatBubbleTitleText.text = "JOIN ME!";
                    chatBubbleChatText.text  = LocalizationChartData.GetString(_currentHostPVPMiniGameDef.localizedNameID);
                    break;

                case BubbleState.HostPVPChat:
                    _currentBubbleTimer = 8.0f;
                    break;

                case BubbleState.Thought:
                    _currentBubbleTimer = 8.0f;
                    break;

                case BubbleState.Emote:
                    // Requires _currentEmoteBubbleDef, which LoadAndShowEmoteBubble guarantees by
                    // checking it before setting this state.
                    _currentBubbleTimer = _currentEmoteBubbleDef.duration;
                    break;
            }

            // Runs after the state is recorded, because the width rule depends on whether the
            // state is a host-PVP one.
            AdjustChatTextWidth();
        }
    }   

    private NameBarState CurrentNameBarState
    {
        get
        {
            return _currentNameBarState;
        }
        set
        {
            if (_currentNameBarState == value)
            {
                return;
            }

            // Leaving Standard hides nameBarTrans. Selected is never left through this setter,
            // since SetNameBarSelected writes the field directly.
            switch (_currentNameBarState)
            {
                case NameBarState.Standard:
                    nameBarTrans.gameObject.SetActive(false);
                    break;
            }


            _currentNameBarState = value;

            switch (_currentNameBarState)
            {
                // Entering Standard resets any offset or scale left by earlier tweens.
                case NameBarState.Standard:
                    nameBarTrans.gameObject.SetActive(true);
                    nameBarTrans.localPosition = SharedUtils.Zero;
                    nameBarTrans.localScale = SharedUtils.One;
                    break;
            }
        }
    }

    private LoadingSpiralState CurrentLoadingSpiralState
    {
        get
        {
            return _currentLoadingSpiralState;
        }
        set
        {
            if (_currentLoadingSpiralState == value)
            {
                return;
            }

            switch (_currentLoadingSpiralState)
            {
                case LoadingSpiralState.CreatingAvatar:
                    // Both sides guard against a missing transform, so toggling the spiral is a
                    // no-op when none is assigned.
                    if (loadingSpiralTrans != null && loadingSpiralTrans.gameObject != null)
                        loadingSpiralTrans.gameObject.SetActive(false);                  
                    break;
            }


            _currentLoadingSpiralState = value;

            switch (_currentLoadingSpiralState)
            {
                case LoadingSpiralState.CreatingAvatar:
                    if (loadingSpiralTrans != null && loadingSpiralTrans.gameObject != null)
                        loadingSpiralTrans.gameObject.SetActive(true);
                    break;
            }
        }
    }

    private PersistentEmoteState CurrentPersistentEmoteState
    {
        get
        {
            return _currentPersistentEmoteState;
        }
        set
        {
            if (_currentPersistentEmoteState == value)
            {
                return;
            }

            // Turning off an active emote releases both the def and the spawned object. ShowEmote
            // relies on this by switching to Off before it assigns a new def.
            switch (_currentPersistentEmoteState)
            {
                case PersistentEmoteState.Active:
                    _currentPersistentEmoteDef = null;
                    if (_currentPersistentEmoteObject != null)
                    {
                        GameObject.Destroy(_currentPersistentEmoteObject);
                        _currentPersistentEmoteObject = null;
                    }
                    break;
            }

            _currentPersistentEmoteState = value;
        }
    }
    //-----------------------------------------
    // Private Methods - Init
    //-----------------------------------------

    public void InitWithActor(ActorBase inActor)
    {
        // Stores the actor and its mesh; every other method dereferences these.
        _actor = inActor;
        _actorMesh = inActor.Mesh;

        // Walks every BubbleState value and hides its transform. Off maps to null and is skipped.
        // The four chat states map to the same transform, so that object is simply deactivated
        // more than once.
        int[] bubbleStateValues = (int[])System.Enum.GetValues(typeof(BubbleState));

        for (int i = 0; i < bubbleStateValues.Length; ++i)
        {
            RectTransform t = GetBubbleTransform((BubbleState)bubbleStateValues[i]);
            
            if (t == null)
            {
                continue;
            }
            
            t.gameObject.SetActive(false);
        }
        
        loadingSpiralTrans.gameObject.SetActive(false);
        nameBarTrans.gameObject.SetActive(false);

        // The chat listener is registered with this actor's user id string as its third argument.
        // MOnDestroy removes it with the same value, so both calls must see the same cached id.
        MessageDispatcher.AddListener("Network.uc", OnChatServerResponse, CachedSFSUserID.ToString());
        // Buddy changes and the "Network.zs" message all re-apply the name bar texture through
        // RefreshNameBar.
        MessageDispatcher.AddListener("OnBuddyAdded", RefreshNameBar);
		MessageDispatcher.AddListener("OnBuddyRemoved", RefreshNameBar);
		MessageDispatcher.AddListener("Network.zs", RefreshNameBar);

        // The name bar is set up in a coroutine because actor info may not exist yet.
        StartCoroutine(InitRoutine());
    }

    public override void MOnDestroy()
    {
        // Removes exactly the four listeners added in InitWithActor.
        MessageDispatcher.RemoveListener("Network.uc", OnChatServerResponse, CachedSFSUserID.ToString());
        MessageDispatcher.RemoveListener("OnBuddyAdded", RefreshNameBar);
		MessageDispatcher.RemoveListener("OnBuddyRemoved", RefreshNameBar);
		MessageDispatcher.RemoveListener("Network.zs", RefreshNameBar);
    }


    /// <summary>
    /// Polls once per frame until the actor and its info exist, then sets the name bar text and
    /// texture before making it visible.
    /// </summary>
    private IEnumerator InitRoutine()
    {
        // Wait for actor data
        while (_actor == null || _actor.info == null)
        {
            yield return null;
        }

        if (_actor != null && _actor.isLocal)
        {
            // The local player's own name bar is made non-clickable; OnNameBarClick also ignores
            // clicks for the local actor.
            nameBarTrans.GetComponent<Image>().raycastTarget = false;
        }

        UpdateNameBarText();
        UpdateNameBarTexture();

        if (CurrentNameBarState == NameBarState.Off)
        {
            EnableNameBar();
        }
    }

    //-----------------------------------------
    // Public Methods - Bubble Texture
    //-----------------------------------------
    
    public void UpdateNameBarText()
    {
		nameBarText.text = SettingsBasedUsername;
    }

    public void UpdateNameBarTexture()
    {
        // Off and Standard both use the per-relationship def, so the bar is already textured
        // correctly before it is first enabled. Selected uses its own def.
        switch (_currentNameBarState)
        {
            case NameBarState.Standard:
                SetNameBarTextureWithDef(CurrentNameBarDef);
                break;

            case NameBarState.Off:
                SetNameBarTextureWithDef(CurrentNameBarDef);
                break;

			case NameBarState.Selected:
				SetNameBarTextureWithDef(SelectedNameBarDef);
				break; 
        }
    }

    //-----------------------------------------
    // Private Methods - NameBar
    //-----------------------------------------

    private NameBadgeDef CurrentNameBarDef
    {
        get
        {
            // Chooses the def in priority order: buddy first, then any user whose name status is
            // not GuestJammer, then the guest def. For example, a guest who is also a buddy gets
            // the buddy def.
            if (_currentNameBarDef == null)
            {
                bool isNotGuestJammer = _actor.userInfo.userNameStatus != UserNameStatus.GuestJammer;
                bool isFriend = (( ( _actor.userInfo != null) && ( SingletonManagerBase<BuddyManager>.instance.IsBuddy(_actor.userInfo.GetUserName(false))) ));

                if (isFriend)
                {
                    _currentNameBarDef = ChartDataObject<NameBadgeDef, NameBadgeChartData>.GetDefWithDefID("30351");
                }
                else if (isNotGuestJammer)
                {
					_currentNameBarDef = ChartDataObject<NameBadgeDef, NameBadgeChartData>.GetDefWithDefID("22193");
                }
                else
                {
					_currentNameBarDef = ChartDataObject<NameBadgeDef, NameBadgeChartData>.GetDefWithDefID("22195");
                }
            }
            return _currentNameBarDef;
        }
    }

	private NameBadgeDef SelectedNameBarDef
	{
		get
		{
			// Looked up once and cached, like the current def.
			if (_selectedNameBarDef == null)
			{
				_selectedNameBarDef = ChartDataObject<NameBadgeDef, NameBadgeChartData>.GetDefWithDefID("17722"); 
			}
			return _selectedNameBarDef; 
		}
	}

    /// <summary>
    /// inDef must be non-null. Every sprite whose name equals the def's asset name is assigned, so
    /// the last match wins; if nothing matches, the previous background stays.
    /// </summary>
    public void SetNameBarTextureWithDef(NameBadgeDef inDef)
    {
        for (int i = 0; i < namebars.Length; ++i)
        {
            if (namebars[i].name == inDef.assetName)
            {
                nameBarBG.sprite = namebars[i];
            }
        }
        nameBarText.color = inDef.labelColor;

		// "Premium" here means any account type other than NonMember; "local" means the actor's
		// user name equals the signed-in user's name.
		bool isPremiumUser = _actor.userInfo.accountType != AccountType.NonMember;
		bool isLocalUser = _actor.userInfo.GetUserName(true) == UserInfo.Me.UserName;
		// The badge background shows for local or premium users, but never while Selected.
		SharedUtils.SetActiveUI(nameBadgeBG.gameObject, (isLocalUser || isPremiumUser) && _currentNameBarState != NameBarState.Selected);

		// While Selected, the label is replaced by a localized string; otherwise it shows the
		// settings-based name.
		if (_currentNameBarState == NameBarState.Selected)
		{
			nameBarText.text = LocalizationChartData.GetString("2595"); 
		}
		else
		{
			nameBarText.text = SettingsBasedUsername; 
		}


		if (isPremiumUser || isLocalUser)
		{
			badgeIcon.color		= inDef.defaultColor;
			nameBadgeBG.color	= inDef.defaultColor;

			// The premium icon takes precedence over the local icon, so a local premium member
			// shows the premium sprite.
			if (isPremiumUser)
			{
				badgeIcon.sprite = spriteIsAJPremiumMember;
			}
			else if (isLocalUser)
			{
				badgeIcon.sprite = spriteIsLocalPlayer;
			}
		}
    }

    /// <summary>
    /// Writes the state field directly so nameBarTrans stays active, re-textures the bar, and
    /// starts or clears the 2-second countdown. Passing false always lands in Standard, whatever
    /// the previous state was.
    /// </summary>
    private void SetNameBarSelected( bool inValue )
    {
        if ( inValue )
        {
            _currentNameBarState = NameBarState.Selected;
            UpdateNameBarTexture();
            _badgeSelectedTimer = _badgeSelectedTime;
        }
        else
        {
            _currentNameBarState = NameBarState.Standard;
            UpdateNameBarTexture();
            _badgeSelectedTimer = -1f;
        }

        UIUtils.PlayTweenGroup(nameBarBG.gameObject, 5, inValue);
    }

    public void EnableNameBar()
    {
        CurrentNameBarState = NameBarState.Standard;
    }

    public void DisableNameBar()
    {
        CurrentNameBarState = NameBarState.Off;
    }

    //-----------------------------------------
    // Public Methods - Bubbles
    //-----------------------------------------

    public void ShowThoughtBubble(string inThoughtText)
    {
        // The text is set before the state change so the bubble appears with its content.
        thoughtBubbleChatText.text = inThoughtText;
        CurrentBubbleState = BubbleState.Thought;
    }

    public void ShowHostPVPChatBubble(string inChatText)
    {
        Dbg.LogError("ShowHostPVPChatBubble");
        // Only works while a host-PVP bubble is up. HostPVPChat runs an 8-second timer, and on
        // expiry GetCurrentBubbleOffState returns HostPVP, so the setter restores the invite title
        // and game name.
        if (CurrentBubbleState != BubbleState.HostPVP && CurrentBubbleState != BubbleState.HostPVPChat)
        {
            return;
        }

        chatBubbleChatText.text = inChatText;

        CurrentBubbleState = BubbleState.HostPVPChat;
    }

    public void ShowChat(string inChatText, string inOverrideName = null)
    {
        // While hosting, incoming chat goes into the host-PVP bubble instead of replacing it with
        // a plain chat bubble.
        switch (CurrentBubbleState)
        {
            case BubbleState.HostPVP:
            case BubbleState.HostPVPChat:
                ShowHostPVPChatBubble(inChatText);
                break;

            default:
                ShowChatBubble(inChatText);
                break;
        }
    }

    void AdjustChatTextWidth()
    {
        // Host-PVP bubbles always use 160. Otherwise text of 20 characters or fewer gets -1, which
        // leaves the width to the text, and longer text is held to 160 so it wraps. For example,
        // "Hello" gets -1 and a 25-character message gets 160.
        if (_currentBubbleState == BubbleState.HostPVP || _currentBubbleState == BubbleState.HostPVPChat)
        {
            chatBubbleChatTextLayout.preferredWidth = 160;
            return;
        }

        if (chatBubbleChatText.text.Length <= 20)
        {
            chatBubbleChatTextLayout.preferredWidth = -1;
        }
        else
        {
            chatBubbleChatTextLayout.preferredWidth = 160;
        }
    }

    public void ShowChatBubble(string inChatText, string inOverrideName = null)
    {
        // Null text is ignored and leaves the current bubble unchanged.
        if (inChatText == null)
        {
            return;
        }
    

        chatBubbleChatText.text     = inChatText;
        chatBubbleTitleText.text    = inOverrideName ?? SettingsBasedUsername;

        // The ellipsis bubble is detected by exact comparison with a localized string, so the
        // incoming text must match it character for character.
        bool isEllipsis = (inChatText == LocalizationChartData.GetString("17458"));


        CurrentBubbleState = isEllipsis ? BubbleState.ChatEllipsis : BubbleState.Chat;

        // A body animation plays only for real text, and only while the mesh is in a movement
        // state. "?" is checked before "!", so "Really?!" plays Chat_Bashful.
        if (!isEllipsis && _actorMesh.IsMovementState)
        {
            if (inChatText.Contains("?"))
            {
                _actor.PlayerAnimation("Chat_Bashful");
            }
            else if (inChatText.Contains("!"))
            {
                _actor.PlayerAnimation("Chat_Excited");
            }
            else
            {
                _actor.PlayerAnimation("Chat");
            }
        }
    }


    private void OnChatServerResponse(IMessage inMsg)
    {
        // Expects a DictionaryMessage carrying the chat text under the "message" key.
        var dictMsg = inMsg as DictionaryMessage;
        string chatText = (string)dictMsg["message"];

        ShowChat(chatText);
    }

    public void HideChatBubble()
    {
        // Affects only chat and ellipsis bubbles; thought, emote and host-PVP bubbles are left
        // alone.
        if (CurrentBubbleState == BubbleState.Chat || CurrentBubbleState == BubbleState.ChatEllipsis)
        {
            CurrentBubbleState = BubbleState.Off;
        }
    }

    public void ShowHostPVPBubble(MiniGameDef inDef)
    {
        if (inDef == null)
        {
            return;
        }

		// Invites from other players are dropped when the local user disallows game invites; the
		// local player's own host bubble always shows.
		if ( !_actor.isLocal && !UserInfo.Me.AllowGameInvites)
		{
			return;
		}

        _currentHostPVPMiniGameDef = inDef;

        CurrentBubbleState = BubbleState.HostPVP;
        // The icon downloads in a coroutine, while the bubble itself appears immediately.
        GCR.instance.StartCoroutine(UpdateHostPVPBubbleIcon());

    }

    IEnumerator UpdateHostPVPBubbleIcon()
    {
        // The icon stays hidden until the download finishes, and stays hidden for good if the
        // level def is missing.
        hostPVPBubbleIcon.gameObject.SetActive(false);
        LevelDef levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(_currentHostPVPMiniGameDef.levelRef);

        if (levelDef == null)
        {
            Dbg.LogError("Invalid minigame level def");
            yield break;
        }

        ImageDef imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(_currentHostPVPMiniGameDef.imageRef);

        Texture2D asset = null;

        // Waits for the image download, whose callback stores the loaded texture in asset.
        yield return GCR.instance.StartCoroutine(SharedUtils.DownloadIconUsingImageDef(imageDef, null, SharedUtils.EImageQuality.HQ, (Texture2D loadedAsset) =>
        {
            asset = loadedAsset;
        }));

        Dbg.LogError("Done: " + asset.name);

        // The bubble may have been hidden or replaced during the download, so the icon is applied
        // only if a host-PVP state is still current.
        if (CurrentBubbleState == BubbleState.HostPVP || CurrentBubbleState == BubbleState.HostPVPChat)
        {
            hostPVPBubbleIcon.texture = asset;
            hostPVPBubbleIcon.gameObject.SetActive(true);
        }
    }

    public void HideHostPVPBubble()
    {
        if (CurrentBubbleState == BubbleState.HostPVP || CurrentBubbleState == BubbleState.HostPVPChat)
        {
            CurrentBubbleState = BubbleState.Off;
        }
    }

    public void ShowEmote(AvatarEmoteDef inEmote, int inOptionalData = 0)
    {
        // For a persistent emote, the old emote is switched off first, which destroys its object.
        // The new emote is then recorded on the actor info along with its optional data, and any
        // running load is stopped before a new one starts.
        if (inEmote.isPersistent)
        {
            CurrentPersistentEmoteState = PersistentEmoteState.Off;
            _actor.info.persistentEmote = inEmote;
            _actor.info.persistentEmoteData = inOptionalData;
            _currentPersistentEmoteDef = inEmote;
            
            // Kick off new persistent emote coroutine
            if (_loadPersistentEmoteCoroutine != null)
            {
                GCR.instance.StopCoroutine(_loadPersistentEmoteCoroutine);
            }
            _loadPersistentEmoteCoroutine = GCR.instance.StartCoroutine(LoadAndShowPersistentEmote(inOptionalData));
        }
        else
        {
            // Temporary emote
            // Temp emotes are always shown.
            if (_currentEmoteBubbleDef == null || _currentEmoteBubbleDef != inEmote)
            {
                _currentEmoteBubbleDef = inEmote;
                
                GCR.instance.StartCoroutine(LoadAndShowEmoteBubble());
            }
            
        }
    }

    private void SetEmoteBubbleIcon(Sprite inSprite)
    {
        emoteBubbleIcon.sprite = inSprite;
    }

    private IEnumerator LoadAndShowEmoteBubble()
    {
        // Does nothing when no emote def is set.
        if (_currentEmoteBubbleDef == null)
        {
            yield break;
        }

        Sprite loadedEmoteSprite = null;
        yield return GCR.instance.StartCoroutine(
            SingletonManagerBase<BundleManager2>.instance.LoadBundledAsset<Sprite>(_currentEmoteBubbleDef.bundleID, (Sprite loadedAsset) =>
        {
            loadedEmoteSprite = loadedAsset;
        }, BundleLoadType.LoadAsset, BundleQueue.UI));

        // Leaving the Emote state clears the def, and that can happen while this coroutine waits
        // for the bundle.
        if (_currentEmoteBubbleDef == null)
        {
            // check again since emote def can be invalidated while loading.
            yield break;
        }

        SetEmoteBubbleIcon(loadedEmoteSprite);

        // Entering Emote starts the timer from the def's duration.
        CurrentBubbleState = BubbleState.Emote;
    }
    
    public void HideEmoteBubble()
    {
        if (CurrentBubbleState == BubbleState.Emote)
        {
            CurrentBubbleState = BubbleState.Off;
        }
    }

    private IEnumerator LoadAndShowPersistentEmote(int inOptionalData = 0)
    {
        // Does nothing when no persistent emote def is set.
        if (_currentPersistentEmoteDef == null)
        {
            yield break;
        }

        // If we don't have persisent emote lists
        // just load a bundle
        if (_currentPersistentEmoteDef.persistentListsDefIDs.Count <= 0)
        {
            yield return GCR.instance.StartCoroutine(
                SingletonManagerBase<BundleManager2>.instance.LoadBundledAsset<GameObject>(
                _currentPersistentEmoteDef.bundleID + "/Model_HQ/", (GameObject loadedAsset) =>
            {
                _currentPersistentEmoteObject = loadedAsset;
            }, BundleLoadType.InstantiateAsset, BundleQueue.UI));
        }
        // Otherwise build it from lists
        else
        {
            yield return GCR.instance.StartCoroutine(BuildPersistentEmoteFromLists(inOptionalData));
        }

        if (_currentPersistentEmoteDef == null)
        {
            // check again since emote def can be invalidated while loading.
            yield break;
        }

        // A failed load logs an error and leaves the emote off.
        if (_currentPersistentEmoteObject == null)
        {
            Dbg.LogError("Error loading Persistent emote bundle " + _currentPersistentEmoteDef.bundleID);
            yield break;
        }
        // Position and Scale Emote
        CurrentPersistentEmoteState = PersistentEmoteState.Active;

        // The emote is parented under the mesh's persistent-emote node with zero offset and the
        // def's uniform scale.
        _currentPersistentEmoteObject.transform.parent = _actorMesh.PersistentEmoteNode;
        _currentPersistentEmoteObject.transform.localPosition = Vector3.zero;
        _currentPersistentEmoteObject.transform.localScale = Vector3.one * _currentPersistentEmoteDef.scale;

        _loadPersistentEmoteCoroutine = null;
    }

    private IEnumerator BuildPersistentEmoteFromLists(int inOptionalData)
    {
        // Gets one list of candidate piece IDs per slot, and one chosen index per slot decoded
        // from inOptionalData. indicies must have an entry for every list. For example, lists
        // [[a,b],[],[c]] with indices [1,0,0] load b and c and skip the empty slot.
        List<List<string>> bundleIDLists = SharedUtils.GetPersistentEmoteBundleIDsWithEmoteDefID(_currentPersistentEmoteDef.defID);

        int[] indicies = SharedUtils.GetPersistentEmoteIndicesFromInt(inOptionalData);

        // The root is created inactive so that pieces appear together only when activation happens
        // at the end.
        _currentPersistentEmoteObject = new GameObject(_currentPersistentEmoteDef.defName);
        _currentPersistentEmoteObject.SetActive(false);

        GameObject emotePiece;
        for (int i = 0; i < bundleIDLists.Count; ++i)
        {
            List<string> manifestDefIDs  = bundleIDLists[i];

            if (manifestDefIDs.Count <= 0)
            {
                continue;
            }

            // Slots whose chosen ID has no BundleIDDef are skipped.
            BundleIDDef emotePieceDef = ChartDataObject<BundleIDDef, BundleIDChartData>.GetDefWithDefID(manifestDefIDs[indicies[i]]);

            if (emotePieceDef == null)
            {
                continue;
            }

            emotePiece = null;

            yield return GCR.instance.StartCoroutine(
                SingletonManagerBase<BundleManager2>.instance.LoadBundledAsset<GameObject>(
                emotePieceDef.path, (GameObject loadedAsset) =>
                {
                    emotePiece = loadedAsset;
                }, BundleLoadType.InstantiateAsset, BundleQueue.UI));

            // Pieces that fail to load are skipped, so the emote can end up with fewer parts.
            if ( emotePiece )
            {
                emotePiece.transform.parent = _currentPersistentEmoteObject.transform;
            }
        }

        // The scale is set here and again after parenting in LoadAndShowPersistentEmote.
        _currentPersistentEmoteObject.transform.localScale = Vector3.one * _currentPersistentEmoteDef.scale;
        _currentPersistentEmoteObject.SetActive(true);
    }

    public void HidePersistentEmote()
    {
        CurrentPersistentEmoteState = PersistentEmoteState.Off;
    }

    private void UpdatePersistentEmote()
    {
        // The spin runs only while the mesh has a head node and an emote object exists.
        if (_actorMesh == null || _actorMesh.HeadNode == null)
        {
            return;
        }

        if (_currentPersistentEmoteDef == null || _currentPersistentEmoteObject == null)
        {
            return;
        }

        // Rotates 40 degrees per second about the object's own up axis, so each frame's step is
        // scaled by deltaTime; at 60 fps that is about 0.67 degrees per frame.
        _currentPersistentEmoteObject.transform.rotation = Quaternion.AngleAxis(40.0f * Time.deltaTime, _currentPersistentEmoteObject.transform.up) * _currentPersistentEmoteObject.transform.rotation;
    }

    //-----------------------------------------
    // Private Methods - Loading Spiral
    //-----------------------------------------

    public void EnableLoadingSpiral()
    {
        CurrentLoadingSpiralState = LoadingSpiralState.CreatingAvatar;
    }

    public void DisableLoadingSpiral()
    {
        CurrentLoadingSpiralState = LoadingSpiralState.Off;
    }

    //-----------------------------------------
    // Private Methods - Update
    //-----------------------------------------

    public override void MUpdate()
    {
        // The whole update is skipped until the camera, the actor and the local avatar all exist.
        if ( Camera3D.instance == null || Camera3D.instance.cachedCamera == null || _actor == null || Avatar_Local.instance == null )
        {
            return;
        }

        sortID = _actor.transform.position.z;

        if ( CurrentBubbleState != BubbleState.Off )
        {
            // Untimed bubbles such as HostPVP never expire here. When a timer expires, the state
            // becomes GetCurrentBubbleOffState, so HostPVPChat falls back to HostPVP and anything
            // else goes Off.
            if ( _currentBubbleTimer != null )
            {
                _currentBubbleTimer -= Time.deltaTime;

                if (_currentBubbleTimer <= 0.0f)
                {
                    CurrentBubbleState = GetCurrentBubbleOffState();
                }
            }
        }

		// Placement runs after the timer step, so a bubble that just ended is not moved.
		if (CurrentBubbleState != BubbleState.Off)
		{
        	UpdateCurrentBubblePosition();
		}

		// Distance-based scaling and hiding of the name bar apply only to other players.
		if (!_actor.isLocal)
		{
			// viewRange scales the name bar panel, and nameAlpha is used only to decide whether
			// the bar is shown.
			float offsetBaseDistFromCamera16 = Vector3.Distance(PlayerCamera.instance.cachedCamera.transform.position, _actorMesh.offsetBase.position);
			float nameAlpha = 1.0f - SharedUtils.GetPercentage(offsetBaseDistFromCamera16, 8.0f, 17.0f);	
            float viewRange = 1.0f - SharedUtils.GetPercentage(offsetBaseDistFromCamera16, 8.0f, 30.0f);

            // In the game-controlled camera mode, every name bar is shown at full size regardless
            // of distance.
            if (PlayerCamera.instance != null && PlayerCamera.instance.Mode == PlayerCameraMode.GameControlled)
            {
                viewRange = 1.0f;
                nameAlpha = 1.0f;
            }

			nameBarPanelTrans.localScale = new Vector3(viewRange, viewRange, 1.0f);

            nameAlpha *= 0.8f;
			float offsetBaseDistFromLocalAvatar4 = Vector3.Distance(Avatar_Local.instance.Mesh.offsetBase.position, _actorMesh.offsetBase.position);

            // Hides the name when this actor stands close (5 units or less) behind the local
            // avatar in z and within 1 unit in x. For example, a local avatar 3 units away at a
            // lower z with an x difference of 0.5 gets alpha 0, and this actor's bar is hidden.
            if ( offsetBaseDistFromLocalAvatar4 <= 5f )
			{
				if ( Avatar_Local.instance.Mesh.offsetBase.position.z < _actorMesh.offsetBase.position.z )
				{
					if ( Mathf.Abs(Avatar_Local.instance.Mesh.offsetBase.position.x - _actorMesh.offsetBase.position.x) <= 1.0f ) 
					{
						nameAlpha = 0f;	
					}
				}
			}

			// Hiding the bar also cancels any selection and resets its offset and scale; the bar
			// is reactivated as soon as alpha is above zero again.
			if ( nameAlpha == 0f && nameBarCanvasGroup.gameObject.activeSelf )
			{
				nameBarCanvasGroup.gameObject.SetActive(false);
				SetNameBarSelected(false);
                nameBarTrans.localPosition = SharedUtils.Zero;
                nameBarTrans.localScale = SharedUtils.One;
            }
			else if ( nameAlpha > 0f && !nameBarCanvasGroup.gameObject.activeSelf )
			{
				nameBarCanvasGroup.gameObject.SetActive(true);
			}
            // After 2 seconds in Selected with no second click, the bar reverts to Standard.
            if ( _badgeSelectedTimer > 0f )
            {
                _badgeSelectedTimer -= Time.deltaTime;

                if ( _badgeSelectedTimer <= 0f )
                {
                    SetNameBarSelected(false);
                }
            }
        }

        if (CurrentLoadingSpiralState != LoadingSpiralState.Off)
        {
            UpdateLoadingSpiralPosition();
        }

        if (CurrentNameBarState != NameBarState.Off)
        {
            UpdateNameBarPosition();
        }

        UpdatePersistentEmote();
    }

    private Transform BaseNode
    {
        get
        {
            if (_baseNode == null)
            {
                // Cached on first use; offsetBase is the anchor both for screen x and for the name
                // bar's position.
                _baseNode = _actorMesh.offsetBase;
            }
            return _baseNode;
        }
    }
    
    private Transform ChatBubbleNode
    {
        get
        {
            // Falls back from a dedicated chat-bubble node to the head node, then to offsetBase.
            if (_actorMesh.ChatBubbleNode != null)
            {
                return _actorMesh.ChatBubbleNode;
            }

            if (_actorMesh.HeadNode != null)
            {
                return _actorMesh.HeadNode;
            }

            return _actorMesh.offsetBase;
        }
    }

    /// <summary>
    /// Takes x from the actor's base and y from the given node, so every element stays horizontally
    /// centred on the actor. The result is in screen pixels; callers divide by the canvas scale
    /// factor, so a screen point of (800, 600) at scale factor 2 becomes (400, 300).
    /// </summary>
    private Vector2 GetUIPositionWithNode(Transform inNode)
    {
        Vector3 inNodePosition = RectTransformUtility.WorldToScreenPoint(PlayerCamera.instance.cachedCamera, inNode.position);
        Vector3 basePosition   = RectTransformUtility.WorldToScreenPoint(PlayerCamera.instance.cachedCamera, BaseNode.position);
        return new Vector2(basePosition.x, inNodePosition.y);
    }
        
    private RectTransform GetBubbleTransform(BubbleState inState)
    {
        // Off, and any state not listed here, has no transform.
        switch (inState)
        {
            case BubbleState.Chat:
            case BubbleState.ChatEllipsis:
            case BubbleState.HostPVP:
            case BubbleState.HostPVPChat:
                return chatBubbleTrans;
            
            case BubbleState.Thought:
                return thoughtBubbleTrans;
            
            case BubbleState.Emote:
                return emoteBubbleTrans;
        }

        return null;
    }
    
    private RectTransform GetCurrentBubbleTransform()
    {
        return GetBubbleTransform(CurrentBubbleState);
    }

    private BubbleState GetCurrentBubbleOffState()
    {
        // Only HostPVPChat has somewhere to return to when it expires; every other state goes Off.
        switch (CurrentBubbleState)
        {
            case BubbleState.HostPVPChat:
                return BubbleState.HostPVP;
        }

        return BubbleState.Off;
    }

    //-----------------------------------------
    // Public Methods - UI Button Callbacks
    //-----------------------------------------

    public void OnNameBarPress()
    {
        // Press and release set the same tint.
        nameBarBG.color = SharedUtils.SetColor(0, 0, 0, 100);
    }

    public void OnNameBarRelease()
    {
        nameBarBG.color = SharedUtils.SetColor(0, 0, 0, 100);
    }

    public void OnNameBarClick()
    {
        // The first click on a remote actor's bar selects it; a second click within the Selected
        // window opens the buddy card and deselects it. Clicks while the bar is Off do nothing.
        if (_actor.isLocal)
        {
            return;
        }

        if (_currentNameBarState == NameBarState.Selected)
        {
            OpenBuddyCard();   
            SetNameBarSelected(false);
        }
        else if ( _currentNameBarState == NameBarState.Standard )
        {
            SetNameBarSelected(true);
        }
    }

    public void OnHostPVPCloseButtonClick()
    {
        // Plays the click sound, then closes the invite.
        SingletonManagerBase<AudioManager>.instance.PlaySound("1979");

        CloseHostPVP();

    }

    public void CloseHostPVP()
    {
        // Always hides the bubble, but tells the server to stop hosting only when this actor is
        // the signed-in user.
        HideHostPVPBubble();

        if (CachedSFSUserID == UserInfo.Me.User.sfsUserId)
        {
            ChatXtHandler.SendHostPvp(null);
        }
    }

    public void OnHostPVPJoinButtonClick()
    {
        SingletonManagerBase<AudioManager>.instance.PlaySound("1979");
     
        // Joining is offered only for other players. It uses the host def stored on the actor
        // info, not the one held by this bubble.
        if (CachedSFSUserID != UserInfo.Me.User.sfsUserId)
        {
            MinigameXtHandler.JoinHostedPVP(_actor.info.userName, _actor.info.hostPvpDef.defID);
        }
    }

    public void OpenBuddyCard()
    {
        // The cast yields null if the opened window is not a UI_BuddyCard; the check below skips
        // setup in that case.
        UI_BuddyCard buddyCard = WindowManager.OpenWindow("UI_Window_BuddyCard") as UI_BuddyCard;
        
        if (buddyCard && _actor)
        {
            buddyCard.SetBuddyInfo(_actor.info.userInfo);
        }
    }

    //-----------------------------------------
    // Private Methods
    //-----------------------------------------

    private void UpdateNameBarPosition()
    {
        // Divides by the canvas scale factor to turn screen pixels into anchored-position units.
        float f = UI_Actor_Canvas.instance.Canvas.scaleFactor;
        nameBarPanelTrans.anchoredPosition = GetUIPositionWithNode(BaseNode) / f;
    }

    private void UpdateLoadingSpiralPosition()
    {
        float f = UI_Actor_Canvas.instance.Canvas.scaleFactor;
        loadingSpiralTrans.anchoredPosition = GetUIPositionWithNode(BaseNode) / f;
    }

    private void UpdateCurrentBubblePosition()
    {
        // With no bubble there is no transform to place.
        if (CurrentBubbleState == BubbleState.Off)
        {
            return;
        }

        float f = UI_Actor_Canvas.instance.Canvas.scaleFactor;
        RectTransform currentBubbleTrans = GetCurrentBubbleTransform();
        currentBubbleTrans.anchoredPosition = GetUIPositionWithNode(ChatBubbleNode) / f;
    }
		
	/// <summary>
	/// The message content is ignored; any buddy or network change simply re-applies the texture
	/// for the current state.
	/// </summary>
	private void RefreshNameBar(IMessage inMsg)
	{
		UpdateNameBarTexture();
	}
}
