/*
 * Message handlers shared by the local, networked and clone avatar subclasses, which register them
 * with CoreMessageManager. Each handler updates the shared info record or the user's
 * current-avatar pointers. It then refreshes what is visible: accessories, name bar, pet, host-PvP
 * bubble or emote.
 */
using UnityEngine;

[ManagedBehaviourManager("AvatarManager")]
public class AvatarBase : ActorBase
{
    // Clothing updated
    protected void OnClothingChangedList(XtMessage inMessage)
    {
        // Serves both clothing list message types. The message content is not read; accessories
        // are rebuilt from the info already held.
        UpdateAccessoriesFromInfo();
    }

    protected void OnAvatarSwitch(AvatarSwitchMessage inMessage)
    {
        if (!inMessage.Success) return;

        userInfo.CurrentAvInfo = inMessage.AvatarInfo;
        userInfo.CurrentAvatar = this;
        UpdateAvatarInfo(inMessage.AvatarInfo);

        // Renames the GameObject to the localized avatar name before the name bar text is
        // refreshed from it.
        name = inMessage.AvatarInfo.LocalizedName;
        ActorUI.UpdateNameBarText();
    }

    protected void OnPetSwitch(PetSwitchMessage inMessage)
    {
        if (usesPets)
        {
            if (avatarInfo != null) UpdatePetFromInfo();
        }
    }

    protected void OnAvatarData(AvatarDataMessage inMessage)
    {
        AvatarInfo currentAvInfo = info as AvatarInfo;
        // Only data for the avatar held in info is applied. The update goes to
        // userInfo.CurrentAvatar, which need not be this object.
        if (inMessage.AvInfo.invId == currentAvInfo.invId)
        {
            currentAvInfo.ApplyChangesToRegisteredActors();
            currentAvInfo.userInfo.CurrentAvatar.UpdateAvatarInfo(inMessage.AvInfo);
        }

        // Runs whether or not the inventory id matched.
        UI_HUD.instance.UpdateTreasureHuntCount();
    }

    protected void OnHostPVP(ChatHostPvpMessage inMessage)
    {
        if (inMessage.IsClear)
        {
            info.hostPvpDef = null;
            HideHostPVP();
        }
        else if (inMessage.FromUserId != UserInfo.Me.User.sfsUserId)
        {
            info.hostPvpDef = MiniGameChartData.GetDefWithDefID(inMessage.MinigameDefId);
            ShowHostPVP(info.hostPvpDef);
        }
    }

    protected void OnShowEmote(ChatEmoteMessage inMessage)
    {
        string emoteId = inMessage.EmoteDefId;
        string optionalData = inMessage.OptionalData;
        if (emoteId == SpecialEmoteID.RemoveActiveEmote)
        {
            HideEmote();
            info.activeEmote = null;
        }
        else if (emoteId == SpecialEmoteID.RemoveActivePersistentEmote)
        {
            HidePersistentEmote();
            info.persistentEmote = null;
        }
        else
        {
            var emoteDef = AvatarEmoteChartData.GetDefWithDefID(emoteId);
            // An unknown emote id changes nothing.
            if (emoteDef != null)
            {
                if (emoteDef.isPersistent)
                {
                    info.persistentEmote = emoteDef;
                    info.persistentEmoteData = optionalData;
                }
                else
                {
                    // A zero-duration emote is stored as activeEmote, except on the local avatar,
                    // where the method returns without showing it. An emote with a non-zero
                    // duration is shown but not stored.
                    if (emoteDef.duration == 0f)
                    {
                        if (IsLocal)
                        {
                            // dont show animations on self emotes
                            return;
                        }
                        info.activeEmote = emoteDef;
                    }
                }

                ShowEmote(emoteDef, optionalData);
            }
        }
    }
}
