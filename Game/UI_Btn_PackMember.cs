/*
 * Renders one pack member row with name, level, leader, owner and online badges, and gives admins
 * an inline panel to promote, demote or kick. Setup records the collapsed background height and
 * the parent table, then draws role and online state. An admin's click toggles the panel, which
 * grows the background and shifts lower rows of the parent UI_Window_Packs. Other players' clicks
 * open the member card. Requests go to PackXtHandler.
 */
using UnityEngine;
using UnityEngine.Serialization;
using DG.Tweening;

public class UI_Btn_PackMember : ManagedBehaviour {

	public PackMemberInfo memberInfo { get; private set; }
	[SerializeField]
	private UILabel usernameLabel;
	public GameObject groupIsLeader;
	public UILabel labelLevel;
	public GameObject groupIsOnline;
	[FormerlySerializedAs("groupIsFounder")]
	public GameObject groupIsOwner;
	public UIWidget widgetHeaderBG;
	public Color colorIsMe;

	private bool _isMe;
	






	public void Setup(PackMemberInfo inPackMemberInfo) {

		if(inPackMemberInfo == null) {
			return;
		}

		// This is the collapsed height that OpenAdminControls returns to.
		_widgetBGStartH = widgetBG.height;

		_tableParent = GetComponentInParent<UITable>();

		memberInfo = inPackMemberInfo;
		UpdateRole();
		usernameLabel.text = memberInfo.displayName;
		labelLevel.text = memberInfo.level.ToString();


		// The owner badge needs both an IsAdmin result and the OWNER role.
		SharedUtils.SetActiveUI(groupIsOwner, memberInfo.IsAdmin() && memberInfo.role == PackRole.OWNER);



		_isMe = UserInfo.Me.UserName == inPackMemberInfo.username;
		if(_isMe) {
			widgetHeaderBG.color = colorIsMe;
			// The player's own row is tinted and its collider disabled. BtnClicked_PackMember also
			// returns early for it.
			widgetBG.GetComponent<BoxCollider>().enabled = false;
		}

		UpdateOnlineOffline();


	}

	private void UpdateOnlineOffline() {
		// Names 695 or wider are capped at 695 and shrunk to fit.
		if(usernameLabel.width >= 695) {
			usernameLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
			usernameLabel.width = 695;
		}
		SharedUtils.SetActiveUI(groupIsOnline, memberInfo.online);
	}


	#region OPEN

	public void BtnClicked_PackMember() {
		if(_isMe) {
			return;
		}
		// Admins toggle the inline panel. Anyone else, or a player without member info, opens the
		// member card.
		if(UserInfo.Me.User.packMemberInfo != null && UserInfo.Me.User.packMemberInfo.IsAdmin()) {
			ToggleAdminControls();
		}
		else {
			SingletonManagerBase<PackManager>.instance.OpenPackMember(memberInfo);
		}
	}



	private void ToggleAdminControls() {
		OpenAdminControls(!_adminControlsOpen);
	}

	public void OpenAdminControls(bool inValue) {
		_adminControlsOpen = inValue;
		if(_widgetBGStartH == -1f) {
			_widgetBGStartH = widgetBG.height;
		}
		// Running tweens are killed so repeated toggles start from the current state.
		widgetBG.DOKill();
		_tableParent.DOKill();
		if(inValue) {
			DOTween.To(()=>widgetBG.height, x=>widgetBG.height = x, Mathf.RoundToInt(_widgetBGStartH + expandedH), 0.25f).SetEase(Ease.InOutCubic).OnComplete(OnAdminListOpened);
		}
		else {
			SharedUtils.SetActiveUI(groupAdmin, false);
			DOTween.To(()=>widgetBG.height, x=>widgetBG.height = x, Mathf.RoundToInt(_widgetBGStartH), 0.25f).SetEase(Ease.InOutCubic).OnComplete(OnAdminListClosed);
		}
		// Rows with a smaller localPosition.y move by expandedH: 200 down on opening and 200 up on
		// closing with the default.
		float y = transform.localPosition.y;
		foreach(UI_Btn_PackMember obj in GetComponentInParent<UI_Window_Packs>().packMembersInfo) {
			if(obj.transform.localPosition.y < y) {
				if(inValue) {
					obj.transform.DOLocalMoveY(obj.transform.localPosition.y - this.expandedH, 0.25f);
				}
				else {
					obj.transform.DOLocalMoveY(obj.transform.localPosition.y + this.expandedH, 0.25f);
				}
			}
		}
	}

	private void OnAdminListOpened() {
		SharedUtils.SetActiveUI(groupAdmin, true);
	}

	private void OnAdminListClosed() {
		SharedUtils.SetActiveUI(groupAdmin, false);
	}

	public void BtnClicked_OpenBuddyCard() {
		SingletonManagerBase<PackManager>.instance.OpenPackMember(memberInfo);
	}


	#endregion

	#region BUTTONS

	public void BtnClicked_PromoteDemote() {
		bool isAdmin = memberInfo.IsAdmin();
		// A non-owner cannot change another admin's role and gets a popup instead.
		if(isAdmin && UserInfo.Me.User.packMemberInfo != null && UserInfo.Me.User.packMemberInfo.role != PackRole.OWNER) {
			AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("45853"));
			return;
		}

		// Admins are demoted to MEMBER and members promoted to LEADER. UpdateRole then redraws
		// from memberInfo as it stands.
		if(isAdmin) {
			PackXtHandler.RequestUserRoleChange(memberInfo.username, PackRole.MEMBER);
		}
		else {
			PackXtHandler.RequestUserRoleChange(memberInfo.username, PackRole.LEADER);
		}
		UpdateRole();
	}

	public UIGrid gridHeader;

	public void UpdateRole() {
		bool b = memberInfo.IsAdmin();
		SharedUtils.SetActiveUI(groupButtonIsPromoted, b);
		SharedUtils.SetActiveUI(groupButtonIsNotPromoted, !b);
		SharedUtils.SetActiveUI(groupIsLeader, b);
		gridHeader.repositionNow = true;
	}

	public void BtnClicked_Kick() {
		if(memberInfo.IsAdmin() && UserInfo.Me.User.packMemberInfo != null && UserInfo.Me.User.packMemberInfo.role != PackRole.OWNER) {
			AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("45851"));
			return;
		}
		string ok = LocalizationChartData.GetString("2696");
		string message = LocalizationChartData.Format("45211", memberInfo.displayName);
		// The kick request is sent only when the popup returns btn_yes.
		AJPWWindowManager.ShowPopupNowYesNo(message, ok, (string btn) => {
			if(btn == "btn_yes") {
				PackXtHandler.RequestKickPack(memberInfo.username);
			}
		});
	}
	#endregion 

	public GameObject groupAdmin;
	private bool _adminControlsOpen;

	[Header("Admin")]
	public UIWidget widgetBG;
	public GameObject groupButtonIsPromoted;
	public GameObject groupButtonIsNotPromoted;




	private UITable _tableParent;
	private int _widgetBGStartH = -1;
	public float expandedH = 200f;
}
