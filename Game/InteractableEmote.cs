/*
 * Lets the local avatar play an emote when this object's trigger collider is tapped, and chooses
 * the emote by what the object belongs to. Under a den item, the trigger box copies the item's box
 * collider. A tap there picks a random emote from the item's social emote list, then from the
 * first tap-emote attachment entry, then from the first tap-emote social entry, and plays it as a
 * tray emote with all shared child meshes. Under an avatar that has UI, it plays the shared emote
 * aimed at that avatar's user and mesh index, then hides itself. Otherwise it plays a random emote
 * from tapEmoteIDs.
 */
using System.Collections.Generic;
using UnityEngine;

public class InteractableEmote : ManagedBehaviour
{
    [RootSelector("Emote", "AvatarEmoteChartData", false)] public List<string> tapEmoteIDs = new List<string>();
    public List<int> availableSharedMeshIndices = new List<int>();
    [RootSelector("Emote", "AvatarEmoteChartData", false)] public string sharedTapEmoteID;
    public int sharedTapEmoteIndex = -1;

    private BoxCollider _boxCollider;
    private bool _checkedParentDenItem;
    private DenItem _parentDenItem;
    private bool _checkedParentAvatar;
    private AvatarBase _parentAvatar;
    private BoxCollider _denItemBoxCollider;

    /// <summary>
    /// Looked up only once. The flag stops repeated GetComponentInParent calls even when no parent
    /// is found, so a later reparenting is not noticed.
    /// </summary>
    private DenItem ParentDenItem
    {
        get
        {
            if (!_checkedParentDenItem)
            {
                _checkedParentDenItem = true;
                var gotParentDenItem = GetComponentInParent<DenItem>();
                _parentDenItem = gotParentDenItem;
            }

            return _parentDenItem;
        }
    }

    private AvatarBase ParentAvater
    {
        get
        {
            if (!_checkedParentAvatar)
            {
                _checkedParentAvatar = true;
                var gotParentAvatar = GetComponentInParent<AvatarBase>();
                _parentAvatar = gotParentAvatar;
            }

            return _parentAvatar;
        }
    }

    /// <summary>
    /// Cached only once it is non-null. It reads ParentDenItem.boxCollider, so it may only be used
    /// when a parent den item exists.
    /// </summary>
    private BoxCollider DenItemBoxCollider
    {
        get
        {
            if (_denItemBoxCollider == null)
            {
                _denItemBoxCollider = ParentDenItem.boxCollider;
            }

            return _denItemBoxCollider;
        }
    }

    public override void MStart()
    {
        _boxCollider = GetComponent<BoxCollider>();
        // The object must carry a BoxCollider. It becomes a trigger and, under a den item, takes
        // that item's size and centre so the tap area matches the item.
        _boxCollider.isTrigger = true;

        if (ParentDenItem != null)
        {
            _boxCollider.size = DenItemBoxCollider.size;
            _boxCollider.center = DenItemBoxCollider.center;
        }
    }

    public void TouchTap(Touchable inTouchable)
    {
        if (ParentDenItem != null)
        {
            AvatarEmoteDef emoteDef = null;

            // emoteDef != null == false reads as (emoteDef != null) == false, meaning emoteDef is
            // null. Random.Range with ints excludes the upper bound, so every index from 0 to
            // Count-1 is possible.
            if (emoteDef != null == false && ParentDenItem.dataObject.socialEmote.tapEmoteIDs.Count > 0)
            {
                int random = UnityEngine.Random.Range(0, ParentDenItem.dataObject.socialEmote.tapEmoteIDs.Count);
                emoteDef =
                    ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID(ParentDenItem.dataObject.socialEmote.tapEmoteIDs[random], true);
            }

            if (emoteDef != null == false)
            {
                for (int i = 0; i < ParentDenItem.dataObject.attachmentInfo.Count; i++)
                {
                    if (ParentDenItem.dataObject.attachmentInfo[i].customLogic == DenAccessoryDataObject.ECustomLogic.TAPEMOTE &&
                        ParentDenItem.dataObject.attachmentInfo[i].tapEmoteIDs.Count > 0)
                    {
                        // Rounding Random.value * (Count - 1) gives an index from 0 to Count-1,
                        // with the two ends less likely. For example, with 3 ids, values below
                        // about 0.25 give 0, values up to 0.75 give 1, and higher values give 2.
                        int random = Mathf.RoundToInt(UnityEngine.Random.value * (ParentDenItem.dataObject.attachmentInfo[i].tapEmoteIDs.Count - 1));
                        emoteDef =
                            ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID(ParentDenItem.dataObject.attachmentInfo[i].tapEmoteIDs[random],
                                true);
                        break;
                    }
                }
            }

            if (emoteDef != null == false)
            {
                for (int i = 0; i < ParentDenItem.dataObject.socialInfo.Count; i++)
                {
                    if (ParentDenItem.dataObject.socialInfo[i].customLogic == DenAccessoryDataObject.ECustomLogic.TAPEMOTE &&
                        ParentDenItem.dataObject.socialInfo[i].tapEmoteIDs.Count > 0)
                    {
                        int random = Mathf.RoundToInt(UnityEngine.Random.value * (ParentDenItem.dataObject.socialInfo[i].tapEmoteIDs.Count - 1));
                        emoteDef =
                            ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID(ParentDenItem.dataObject.socialInfo[i].tapEmoteIDs[random],
                                true);
                        break;
                    }
                }
            }

            if (emoteDef != null)
            {
                SharedEmoteOptions options = new SharedEmoteOptions();
                options.type = SharedEmoteOptionType.Tray;
                // Mesh ids start at 1, so a count of 3 adds 1, 2 and 3.
                for (int i = 1; i <= emoteDef.sharedChildMeshCount; i++)
                {
                    options.actMeshIDs.Add(i);
                }

                string emoteOptions = JsonUtility.ToJson(options);
                ChatXtHandler.ClearPersistentEmote();
                Avatar_Local.instance.Emote(emoteDef, emoteOptions);
            }
        }
        else if (ParentAvater != null)
        {
            // Nothing happens when the parent avatar has no ActorUI.
            if (ParentAvater.ActorUI != null)
            {
                AvatarEmoteDef emoteDef = ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID(sharedTapEmoteID, true);
                if (emoteDef != null)
                {
                    SharedEmoteOptions options = new SharedEmoteOptions();
                    options.type = SharedEmoteOptionType.Single;
                    options.userID = ParentAvater.userInfo.sfsUserId;
                    options.meshID = sharedTapEmoteIndex;

                    string emoteOptions = JsonUtility.ToJson(options);

                    Avatar_Local.instance.Emote(emoteDef, emoteOptions);
                    // Hidden only after a shared emote is found, so it cannot be tapped again
                    // until something reactivates it.
                    gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // Same rounded random index as above, here over the inspector-set tapEmoteIDs.
            int random = Mathf.RoundToInt(UnityEngine.Random.value * (tapEmoteIDs.Count - 1));
            AvatarEmoteDef emoteDef = ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID(tapEmoteIDs[random], true);
            if (emoteDef != null)
            {
                // This path clears the active emote, while the den item path clears the persistent
                // one.
                ChatXtHandler.ClearActiveEmote();
                Avatar_Local.instance.Emote(emoteDef, null);
            }
        }
    }
}
