/*
 * Shows an alert badge for pack feed activity newer than a timestamp saved locally for each badge.
 * Refresh loads that timestamp and counts chat or join-request entries at or after it, plus one
 * when pack loot is available, then shows or hides the group. An ALL badge repeats this every
 * second, while a single-type badge checks once per enable. ClearNotifications hides the badge and
 * saves the current time, so earlier entries stop counting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_PackFeedChangeAlert : ManagedBehaviour
{
    [Serializable]
    public enum Type
    {
        ALL,
        NEWCHAT,
        NEWJOINREQUEST,
        UNCLAIMEDPACKLOOT
    }

    public Type type;

    public GameObject group;

    private UILabel _label;

    private DateTime _lastTimestamp;

    private string _saveTimeStamp;

    /// <summary>
    /// The key combines the parent object's name, a fixed marker and the type, so badges of the
    /// same type under different parents keep separate timestamps. It is cached on first use, so
    /// renaming the parent later has no effect.
    /// </summary>
    public string SaveTimeStamp
    {
        get
        {
            if (_saveTimeStamp == null)
            {
                _saveTimeStamp = gameObject.transform.parent.gameObject.name + _packFeedTimeStampSave + type.ToString();
            }
            return _saveTimeStamp;
        }
    }

    private readonly string _packFeedTimeStampSave = "_PFTS_";

    public override void MOnEnable()
    {
        base.MOnEnable();
        if (group != null)
        {
            _label = group.GetComponentInChildren<UILabel>(true);
        }
        if ((bool)_label)
        {
            _label.text = string.Empty;
        }
        SharedUtils.SetActiveUI(group, false);
        // Only ALL polls, once per second; the other types update only when enabled again.
        if (type == Type.ALL)
        {
            StartCoroutine(RefreshCoroutine());
        }
        else
        {
            Refresh();
        }
    }

    private IEnumerator RefreshCoroutine()
    {
        while (true)
        {
            Refresh();
            yield return new WaitForSeconds(1f);
        }
    }

    private void Refresh()
    {
        // Outside a pack nothing runs, so the badge stays as MOnEnable left it: hidden and empty.
        if (!PackManager.inPack)
        {
            return;
        }
        string savedTimestamp = CoreLocalSaveManager.instance.GetString(SaveTimeStamp, true);
        // With no saved value, the time falls back to DateTime tick zero, so every feed entry
        // counts as new. The fallback goes through the same ToString format as saved values, so
        // the one Parse below handles both.
        if (savedTimestamp.Length == 0)
        {
            savedTimestamp = new DateTime(0L).ToString();
        }
        _lastTimestamp = DateTime.Parse(savedTimestamp);
        CheckForNotifications();
    }

    private void CheckForNotifications()
    {
        int count = 0;
        if (SingletonManagerBase<PackManager>.instance.feed != null)
        {
            foreach (PackFeedInfo item in SingletonManagerBase<PackManager>.instance.feed)
            {
                if (item == null)
                {
                    continue;
                }
                // An entry stamped exactly at the saved time still counts, because the comparison
                // is >= 0.
                if (DateTime.Compare(item.ts, _lastTimestamp) >= 0)
                {
                    // The runtime class and the feedType string must both match, and the badge
                    // type must accept that kind of entry.
                    bool isNewChat = item is PackFeedChat && item.feedType == "packChat" && (type == Type.NEWCHAT || type == Type.ALL);
                    bool isNewJoinRequest = item is PackFeedInvite && item.feedType == "packInvite" && (type == Type.NEWJOINREQUEST || type == Type.ALL);
                    if (isNewChat || isNewJoinRequest)
                    {
                        count++;
                    }
                }
            }
        }
        // Loot adds at most one, whether the gem tree, the pack loot or both are available.
        if ((type == Type.UNCLAIMEDPACKLOOT || type == Type.ALL) && (SingletonManagerBase<PackManager>.instance.packGemTreeAvailable || SingletonManagerBase<PackManager>.instance.packLootAvailable))
        {
            count++;
        }
        UpdateNotification(count);
    }

    private void UpdateNotification(int inNotifications)
    {
        bool show = inNotifications > 0;
        if (show && !(_label == null))
        {
            string text = "!";
            // ALL and loot badges show "!" rather than a number; a NEWCHAT badge with 3 unseen
            // chats shows 3.
            if (type != Type.ALL && type != Type.UNCLAIMEDPACKLOOT)
            {
                text = inNotifications.ToString();
            }
            _label.text = text;
        }
        SharedUtils.SetActiveUI(group, show);
    }

    public void ClearNotifications()
    {
        UpdateNotification(0);
        // The time is saved as text in the same ToString format that Refresh parses.
        _lastTimestamp = DateUtils.Now;
        CoreLocalSaveManager.instance.SetString(SaveTimeStamp, _lastTimestamp.ToString());
    }
}
