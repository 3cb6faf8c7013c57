/*
 * Shows buddy-request confirmations one at a time from a static queue. QueueConfirmBuddyRequest
 * adds a user name and status to the queue and queues the popup. Each open reads the head with
 * Peek and OnClose dequeues it, so every open must be matched by one close. On open, the popup
 * requests avatar data if it is missing and renders the requester through UI_BuddyViewer, and a
 * chart-defined timer can close it automatically. Accept and deny send the buddy confirmation, and
 * guests who accept are sent to the account upsell instead.
 */
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

/// <summary>
/// Pairs a requester's user name with the status used to build their display name.
/// </summary>
public struct UserNameWithStatus
{
  public string userName;
  public UserNameStatus status;

  public UserNameWithStatus(string inUserName, UserNameStatus inStatus)
  {
    userName = inUserName;
    status = inStatus;
  }
}

public class UI_ConfirmBuddy : UIPopup
{
  public UITexture renderTexture;

  public UI_SpinWithMouse spinScript;

  public UILabel labelAvatarName;

  /// <summary>
  /// Static and shared by every popup; the head is the request currently shown.
  /// </summary>
  private static Queue<UserNameWithStatus> _userNameQueue = new Queue<UserNameWithStatus>();

  /// <summary>
  /// Counts down in seconds; a value of 0 or less never triggers the auto close.
  /// </summary>
  private float _timerToClose;

  public static void QueueConfirmBuddyRequest(string inUserName, UserNameStatus inUserNameStatus)
  {
    _userNameQueue.Enqueue(new UserNameWithStatus(inUserName, inUserNameStatus));
    AJPWWindowManager.QueuePopup("UI_Popup_ConfirmBuddy");
  }

  public override void MAwake()
  {
    base.MAwake();
    ResetCloseTimer();
  }

  protected override void OnOpen()
  {
    base.OnOpen();
    ResetCloseTimer();
    CoreMessageManager.AddListener<AvatarGetMessage>("Network.ag", OnNetworkAvatarGet);
    if (UI_BuddyCard.instance != null)
    {
      UI_BuddyCard.instance.otherAvatarShown = true;
    }

    // Queue.Peek throws when the queue is empty, so the popup must only open after an entry has
    // been queued.
    UserNameWithStatus entry = _userNameQueue.Peek();
    UserInfo userInfo = UserInfo.GetByUserName(entry.userName);
    if (userInfo == null || userInfo.CurrentAvInfo == null || !userInfo.CurrentAvInfo.HasData)
    {
      // Avatar data is fetched when missing; the reply reaches OnNetworkAvatarGet, which fills in
      // the model.
      AvatarXtHandler.RequestAvatarGet(entry.userName, false);
    }

    UpdateAvatar();
  }

  public override void MUpdate()
  {
    base.MUpdate();
    if (this._timerToClose > 0f)
    {
      this._timerToClose -= Time.deltaTime;
      if (this._timerToClose <= 0f)
      {
        Close();
      }
    }
  }

  protected override void OnClose()
  {
    base.OnClose();
    // Removes the request this popup showed, so the next queued popup reads the next entry.
    _userNameQueue.Dequeue();
    ResetCloseTimer();
    CoreMessageManager.RemoveListener<AvatarGetMessage>("Network.ag", OnNetworkAvatarGet);
  }

  protected override void OnCloseComplete()
  {
    base.OnCloseComplete();
    UI_BuddyViewer.instance.DestroyBuddyConfirmPlayer();
  }

  private void ResetCloseTimer()
  {
    // Falls back to 0 if the def is absent, which turns the auto close off.
    this._timerToClose = GlobalChartData.GetFloatWithDefID("26393", 0f);
  }

  private void OnNetworkAvatarGet(AvatarGetMessage inMessage)
  {
    if (inMessage.AvatarInfo != null)
    {
      // Only replies for the request currently shown update the name and the model.
      if (inMessage.AvatarInfo.userName == _userNameQueue.Peek().userName)
      {
        labelAvatarName.text = inMessage.AvatarInfo.LocalizedName;
        UI_BuddyViewer.instance.Refresh(inMessage.AvatarInfo, true, false, false, DeviceQualityLevel.High, DeviceQualityLevel.High, UI_BuddyViewer.SpawnedPlayerTransform.buddyConfirm);
      }
    }
  }

  protected override void OnConfirmButton(string button)
  {
    // Buttons other than accept and deny send nothing but still reach the base handler.
    string userName = _userNameQueue.Peek().userName;

    if (button == "btn_accept")
    {
      if (!UserInfo.Me.IsGuest)
      {
        BuddyXtHandler.RequestBuddyAddConfirm(userName, true);
      }
      else
      {
        UI_Window_Upsell.Open(UI_Window_Upsell.ETYPE.CREATEACCOUNT, UI_Window_Upsell.ECreateAccountFocus.BUDDIES_TREASUREHUNTS);
      }
    }
    else if (button == "btn_deny")
    {
      BuddyXtHandler.RequestBuddyAddConfirm(userName, false);
    }

    base.OnConfirmButton(button);
  }

  private void UpdateAvatar()
  {
    UserNameWithStatus entry = UI_ConfirmBuddy._userNameQueue.Peek();
    string displayUserName = SharedUtils.GetDisplayUserName(entry.userName, entry.status);
    base.Message = string.Format(LocalizationChartData.GetString("2548"), displayUserName);
    this.renderTexture.mainTexture = UI_BuddyViewer.instance.renderTextureBuddyConfirm;
    UserInfo userInfo = UserInfo.GetByUserName(entry.userName);
    // Without avatar info, the name and model wait for the avatar reply requested in OnOpen.
    if (userInfo != null && userInfo.CurrentAvInfo != null)
    {
      this.labelAvatarName.text = userInfo.CurrentAvInfo.LocalizedName;
      UI_BuddyViewer.instance.Refresh(userInfo.CurrentAvInfo, true, false, false, DeviceQualityLevel.High, DeviceQualityLevel.High, UI_BuddyViewer.SpawnedPlayerTransform.buddyConfirm);
      this.spinScript.target = UI_BuddyViewer.instance._spawnedBuddyConfirmAvatar.transform;
    }
  }
}
