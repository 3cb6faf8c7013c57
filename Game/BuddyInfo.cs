/*
 * Keeps a buddy's user info and online status, and wraps a buddy in an event struct. The status is
 * set by the constructor or SetOnlineStatus; IsOnline and the name properties read it and the
 * wrapped UserInfo.
 */
using System;
using UnityEngine;

public enum OnlineStatus {
    OFFLINE_ACTIVE = 0,
    ONLINE = 1,
    INACTIVE = 2,
    OFFLINE_ARCHIVED = -1,
    OFFLINE_UNKNOWN = -2
};

[Serializable]
public class BuddyInfo {
    private UserInfo _userInfo;

    private OnlineStatus onlineStatus;
    public bool IsOnline {
        get {
            // Only ONLINE counts; INACTIVE, OFFLINE_ARCHIVED and OFFLINE_UNKNOWN all read as
            // offline.
            return (onlineStatus == OnlineStatus.ONLINE);
        }
        private set {
            onlineStatus = value ? OnlineStatus.ONLINE : OnlineStatus.OFFLINE_ACTIVE;
        }
    }

    public string currentAvatarName;
    public long currentAvatarDbId;
    public int dbUserId;

    public UserInfo UserInfo {
        get {
            return _userInfo;
        }
    }

    /// <summary>
    /// Both name properties read the wrapped UserInfo, which must not be null; they differ only in
    /// the flag passed to GetUserName.
    /// </summary>
    public string UserName {
        get {
            return UserInfo.GetUserName(false);
        }
    }

    public string moderatedUserName {
        get {
            return UserInfo.GetUserName(true);
        }
    }

    public BuddyInfo(UserInfo inUserInfo, OnlineStatus inOnlineStatus) {
        _userInfo = inUserInfo;
        onlineStatus = inOnlineStatus;
    }

    /// <summary>
    /// Updates the online status because a buddy event happened (on buddy list includes moderated names)
    /// </summary>
    /// <param name="isOnline">If set to <c>true</c> is online.</param>
    public void SetOnlineStatus(bool isOnline) {
        // A false input always becomes OFFLINE_ACTIVE, so an INACTIVE, archived or unknown status
        // given at construction is replaced.
        if (isOnline) {
            onlineStatus = OnlineStatus.ONLINE;
        } else {
            onlineStatus = OnlineStatus.OFFLINE_ACTIVE; // or inactive
        }
    }
}

public struct BuddyEvent {
    public BuddyInfo buddy;
    /// <summary>
    /// Needs buddy and its UserInfo to be set; a default BuddyEvent has a null buddy.
    /// </summary>
    public string userName {
        get {
            return buddy.UserInfo.GetUserName(false);
        }
    }

    public BuddyEvent(BuddyInfo inBuddy) {
        buddy = inBuddy;
    }
}
