/*
 * Lets the user choose buddies to invite to a pack. Setup hides the grid and shows a loading group
 * while PackManager fetches each buddy's pack status. SpawnBuddies then creates one button per
 * listed buddy, sorts the buttons and reveals the grid. The selection lives in _buddiesAdded,
 * which changes through AddPackBuddy and RemovePackBuddy. Every frame, MUpdate redraws the count
 * label and each button's added state from that list. Send hands the list to PackManager and
 * closes the window.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_Window_PackInviteBuddies : FENSANOR.NGUI.AJPWWindow
{
  public UILabel labelInviteBuddies;
  public UIScrollView buddyScrollView;
  public UIGrid buddyGrid;
  public UI_Btn_PackInviteBuddy btnPackInviteBuddyPrefab;
  public GameObject grpSelectAll;
  public GameObject grpDeselectAll;
  private bool _selected;
  /// <summary>
  /// Buttons that have been spawned, in sorted order, read by MUpdate and by the select-all and
  /// deselect-all buttons.
  /// </summary>
  private List<UI_Btn_PackInviteBuddy> _buddies = new List<UI_Btn_PackInviteBuddy>();
  /// <summary>
  /// Buddies chosen for the invite, holding each BuddyInfo at most once.
  /// </summary>
  private List<BuddyInfo> _buddiesAdded = new List<BuddyInfo>();
  public GameObject groupLoading;

  public void Setup(PackInfo inPackInfo)
  {
    SharedUtils.SetActiveUI(buddyGrid, false);
    Loading(true);
    PackManager.GetBuddyPackList((List<BuddyPackListMessage.Buddy> buddies) =>
    {
      SpawnBuddies(buddies);
      Loading(false);
    });
  }

  private void SpawnBuddies(List<BuddyPackListMessage.Buddy> buddyPackList)
  {
    BuddyManager bm = SingletonManagerBase<BuddyManager>.instance;

    SharedUtils.DestroyChildren(buddyGrid.transform);

    // Only buddies that have user info and a Moderated user-name status are listed; all others are
    // skipped.
    foreach(BuddyInfo buddy in bm.Buddies.Values)
    {
      if(buddy.UserInfo == null)
      {
        continue;
      }

      if(buddy.UserInfo.userNameStatus != UserNameStatus.Moderated)
      {
        continue;
      }

      // Matches buddies by name against the fetched list. Find returns null when a buddy is
      // absent, and that null is passed on to the button.
      BuddyPackListMessage.Buddy packInfo = buddyPackList.Find(x => x.name == buddy.UserName);

      SpawnBuddy(buddy, packInfo);
    }

    // Buddies who are not in a pack come first, then those who are. Within each group, names
    // compare case-insensitively; for example, "amy" sorts before "Bob".
    _buddies.Sort(delegate (UI_Btn_PackInviteBuddy a, UI_Btn_PackInviteBuddy b)
    {
      if(a.inPack && !b.inPack)
      {
        return 1;
      }
      else if(!a.inPack && b.inPack)
      {
        return -1;
      }
      return string.Compare(a.buddyName.text, b.buddyName.text, true);
    });

    // The sorted order becomes the sibling order, which sets where the grid places each button.
    foreach(UI_Btn_PackInviteBuddy buddy in _buddies)
    {
      buddy.transform.SetAsLastSibling();
    }

    SharedUtils.SetActiveUI(buddyGrid, true);
    buddyGrid.repositionNow = true;

    // Resetting the scroll position is put off for three yields, after the grid has had time to
    // reposition.
    LCR.instance.DoAfterThreeYields(() => buddyScrollView.ResetPosition());
  }

  private void SpawnBuddy(BuddyInfo inBuddyInfo, BuddyPackListMessage.Buddy packInfo)
  {
    GameObject buddyGroup = SharedUtils.Instance(btnPackInviteBuddyPrefab.gameObject) as GameObject;

    // If instantiation or the component lookup fails, no button is tracked for that buddy.
    if(buddyGroup == null)
    {
      return;
    }
    buddyGroup.transform.parent = buddyGrid.transform;
    buddyGroup.transform.localScale = btnPackInviteBuddyPrefab.transform.localScale;

    UI_Btn_PackInviteBuddy pib = buddyGroup.GetComponent<UI_Btn_PackInviteBuddy>();

    if(pib == null)
    {
      return;
    }
    pib.Setup(inBuddyInfo, packInfo, this);
    _buddies.Add(pib);
  }

  public override void MUpdate()
  {
    base.MUpdate();

    string message = LocalizationChartData.GetString("42030");
    // The localized text gets the number of chosen buddies as its first format argument.
    labelInviteBuddies.text = string.Format(message, _buddiesAdded.Count);

    for(int i = 0; i < _buddies.Count; i++)
    {
      bool added = _buddiesAdded.Contains(_buddies[i].buddyInfo);

      _buddies[i].SetAdded(added);
    }
  }

  public void BtnClicked_SelectAll()
  {
    SharedUtils.SetActiveUI(grpSelectAll, false);
    SharedUtils.SetActiveUI(grpDeselectAll, true);

    for(int i = 0; i < _buddies.Count; i++)
    {
      AddPackBuddy(_buddies[i]);
    }
  }

  public void BtnClicked_DeselectAll()
  {
    SharedUtils.SetActiveUI(grpSelectAll, true);
    SharedUtils.SetActiveUI(grpDeselectAll, false);
    for(int i = 0; i < _buddies.Count; i++)
    {
      RemovePackBuddy(_buddies[i]);
    }
  }

  public void BtnClicked_Send()
  {
    PackManager.InviteBuddies(_buddiesAdded);
    Close();
  }

  public void AddPackBuddy(UI_Btn_PackInviteBuddy inBuddy)
  {
    // Duplicates are ignored, and buddies already in a pack are never added, so Select All skips
    // them.
    if(_buddiesAdded.Contains(inBuddy.buddyInfo) == false)
    {
      if(!inBuddy.inPack)
        _buddiesAdded.Add(inBuddy.buddyInfo);
    }
  }

  public void RemovePackBuddy(UI_Btn_PackInviteBuddy inBuddy)
  {
    if(_buddiesAdded.Contains(inBuddy.buddyInfo))
    {
      _buddiesAdded.Remove(inBuddy.buddyInfo);
    }
  }

  private void Loading(bool inValue)
  {
    SharedUtils.SetActiveUI(groupLoading, inValue);
  }
}
