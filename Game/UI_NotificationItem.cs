/*
 * Keeps a count badge for one inventory category, chosen by notificationType, showing how many
 * items arrived since the player last opened that inventory menu. Opening a menu copies the
 * current inventory list into a private baseline and then refreshes. Each inventory update
 * compares the live list length with that baseline and pushes the extra items into shared "new"
 * lists on UI_HUD. A DENRELATED badge reads those shared den lists instead of counting for itself.
 * The count group is hidden in one particular level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_NotificationItem : ManagedBehaviour
{
    public enum NotificationType
    {
        NONE,
        DENS,
        ACCESSORIES,
        DENITEMS,
        DENRELATED,
        DENVISITOR
    }

    public NotificationType notificationType;

    public UILabel label;

    public GameObject groupNotification;

    public GameObject groupAlertLabel;

    private int _newValue;

    /// <summary>
    /// Baselines holding a copy of the user's list as it was at the last menu open; only their
    /// lengths are compared later.
    /// </summary>
    private List<DenAccessoryInfo> _lastCheckedDenItems = new List<DenAccessoryInfo>();

    private List<ClothingInfo> _lastCheckedAccessories = new List<ClothingInfo>();

    private List<ClothingInfo> _lastCheckedPetAccessories = new List<ClothingInfo>();

    private List<DenRoomItemInfo> _lastCheckedDens = new List<DenRoomItemInfo>();

    /// <summary>
    /// Replaces the baseline only when the message type and this item's notificationType both
    /// match; other combinations leave every baseline untouched. A null user or list leaves the
    /// baseline empty, so every item then counts as new.
    /// </summary>
    private void SaveInventory(string inInventoryType)
    {
        // Avatar and pet accessories keep separate snapshots, so opening one menu leaves the other's
        // baseline alone.
        if (inInventoryType == "avatarAccessory" && notificationType == NotificationType.ACCESSORIES)
        {
            _lastCheckedAccessories.Clear();
            if (UserInfo.Me.User != null && UserInfo.Me.User.avatarAccessories != null)
            {
                _lastCheckedAccessories.AddRange(UserInfo.Me.User.avatarAccessories);
            }
        }
        else if (inInventoryType == "petAccessory" && notificationType == NotificationType.ACCESSORIES)
        {
            _lastCheckedPetAccessories.Clear();
            if (UserInfo.Me.User != null && UserInfo.Me.User.petClothing != null)
            {
                _lastCheckedPetAccessories.AddRange(UserInfo.Me.User.petClothing);
            }
        }
        else if (inInventoryType == "denItem" && notificationType == NotificationType.DENITEMS)
        {
            _lastCheckedDenItems.Clear();
            if (UserInfo.Me.User != null && UserInfo.Me.User.denAccessories != null)
            {
                _lastCheckedDenItems.AddRange(UserInfo.Me.User.denAccessories);
            }
        }
        else if (inInventoryType == "den" && notificationType == NotificationType.DENS)
        {
            _lastCheckedDens.Clear();
            if (UserInfo.Me.User != null && UserInfo.Me.User.denRooms != null)
            {
                _lastCheckedDens.AddRange(UserInfo.Me.User.denRooms);
            }
        }
    }

    public override void MAwake()
    {
        base.MAwake();
        // Listening lasts from MAwake to MOnDestroy rather than per enable, so counts still update
        // while the object is disabled.
        CoreMessageManager.AddListener("OnInventoryUpdate", OnInventoryUpdated, string.Empty);
        CoreMessageManager.AddListener("OnInventoryMenuOpened", OnInventoryMenuOpened, string.Empty);
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        CoreMessageManager.RemoveListener("OnInventoryUpdate", OnInventoryUpdated, string.Empty);
        CoreMessageManager.RemoveListener("OnInventoryMenuOpened", OnInventoryMenuOpened, string.Empty);
    }

    private void OnInventoryUpdated(Message inMessage)
    {
        // The "message" parameter carries the inventory type string that Refresh matches against.
        string inventoryType = inMessage.GetParam<string>("message");
        Refresh(inventoryType);
    }

    private void OnInventoryMenuOpened(Message inMessage)
    {
        if (inMessage != null)
        {
            string inventoryType = inMessage.GetParam<string>("message");
            // Saving before refreshing makes the baseline equal the live list, so Refresh finds
            // zero new items and clears the matching HUD list.
            SaveInventory(inventoryType);
            Refresh(inventoryType);
        }
    }

    private void Refresh(string inInventoryType)
    {
        // DENRELATED ignores the inventory type and shows only alert groups, with no number,
        // whenever either shared HUD den list has entries.
        if (notificationType == NotificationType.DENRELATED)
        {
            label.text = string.Empty;
            bool hasNewDenContent = UI_HUD.instance.newDenItemInfos.Count > 0 || UI_HUD.instance.newDenInfos.Count > 0;
            SharedUtils.SetActiveUI(groupAlertLabel, hasNewDenContent);
            // The notification group is also hidden in the level whose ID is this string literal,
            // while the alert label still follows the lists.
            SharedUtils.SetActiveUI(groupNotification, hasNewDenContent && SingletonManagerBase<RoomManager>.instance.CurrentLevelID != "18713");
        }
        else
        {
            if (notificationType == NotificationType.ACCESSORIES && inInventoryType == "avatarAccessory")
            {
                // Example: with a baseline of 5 accessories and a live list of 7, the items at
                // indices 5 and 6 are appended to the HUD list and the badge shows 2. This counts
                // correctly only when new items are added at the end of the user's list.
                _newValue = 0;
                if (UserInfo.Me.User.avatarAccessories.Count > _lastCheckedAccessories.Count)
                {
                    for (int i = _lastCheckedAccessories.Count; i < UserInfo.Me.User.avatarAccessories.Count; i++)
                    {
                        UI_HUD.instance.newAvatarAccessoryInfos.Add(UserInfo.Me.User.avatarAccessories[i]);
                        _newValue++;
                    }
                }
                else
                {
                    // A live list no longer than the baseline, as after a removal, clears the HUD
                    // list and leaves the count at zero.
                    UI_HUD.instance.newAvatarAccessoryInfos.Clear();
                }
            }
            // This is a separate if rather than an else-if, but the type strings differ, so at
            // most one branch matches a message.
            if (notificationType == NotificationType.ACCESSORIES && inInventoryType == "petAccessory")
            {
                _newValue = 0;
                if (UserInfo.Me.User.petClothing.Count > _lastCheckedPetAccessories.Count)
                {
                    for (int j = _lastCheckedPetAccessories.Count; j < UserInfo.Me.User.petClothing.Count; j++)
                    {
                        UI_HUD.instance.newPetAccessoryInfos.Add(UserInfo.Me.User.petClothing[j]);
                        _newValue++;
                    }
                }
                else
                {
                    UI_HUD.instance.newPetAccessoryInfos.Clear();
                }
            }
            else if (notificationType == NotificationType.DENITEMS && inInventoryType == "denItem")
            {
                _newValue = 0;
                if (UserInfo.Me.User != null && UserInfo.Me.User.denAccessories.Count > _lastCheckedDenItems.Count)
                {
                    for (int k = _lastCheckedDenItems.Count; k < UserInfo.Me.User.denAccessories.Count; k++)
                    {
                        UI_HUD.instance.newDenItemInfos.Add(UserInfo.Me.User.denAccessories[k]);
                        _newValue++;
                    }
                }
                else
                {
                    UI_HUD.instance.newDenItemInfos.Clear();
                }
            }
            else if (notificationType == NotificationType.DENS && inInventoryType == "den")
            {
                _newValue = 0;
                if (UserInfo.Me.User != null && UserInfo.Me.User.denRooms.Count > _lastCheckedDens.Count)
                {
                    for (int l = _lastCheckedDens.Count; l < UserInfo.Me.User.denRooms.Count; l++)
                    {
                        UI_HUD.instance.newDenInfos.Add(UserInfo.Me.User.denRooms[l]);
                        _newValue++;
                    }
                }
                else
                {
                    UI_HUD.instance.newDenInfos.Clear();
                }
            }
            else if (notificationType == NotificationType.DENVISITOR && inInventoryType == "visitor")
            {
                // Visitors have no baseline; the badge shows the size of the shared visitor list.
                _newValue = UI_HUD.instance.denVisitors.Count;
            }
            // When no branch matched, _newValue keeps its last value, so an unrelated message
            // redisplays the previous count.
            label.text = _newValue.ToString();
            SharedUtils.SetActiveUI(groupNotification, _newValue > 0 && SingletonManagerBase<RoomManager>.instance.CurrentLevelID != "18713");
        }
    }
}
