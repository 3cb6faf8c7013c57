/*
 * Shows the details of a pack and which join action is open to the user. OpenWindow with an id
 * first fetches the PackInfo from PackManager, then opens the window by info. Setup fills the
 * labels, crest and allegiance visuals. If the user is not in a pack, it picks one join-state
 * group to show. It then requests the member list, which fills in asynchronously while a loading
 * group is shown. Pack-join network messages are heard from MStart to MOnDestroy. BtnClicked_Join
 * sends the request and closes; OnPackJoin reports the result.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;

public class UI_Window_PackInfo : FENSANOR.NGUI.AJPWWindow
{
  private PackInfo _packInfo;
  public UI_PackInfo_PackMember packInfoPackMemberPrefab;
  public UILabel labelPackName;
  [FormerlySerializedAs("labelFounderName")]
  public UILabel labelOwnerName;
  public UIScrollView packMembersScroll;
  public UITexture packCrest;
  public UITexture texuturePackAllegianceAlpha;
  public UITexture texturePackAllegianceIcon;
  public UILabel labelAllegianceAlphaName;

  public GameObject groupNotInPack;
  public GameObject groupLocked;
  public GameObject groupJoin;
  public GameObject groupRequestToJoin;
  public GameObject groupHaveInvite;
  public GameObject groupPendingRequest;
  public GameObject groupFull;
  public GameObject groupAlreadyInPack;
  public UILabel labelMembers;
  public UILabel labelFoundingDate;
  public GameObject groupLoadingMembers;

  public static void OpenWindow(int inPackId)
  {
    PackManager.instance.GetPackInfo(inPackId, (PackInfo packInfo) =>
    {
      OpenWindow(packInfo);
    });
  }

  public static void OpenWindow(PackInfo inPackInfo)
  {
    System.Action<UI_Window_PackInfo> done = delegate (UI_Window_PackInfo window)
    {
      window.Setup(inPackInfo);
    };
    AJPWWindowManager.OpenWindow("UI_Window_PackInfo", done);
  }

  public void Setup(PackInfo inPackInfo)
  {
    _packInfo = inPackInfo;

    // A null pack leaves every widget as it was, and no members are requested.
    if(_packInfo == null)
    {
      return;
    }
    
    string ownerName = LocalizationChartData.Format("45133", new object[] { SharedUtils.GetDisplayUserName(_packInfo.ownerUsername, _packInfo.ownerUsernameStatus) });

    labelPackName.text = _packInfo.NameForDisplay;
    labelOwnerName.text = ownerName;
    labelFoundingDate.text = _packInfo.dateCreated.ToShortDateString();

    // At most one of these five flags becomes true. All stay false while the user is already in a
    // pack, so no join group shows then.
    bool _join = false;
    bool _requestToJoin = false;
    bool _haveInvite = false;
    bool _pendingRequest = false;
    bool _full = false;

    SharedUtils.SetActiveUI(groupNotInPack, !PackManager.inPack);
    SharedUtils.SetActiveUI(groupAlreadyInPack, PackManager.inPack);

    if(PackManager.inPack == false)
    {
      bool locked = _packInfo.locked;
      bool haveInvite = UserInfo.Me.MyPackInvites.ContainsKey(_packInfo.packId);
      bool pendingRequest = UserInfo.Me.MyPackRequests.ContainsKey(_packInfo.packId);
      // The pack counts as full once MemberCount reaches the limit from global chart data; for
      // example, with a limit of 20, a pack of 20 members is full.
      bool full = _packInfo.MemberCount >= GlobalChartData.GetIntWithDefID("45956", 0);

      // Priority order: full beats an invite, an invite beats a pending request, and a pending
      // request beats locked. For example, a locked pack the user is invited to shows the invite
      // group.
      if(full)
      {
        _full = true;
      }
      else if(haveInvite)
      {
        _haveInvite = true;
      }
      else if(pendingRequest)
      {
        _pendingRequest = true;
      }
      else if(locked)
      {
        _requestToJoin = true;
      }
      else
      {
        _join = true;
      }
    }

    SharedUtils.SetActiveUI(groupJoin, _join);
    SharedUtils.SetActiveUI(groupRequestToJoin, _requestToJoin);
    SharedUtils.SetActiveUI(groupHaveInvite, _haveInvite);
    SharedUtils.SetActiveUI(groupPendingRequest, _pendingRequest);
    SharedUtils.SetActiveUI(groupFull, _full);
    // The locked group follows the pack's flag directly, whether or not the user is in a pack.
    SharedUtils.SetActiveUI(groupLocked, _packInfo.locked);

    PackManager.instance.SetPackCrest(_packInfo, packCrest);
    PackUtils.SetPackMembers(inPackInfo, labelMembers);

    PackUtils.SetAllegianceIcon(inPackInfo.packAllegiance, texturePackAllegianceIcon);
    PackUtils.SetAllegianceName(inPackInfo.packAllegiance, labelAllegianceAlphaName);

    // Every pack UX helper under this window gets the allegiance, so those buttons match the pack.
    List<UI_Btn_PackUXHelper> helpers = transform.GetAllComponentsInChildren<UI_Btn_PackUXHelper>();

    for(int i = 0; i < helpers.Count; i++)
    {
      helpers[i].SetPackAllegiance(inPackInfo.packAllegiance);
    }

    PackUtils.SetAllegianceImage(inPackInfo.packAllegiance, texuturePackAllegianceAlpha);
    PackUtils.SetChildAllegianceColorWidgets(gameObject, inPackInfo.packAllegiance);

    SpawnPackMembers();
  }
  
  private void SpawnPackMembers()
  {
    Loading(true);
    // Old rows are destroyed before the request so a reused window does not show the previous
    // pack's members.
    SharedUtils.DestroyChildren(packMembersScroll.transform);
    PackManager.instance.GetPackMembers(_packInfo, (ICollection<PackMemberInfo> members) =>
    {
      Loading(false);

      // An empty member list is handled as the pack being unavailable: a popup is queued and the
      // window closes without listing anything.
      if(members.Count == 0)
      {
        AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("47330"), string.Empty);
        Close();
        return;
      }

      foreach(PackMemberInfo memberInfo in members)
      {
        AddPackMember(memberInfo, false);
      }
      // The table is repositioned once, after all rows are added, and then the scroll view is
      // reset to its start.
      packMembersScroll.GetComponent<UITable>().repositionNow = true;

      packMembersScroll.ResetPosition();
    });
  }

  private void AddPackMember(PackMemberInfo inInfo, bool isSingle)
  {
    UI_PackInfo_PackMember memberGroup = Instantiate(packInfoPackMemberPrefab);
    memberGroup.transform.parent = packMembersScroll.transform;
    memberGroup.transform.localPosition = Vector3.zero;
    memberGroup.transform.localScale = Vector3.one;

    // Setting the parent already places the row last. Only the owner is moved, to the front, so
    // the other rows keep their order of arrival.
    if(inInfo.role == PackRole.OWNER)
    {
      memberGroup.transform.SetAsFirstSibling();
    }
    else if(inInfo.IsAdmin() == false)
    {
      memberGroup.transform.SetAsLastSibling();
    }

    memberGroup.Setup(inInfo);
  }

  public override void MStart()
  {
    base.MStart();

    // The listener is registered here and removed in MOnDestroy with the same key and handler;
    // both calls must stay matched.
    CoreMessageManager.AddListener<PackJoinMessage>("Network.#pj", OnPackJoin, string.Empty);
  }

  public override void MOnDestroy()
  {
    base.MOnDestroy();

    CoreMessageManager.RemoveListener<PackJoinMessage>("Network.#pj", OnPackJoin, string.Empty);
  }

  public void OnPackJoin(PackJoinMessage msg)
  {
    Loading(false);

    if(msg.Success == false)
    {
      SharedUtils.QueuePopup("Pack Join Fail", "Failure");
      return;
    }

    SharedUtils.QueuePopup("Pack Join Success", "Success");
    // On success the search window is closed as well, since the user has now joined.
    AJPWWindowManager.CloseWindow("UI_Window_PackSearch", true);
    Close();
  }

  public void BtnClicked_Join()
  {
    // Non-members see the upsell instead of sending a join request.
    if(UserInfo.Me.User.isMember == false)
    {
      PackUtils.ShowPackUpsell();
      return;
    }

    // The window closes right after the request is sent; the outcome arrives later through
    // OnPackJoin.
    PackManager.JoinPack(_packInfo);
    Close();
    Loading(true);
  }

  public void BtnClicked_Join_AlreadyInPack()
  {
    SharedUtils.QueuePopup(LocalizationChartData.GetString("45857"), string.Empty);
  }

  public void Loading(bool inLoading)
  {
    SharedUtils.SetActiveUI(groupLoadingMembers, inLoading);
  }

  public void BtnCLicked_ReportPack()
  {
    UI_Window_Report.Open(_packInfo);
  }
}
