/*
 * Keeps the player's buddies in a map keyed by lowercase user name and blocked users in a separate
 * list of names as sent, both changed only by server messages subscribed in MStart and
 * unsubscribed in MOnDestroy. Full buddy and block list messages replace their collection; add,
 * status, rename, remove, block and unblock messages patch it and announce each change through
 * SendMessageOld so listeners can refresh. Buddy room join replies either drop the loading screen
 * or request a join of the named room.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuddyManager : SingletonManagerBase<BuddyManager>
{
    /// <summary>
    /// Created in MStart, so it is null before then; keys are lowercased user names, which makes
    /// buddy lookups case-insensitive.
    /// </summary>
    public Dictionary<string, BuddyInfo> Buddies { get; private set; }

    /// <summary>
    /// Holds names exactly as the server sent them, so IsBlocked matches case-sensitively.
    /// </summary>
    private List<string> _blocked = new List<string>();

    public BuddyManager()
    {
    }

    public override void MStart()
    {
        CoreMessageManager.AddListener<BuddyListMessage>("Network.OnBuddyList", OnBuddyList, string.Empty);
        CoreMessageManager.AddListener<BlockListMessage>("Network.OnBlocklist", OnBlockList, string.Empty);
        CoreMessageManager.AddListener<BuddyAddMessage>("Network.OnBuddyAdd", OnBuddyAdd, string.Empty);
        CoreMessageManager.AddListener<BuddyAddRequestMessage>("Network.OnBuddyAddRequest", OnBuddyAddRequest, string.Empty);
        CoreMessageManager.AddListener<BuddyAddConfirmMessage>("Network.OnBuddyAddConfirm", OnBuddyAddConfirm, string.Empty);
        CoreMessageManager.AddListener<BuddyStatusMessage>("Network.OnBuddyStatus", OnBuddyStatus, string.Empty);
        CoreMessageManager.AddListener<BuddyRemoveMessage>("Network.OnBuddyRemove", OnBuddyRemove, string.Empty);
        CoreMessageManager.AddListener<BuddyRoomMessage>("Network.br", OnBuddyRoom, string.Empty);
        CoreMessageManager.AddListener<BuddyRoomJoinMessage>("Network.brj", OnBuddyRoomJoin, string.Empty);
        CoreMessageManager.AddListener<UserBlockMessage>("Network.OnUserBlock", OnUserBlock, string.Empty);
        CoreMessageManager.AddListener<UserUnblockMessage>("Network.OnUserUnblock", OnUserUnblock, string.Empty);
        Buddies = new Dictionary<string, BuddyInfo>();
    }

    public override void MOnDestroy()
    {
        CoreMessageManager.RemoveListener<BuddyListMessage>("Network.OnBuddyList", OnBuddyList, string.Empty);
        CoreMessageManager.RemoveListener<BlockListMessage>("Network.OnBlocklist", OnBlockList, string.Empty);
        CoreMessageManager.RemoveListener<BuddyAddMessage>("Network.OnBuddyAdd", OnBuddyAdd, string.Empty);
        CoreMessageManager.RemoveListener<BuddyAddRequestMessage>("Network.OnBuddyAddRequest", OnBuddyAddRequest, string.Empty);
        CoreMessageManager.RemoveListener<BuddyAddConfirmMessage>("Network.OnBuddyAddConfirm", OnBuddyAddConfirm, string.Empty);
        CoreMessageManager.RemoveListener<BuddyStatusMessage>("Network.OnBuddyStatus", OnBuddyStatus, string.Empty);
        CoreMessageManager.RemoveListener<BuddyRemoveMessage>("Network.OnBuddyRemove", OnBuddyRemove, string.Empty);
        CoreMessageManager.RemoveListener<BuddyRoomMessage>("Network.br", OnBuddyRoom, string.Empty);
        CoreMessageManager.RemoveListener<BuddyRoomJoinMessage>("Network.brj", OnBuddyRoomJoin, string.Empty);
        CoreMessageManager.RemoveListener<UserBlockMessage>("Network.OnUserBlock", OnUserBlock, string.Empty);
        CoreMessageManager.RemoveListener<UserUnblockMessage>("Network.OnUserUnblock", OnUserUnblock, string.Empty);
    }

    /// <summary>
    /// Lowercases the name before lookup and returns null when no buddy matches.
    /// </summary>
    public BuddyInfo GetBuddyByUserName(string inUserName)
    {
        BuddyInfo info;
        Buddies.TryGetValue(inUserName.ToLower(), out info);
        return info;
    }

    public bool IsBuddy(string inUserName)
    {
        return Buddies.ContainsKey(inUserName.ToLower());
    }

    public bool IsBlocked(string userName)
    {
        return _blocked.Contains(userName);
    }

    /// <summary>
    /// Scans every buddy and returns the first name with that database id, or an empty string when
    /// none matches.
    /// </summary>
    public string GetNameByDbUserId(int dbUserId)
    {
        foreach (BuddyInfo info in Buddies.Values)
        {
            if (info.dbUserId == dbUserId)
            {
                return info.UserName;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Replaces the whole map, online buddies first. Dictionary.Add throws if two entries share a
    /// lowercase name.
    /// </summary>
    private void OnBuddyList(BuddyListMessage inMessage)
    {
        Buddies.Clear();

        for (int i = 0; i < inMessage.OnlineBuddies.Length; i++)
        {
            Buddies.Add(inMessage.OnlineBuddies[i].UserName.ToLower(), inMessage.OnlineBuddies[i]);
        }

        for (int i = 0; i < inMessage.OfflineBuddies.Length; i++)
        {
            Buddies.Add(inMessage.OfflineBuddies[i].UserName.ToLower(), inMessage.OfflineBuddies[i]);
        }

        CoreMessageManager.SendMessageOld("OnBuddyListReceived");
    }

    /// <summary>
    /// Listeners receive this same list instance, so later block and unblock changes are visible
    /// through their reference.
    /// </summary>
    private void OnBlockList(BlockListMessage inMessage)
    {
        _blocked.Clear();
        _blocked.AddRange(inMessage.BlockedUsernames);

        CoreMessageManager.SendMessageOld("OnBlockListReceived", new object[] { "blockList", _blocked });
    }

    /// <summary>
    /// Only the failure flags below show a popup; any other flag is ignored here.
    /// </summary>
    private void OnBuddyAdd(BuddyAddMessage inMessage)
    {
        string displayName = SharedUtils.GetDisplayUserName(inMessage.Username, inMessage.UserNameStatus);

        switch (inMessage.BuddyAddFlag)
        {
            case BuddyAddFlag.SEND_FAILED:
                AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("2672"));
                break;
            case BuddyAddFlag.FAILED_FULL:
            case BuddyAddFlag.FAILED_FULL_ON_CONFIRM:
                AJPWWindowManager.QueuePopupOK(string.Format(LocalizationChartData.GetString("2533"), displayName));
                break;
            case BuddyAddFlag.FAILED_DISABLED:
                AJPWWindowManager.QueuePopupOK(string.Format(LocalizationChartData.GetString("2530"), displayName));
                break;
        }
    }

    private void OnBuddyAddRequest(BuddyAddRequestMessage inMessage)
    {
        GCR.instance.StartCoroutine(DisplayConfirmPopup(inMessage.Username, inMessage.UserNameStatus));
    }

    /// <summary>
    /// Waits frame by frame until requests can be received, so a request that arrives earlier is
    /// deferred rather than dropped.
    /// </summary>
    private IEnumerator DisplayConfirmPopup(string userName, UserNameStatus userNameStatus)
    {
        while (!SharedUtils.CanReceiveRequests)
            yield return null;
        UI_ConfirmBuddy.QueueConfirmBuddyRequest(userName, userNameStatus);
    }

    /// <summary>
    /// Builds a fresh user info with id -1; Add throws if a buddy with the same lowercase name
    /// already exists. The popup depends on whether requests can be received, but the
    /// "OnBuddyAdded" message is always sent.
    /// </summary>
    private void OnBuddyAddConfirm(BuddyAddConfirmMessage inMessage)
    {
        UserInfo userInfo = UserInfo.Create(inMessage.Username, inMessage.UserNameStatus, -1);
        BuddyInfo buddyInfo = new BuddyInfo(userInfo, inMessage.IsOnline ? OnlineStatus.ONLINE : OnlineStatus.OFFLINE_ACTIVE);
        buddyInfo.dbUserId = inMessage.DbUserId;
        Buddies.Add(buddyInfo.UserName.ToLower(), buddyInfo);

        if (SharedUtils.CanReceiveRequests)
        {
            AJPWWindowManager.QueuePopupAcceptedBuddyRequest(string.Format(LocalizationChartData.GetString("2547"), buddyInfo.moderatedUserName));
        }
        CoreMessageManager.SendMessageOld("OnBuddyAdded", new object[] { "buddyInfo", buddyInfo });
    }

    /// <summary>
    /// On LOGIN, a known buddy's online state changes only when it differs from the message and an
    /// event is sent, while an unknown name is added with no event. On USERNAME_CHANGE, the shared
    /// user info is renamed if found, and a blocked name is renamed in the block list instead of
    /// the buddy map.
    /// </summary>
    private void OnBuddyStatus(BuddyStatusMessage inMessage)
    {
        BuddyInfo buddyInfo = GetBuddyByUserName(inMessage.Username);
        if (inMessage.BuddyStatusFlag == BuddyStatusFlag.LOGIN)
        {
            if (buddyInfo != null)
            {
                // We're already tracking this user.
                if (buddyInfo.IsOnline && !inMessage.IsOnline)
                {
                    buddyInfo.SetOnlineStatus(false);
                }
                else if (!buddyInfo.IsOnline && inMessage.IsOnline)
                {
                    buddyInfo.SetOnlineStatus(true);
                }

                buddyInfo.UserInfo.userNameStatus = inMessage.UserNameStatus;
                CoreMessageManager.SendMessageOld("OnBuddyStatusChanged", new object[] { "buddyInfo", buddyInfo });
            }
            else
            {
                UserInfo userInfo = UserInfo.Create(inMessage.Username, inMessage.UserNameStatus, -1);
                buddyInfo = new BuddyInfo(userInfo, inMessage.IsOnline ? OnlineStatus.ONLINE : OnlineStatus.OFFLINE_ACTIVE);
                Buddies.Add(buddyInfo.UserName.ToLower(), buddyInfo);
            }
        }
        else if (inMessage.BuddyStatusFlag == BuddyStatusFlag.USERNAME_CHANGE)
        {
            string oldUserName = inMessage.Username;
            string newUserName = inMessage.NewUsername;

            UserInfo userInfo = UserInfo.GetByUserName(oldUserName);
            if (userInfo != null)
            {
                userInfo.Rename(newUserName);
                userInfo.userNameStatus = inMessage.UserNameStatus;
            }

            if (IsBlocked(oldUserName))
            {
                _blocked.Remove(oldUserName);
                _blocked.Add(newUserName);
                CoreMessageManager.SendMessageOld("OnBlockedUserRenamed", new object[] { "userName", oldUserName, "newUserName", newUserName });
            }
            else if (IsBuddy(oldUserName))
            {
                // buddyInfo was looked up under the old name at the top of the method; it is
                // re-keyed under the new lowercase name.
                buddyInfo.UserInfo.SetUserName(newUserName);
                Buddies.Remove(oldUserName.ToLower());
                Buddies.Add(newUserName.ToLower(), buddyInfo);
                CoreMessageManager.SendMessageOld("OnBuddyRenamed", new object[] { "userName", oldUserName, "newUserName", newUserName, "buddyInfo", buddyInfo });
            }
        }
    }

    private void OnBuddyRemove(BuddyRemoveMessage inMessage)
    {
        BuddyInfo info = GetBuddyByUserName(inMessage.Username);

        if (info != null)
        {
            // Removes by the buddy's own stored name, lowercased to match the map key.
            Buddies.Remove(info.UserName.ToLower());
            CoreMessageManager.SendMessageOld("OnBuddyRemoved", new object[] { "buddyInfo", info });
        }
    }

    private void OnBuddyRoom(BuddyRoomMessage inMessage)
    {
    }

    private void OnBuddyRoomJoin(BuddyRoomJoinMessage inMsg)
    {
        // A failed join takes down the loading screen and tells the player with a popup.
        if (!inMsg.Status)
        {
            CoreLoadingManager.FadeOutFromLoadScreen();
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("17102"));
        }
        else
        {
            // inMsg.RoomName will be empty if we are joining the same room we are already in.
            if (inMsg.RoomName == string.Empty)
            {
                CoreLoadingManager.FadeOutFromLoadScreen();
            }
            else
            {
                RoomXtHandler.RequestJoinRoom(inMsg.RoomName, true, true);
            }
        }
    }

    private void OnUserBlock(UserBlockMessage inMessage)
    {
        // Only a successful reply changes the block list and notifies listeners; the same holds
        // for unblock below.
        if (inMessage.Status)
        {
            _blocked.Add(inMessage.Username);
            CoreMessageManager.SendMessageOld("OnUserBlocked", new object[] { "userName", inMessage.Username });
        }
    }

    private void OnUserUnblock(UserUnblockMessage inMessage)
    {
        if (inMessage.Status)
        {
            _blocked.Remove(inMessage.Username);
            CoreMessageManager.SendMessageOld("OnUserUnblocked", new object[] { "userName", inMessage.Username });
        }
    }
}
