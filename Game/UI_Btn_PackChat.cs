/*
 * Displays one pack feed entry, which is either a member's chat message or a notification, and
 * keeps its relative time and layout up to date. Setup stores the entry. SetupMember fills the
 * labels once the player's pack info exists, and it retries on the next frame whenever a pack
 * members message arrives. It then calls FeedInfoSetup, which chooses header visibility, colors
 * and alignment from the feed type. MUpdate rewrites the time label every frame. OpenControls
 * grows the background and shifts the sibling entries listed by the parent UI_Window_Packs.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;
using DG.Tweening;

[ExecuteInEditMode]
public class UI_Btn_PackChat : ManagedBehaviour {

	public string debugFeedType;
	private string _prefDebugFeedType;
	public bool debugIsMe;


	public PackFeedInfo info { get; private set; }

	public UIWidget widgetMaster;
	public UILabel labelName;
	public UILabel labelChat;
	public UILabel labelTime;
	public UITable tableHeader;
	public GameObject groupIsOnline;
	private bool _isChat;
	/// <summary>
	/// True for any attached member whose IsAdmin holds, and false when no member info is attached.
	/// </summary>
	private bool IsLeader {
		get {
			if(_packMemberInfo != null) {
				return _packMemberInfo.IsAdmin();
			}
			return false;
		}
	}

	/// <summary>
	/// Unlike IsLeader, this checks the role itself, so only PackRole.OWNER counts.
	/// </summary>
	private bool IsOwner {
		get {
			if(_packMemberInfo != null) {
				return _packMemberInfo.role == PackRole.OWNER;
			}
			return false;
		}
	}

	public Transform transTween;



	private PackMemberInfo _packMemberInfo;

	public override void MAwake ()
	{
		base.MAwake ();
		// An entry set up before the player's pack info arrived can fill itself later through this
		// listener. MOnDestroy removes it.
		CoreMessageManager.AddListener<PackMembersMessage>("Network.#pm", OnPackMembers, string.Empty);
	}
	public override void MOnDestroy ()
	{
		base.MOnDestroy ();
		CoreMessageManager.RemoveListener<PackMembersMessage>("Network.#pm", OnPackMembers, string.Empty);
	}

	void OnPackMembers(PackMembersMessage inMessage) {
		// SetupMember still does nothing if it already ran or if pack info is still missing.
		LCR.instance.DoNextFrame(() => {
			SetupMember();
		});
	}

	public void Setup(PackFeedInfo inInfo, bool isGrouped) {
		info = inInfo;
		_isGrouped = isGrouped;
		// In the editor only the data is stored, so no manager lookups run outside play mode.
		if(Application.isPlaying) {
			SetupMember();
		}
	}

	void SetupMember() {

		if(PackManager.myPackInfo == null) {
			return;
		}

		// _hasSetup makes the fill one-shot. It is set before the label checks, so an entry
		// without labelChat is also marked done.
		if(_hasSetup) {
			return;
		}

		_hasSetup = true;
		_packMemberInfo = info.member;

		_isMe = UserInfo.Me.UserName == info.username;

		BuddyInfo b = null;
		b = BuddyManager.instance.GetBuddyByUserName(info.username);
		_isBuddy = b != null;

		// Both owner colors are overwritten with the viewer's pack allegiance color, replacing the
		// inspector values at runtime.
		colorIsOwner.colorBG = PackUtils.GetAllegianceColor(PackManager.myPackInfo.packAllegiance, false, true);
		colorIsOwner.colorHeaderText = PackUtils.GetAllegianceColor(PackManager.myPackInfo.packAllegiance, false, true);

		if(labelName) {
			labelName.text = SharedUtils.GetDisplayUserName(info.memberDisplayName, info.usernameStatus);
		}
		// Names 475 or wider are capped at 475 and shrunk to fit.
		if(labelName.width >= 475) {
			labelName.overflowMethod = UILabel.Overflow.ShrinkContent;
			labelName.width = 475;
		}

		if(labelChat != null) {
			string chat = info.ToString();
			PackFeedChat infoChat = (info as PackFeedChat);
			// Bubble chat text is a localization key, so it is resolved before display. Other
			// entries show ToString unchanged.
			if(infoChat != null && infoChat.IsBubbleChat) {
				chat = LocalizationChartData.GetString(info.ToString());
			}
			labelChat.text = chat;
			labelTime.text = string.Empty;
		}
		else {
			return;
		}

		FeedInfoSetup(info.feedType);

	}

	/// <summary>
	/// Appends another entry's text on a new line and makes that entry the current info, so the
	/// time label follows the newest entry.
	/// </summary>
	public void Add(PackFeedInfo info) {
		this.info = info;
		labelChat.text += "\n" + info.ToString();
		widgetMaster.height = labelChat.height + 5;
	}









	public void AnimateIn() {
		// After three yields, the entry starts 20 units to the left for own messages and to the
		// right otherwise, then eases to 0 over 0.3 seconds.
		LCR.instance.DoAfterThreeYields(()=>{
			if(transTween != null) {
				float dist = 20f;
				if(_isMe) {
					transTween.localPosition = new Vector3(dist * -1f, 0f, 0f);
				}
				else {
					transTween.localPosition = new Vector3(dist, 0f, 0f);
				}
				transTween.DOLocalMoveX(0f, 0.3f).SetEase(Ease.InOutBack);
			}
		});
	}








	//////////////////////////////////////////////////////////////////////////////////////////
	//Set time
	//////////////////////////////////////////////////////////////////////////////////////////


	public override void MUpdate ()
	{
		base.MUpdate ();
		if(Application.isPlaying) {

			if(info == null) {
				return;
			}

			string t = string.Empty;

			TimeSpan diff = DateTime.Now - info.ts;
			// The time falls into one of these ranges: under a minute, minutes, hours, days below
			// a week, then a month-day date. ToString("0") rounds the count, and the singular key
			// is chosen only at exactly one unit. For example, 100 minutes gives TotalHours 1.67,
			// shown as 2 with the other key.
			if(diff.TotalMinutes < 1) {
				t = LocalizationChartData.GetString("44294");
			}
			else if(diff.TotalHours < 1) {


				t = diff.TotalMinutes.ToString("0") + " " + (diff.TotalMinutes == 1d ? LocalizationChartData.GetString("32186") : LocalizationChartData.GetString("32185"));
			}
			else if(diff.TotalDays < 1) {
				t = diff.TotalHours.ToString("0") + " " + (diff.TotalHours == 1d ? LocalizationChartData.GetString("32183") : LocalizationChartData.GetString("32184"));
			}
			else if(diff.TotalDays < 7) {
				t = diff.TotalDays.ToString("0") + " " + (diff.TotalDays == 1d ? LocalizationChartData.GetString("44296") : LocalizationChartData.GetString("44295"));
			}
			else {
				t = info.ts.ToString("MMM d");
			}

			labelTime.text = t;

			// Any horizontal offset on this entry's own transform is snapped to 0 instantly.
			// AnimateIn moves transTween instead.
			if(transform.localPosition.x != 0) {
				transform.DOLocalMoveX(0, 0f, true);
			}

			// A chat label that grows past 590 is capped there and set to wrap. The overflow check
			// stops this from repeating every frame.
			if(labelChat.width > 590 && labelChat.overflowMethod != UILabel.Overflow.ResizeHeight) {
				labelChat.width = 590;
				labelChat.overflowMethod = UILabel.Overflow.ResizeHeight;
			}
		}

	}

	public void BtnClicked_PlayerName() {
		if(!_isMe) {
			UI_BuddyCard.Open(info.username);
		}
	}







	//////////////////////////////////////////////////////////////////////////////////////////
	//Setup based on feed type
	//////////////////////////////////////////////////////////////////////////////////////////



	private void FeedInfoSetup(string inFeedType) {

		// ResizeFreely lets the label take its natural width, so the 590 test measures the raw
		// text.
		labelChat.overflowMethod = UILabel.Overflow.ResizeFreely;
		bool overnumber = labelChat.width > 590;

		SetHeaderVis(inFeedType == "packChat");
		SharedUtils.SetActiveUI(widgets.bg.gameObject, true); //Turns on all BGs so the color function can handle it.
		switch(inFeedType) {

		case "packChat":
			_isChat = true;

			if(!Application.isPlaying) {
				_isMe = debugIsMe;
			}
			// Color precedence is self, then buddy, then pack owner, then any other member. Only
			// own messages align right.
			if(_isMe) {
				SetColor(colorChatMe);
				SetAlignment(NGUIText.Alignment.Right);
			}
			else if(_isBuddy) {
				SetColor(colorPlayerIsBuddy);
				SetAlignment(NGUIText.Alignment.Left);
			}
			else if(IsOwner) {
				SetColor(colorIsOwner);
				SetAlignment(NGUIText.Alignment.Left);
			}
			else {
				SetColor(colorChat);
				SetAlignment(NGUIText.Alignment.Left);
			}
			break;

		default:
			// Notifications always wrap at 590, are centered and have no header.
			overnumber = true;
			SetAlignment(NGUIText.Alignment.Center);
			SetColor(colorNotification);
			break;

		}

		// Short chat lines keep ResizeFreely so the bubble fits the text. A 700-wide message
		// becomes 590 wide with more rows.
		if(overnumber) {
			labelChat.overflowMethod = UILabel.Overflow.ResizeHeight;
			labelChat.width = 590;
		}

	}

	private void SetAlignment(NGUIText.Alignment inAlignment) {
		// The pivot is set while the label is temporarily 590 wide with ResizeHeight, then the
		// caller's overflow method is restored.
		UILabel.Overflow store = labelChat.overflowMethod;
		labelChat.overflowMethod = UILabel.Overflow.ResizeHeight;
		labelChat.width = 590;
		labelChat.alignment = inAlignment;
		switch(inAlignment) {
		case NGUIText.Alignment.Left:
			labelChat.pivot = UIWidget.Pivot.TopLeft;
			break;
		case NGUIText.Alignment.Right:
			labelChat.pivot = UIWidget.Pivot.TopRight;
			break;
		case NGUIText.Alignment.Center:
			labelChat.pivot = UIWidget.Pivot.Top;
			break;
		}

		labelChat.overflowMethod = store;
	}







	private void SetHeaderVis(bool inValue) {
		SharedUtils.SetActiveUI(widgets.widgetHeaderParent.gameObject, inValue);
		// The height is taken here, before FeedInfoSetup applies the final wrap width.
		widgetMaster.height = labelChat.height + 5;
		// Name, leader badge and level are hidden for own messages and for grouped follow-ups.
		bool nameShow = !_isMe && !_isGrouped;
		SharedUtils.SetActiveUI(widgets.headerText.gameObject, nameShow);
		SharedUtils.SetActiveUI(widgets.widgetIsLeader.gameObject, IsLeader && nameShow);
		SharedUtils.SetActiveUI(groupLevel, nameShow);
		if(_packMemberInfo != null) {
			labelLevel.text = _packMemberInfo.level.ToString();
			SharedUtils.SetActiveUI(groupIsOnline, _packMemberInfo.online);
		}
		else if(Application.isPlaying) {
			SharedUtils.SetActiveUI(groupLevel, false);
		}
		SharedUtils.SetActiveUI(labelTime, !_isGrouped);
		if(_isGrouped) {
			SharedUtils.SetActiveUI(widgets.widgetHeaderParent, false);
		}
		LCR.instance.DoAfterThreeYields(() => {
			if(tableHeader != null) {
				tableHeader.repositionNow = true;
			}
		});
	}



	[Serializable]
	public class PackChatWidgets {
		public UIWidget header;
		public UIWidget headerText;
		public UIWidget bg;
		public UIWidget message;
		public UIWidget timeText;
		public UIWidget levelBG;
		public UIWidget widgetIsLeader;
		public UIWidget widgetHeaderParent;
	}

	public PackChatWidgets widgets;






	[Serializable]
	public class PackChatEntryColor {
		public Color colorHeaderText = Color.white;
		public Color colorBG = Color.white;
		public Color colorMessage = Color.white;
	}
	public PackChatEntryColor colorChat;
	public PackChatEntryColor colorChatMe;
	public PackChatEntryColor colorNotification;
	public PackChatEntryColor colorPlayerJoined;
	public PackChatEntryColor colorPlayerIsBuddy;
	[FormerlySerializedAs("colorIsFounder")]
	public PackChatEntryColor colorIsOwner;







	private void SetColor(PackChatEntryColor inColorEntry) {
		widgets.bg.color = inColorEntry.colorBG;
		widgets.header.color = inColorEntry.colorBG + SharedUtils.SetColor(10, 10, 10);
		widgets.headerText.color = inColorEntry.colorHeaderText;
		widgets.message.color = inColorEntry.colorMessage;
		widgets.timeText.color = inColorEntry.colorHeaderText + SharedUtils.SetColor(10,10,10);
		widgets.levelBG.color = inColorEntry.colorHeaderText;
		labelLevel.color = Color.white;

		// Button tints are synced only while the header text is active. The pressed tint is the
		// header color minus SharedUtils.SetColor(50, 50, 50).
		if(widgets.headerText.gameObject.activeSelf) {
			UIButton b = widgets.headerText.GetComponent<UIButton>();
			if(b) {
				b.defaultColor = widgets.headerText.color;
				b.hover = widgets.headerText.color;
				b.pressed = widgets.headerText.color - SharedUtils.SetColor(50, 50, 50);
			}
		}
	}












	private void DebugRefresh() {
		transform.GetChild(0).gameObject.SetActive(true);
		UITable t = GetComponentInParent<UITable>();
		if(t) {
			t.repositionNow = true;
		}
	}

























	///////////////////////
	//Controls
	///////////////////////


	public void ToggleControls() {
		// Opens the sender's buddy card for other players' chat entries. Notifications and own
		// messages do nothing.
		if(!_isMe && _isChat && info != null) {
			UI_BuddyCard.Open(info.username);
		}
	}

	public void OpenControls(bool inValue) {
		// The collapsed height is recorded on the first call only, with -1 meaning unset. For
		// example, 120 expands to 120 + 170 = 290 over 0.25 seconds.
		if(_widgetBGStartH == -1f) {
			_widgetBGStartH = widgetBG.height;
		}
		widgetBG.DOKill();
		if(inValue) {
			DOTween.To(()=>widgetBG.height, x=>widgetBG.height = x, Mathf.RoundToInt(_widgetBGStartH + this.expandedH), 0.25f).SetEase(Ease.InOutCubic).OnComplete(ControlListOpened);
		}
		else {
			// Closing hides the controls at once. Opening shows them only when the tween
			// completes, and only for member chat.
			SharedUtils.SetActiveUI(groupChatControls, false);
			DOTween.To(()=>widgetBG.height, x=>widgetBG.height = x, Mathf.RoundToInt(_widgetBGStartH), 0.25f).SetEase(Ease.InOutCubic).OnComplete(ControlListClosed);
		}
		// Entries with a smaller sibling index move by expandedH, down when opening and back up
		// when closing. This needs a parent UI_Window_Packs.
		int i = transform.GetSiblingIndex();
		foreach(UI_Btn_PackChat obj in GetComponentInParent<UI_Window_Packs>().packChats) {
			if(obj.transform.GetSiblingIndex() < i) {

				if(inValue) {
					obj.transform.DOLocalMoveY(obj.transform.localPosition.y - this.expandedH, 0.25f);
				}
				else {
					obj.transform.DOLocalMoveY(obj.transform.localPosition.y + this.expandedH, 0.25f);
				}
			}
		}
	}

	private void ControlListOpened() {
		SharedUtils.SetActiveUI(groupChatControls, info.feedType == "packChat");
	}

	private void ControlListClosed() {
		SharedUtils.SetActiveUI(groupChatControls, false);
	}

	public void BtnClicked_ReportChat() {
		Debug.Log("Report chat");
	}
	public GameObject groupChatControls;



	private int _widgetBGStartH = -1;



	private bool _hasSetup;

	[Header("Admin")]
	public UIWidget widgetBG;
	public float expandedH = 170f;
	private bool _isMe;
	public GameObject groupLevel;
	[Header("Level")]
	public UILabel labelLevel;

	private bool _isGrouped;
	private bool _isBuddy;
}
