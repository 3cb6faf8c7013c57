/*
 * Represents another player's avatar. InitFromCreate stores the info and caches the user id. It
 * subscribes the movement, emote, host-PvP, removal, clothing, avatar, data and pet handlers under
 * that id, registers with AvatarManager and starts a GCR coroutine. That coroutine defers the mesh
 * build until the local avatar is built and AvatarManager allows it. Movement arrives as update
 * nodes; removal broadcasts AvatarDestroyed and queues a Destroy node. MOnDestroy reverses the
 * subscriptions, the build queue entry and the registration.
 */
using UnityEngine;
using System.Collections;

public class Avatar_Network : AvatarBase
{
    public AvatarInfo Info { get { return info as AvatarInfo; } }

    /// <summary>
    /// Stays -1 until InitFromCreate. MOnDestroy removes listeners under this cached key, so they
    /// match the keys used when adding even if info changes.
    /// </summary>
    private int _cachedSFSUserId = -1;

    public void InitFromCreate(ActorInfo inActorInfo)
    {
        info = inActorInfo;

        // Set before any listener is added, because it is the key for all of them.
        _cachedSFSUserId = inActorInfo.userInfo.sfsUserId;

        CoreMessageManager.AddListener<AvatarUpdateNodeMessage>("Network.au.node", OnAvatarUpdate, _cachedSFSUserId.ToString());

        CoreMessageManager.AddListener<ChatEmoteMessage>("Network.AvatarShowEmote", OnShowEmote, _cachedSFSUserId.ToString());
        CoreMessageManager.AddListener<ChatHostPvpMessage>("Network.ucpvp", OnHostPVP, _cachedSFSUserId.ToString());
        CoreMessageManager.AddListener<AvatarRemoveMessage>("Network.ar", OnRemove, _cachedSFSUserId.ToString());
        CoreMessageManager.AddListener<ClothingChangedListMessage>("Network.ilc", OnClothingChangedList, _cachedSFSUserId.ToString());
        CoreMessageManager.AddListener<ClothingInUseListMessage>("Network.ilu", OnClothingChangedList, _cachedSFSUserId.ToString());
        CoreMessageManager.AddListener<AvatarSwitchMessage>("Network.as", OnAvatarSwitch, _cachedSFSUserId.ToString());
        CoreMessageManager.AddListener<AvatarDataMessage>("Network.ad", OnAvatarData, _cachedSFSUserId.ToString());
        CoreMessageManager.AddListener<PetSwitchMessage>("Network.ps", OnPetSwitch, _cachedSFSUserId.ToString());
        CoreMessageManager.AddListener<PetClothingChangedListMessage>("Network.iplc", OnPetClothingChangedList, _cachedSFSUserId.ToString());
        CoreMessageManager.AddListener<PetClothingInUseListMessage>("Network.iplu", OnPetClothingChangedList, _cachedSFSUserId.ToString());

        SingletonManagerBase<AvatarManager>.instance.RegisterAvatar(this);

        // Runs on GCR rather than this object, so the coroutine's own null checks are what end it
        // after destruction.
        GCR.instance.StartCoroutine(QueuedUpdateAvatarInfo()); //we want to delay initial setup so the player doesn't block start loading for local player (attempts to setup via Network Manager)
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();

        CoreMessageManager.RemoveListener<AvatarUpdateNodeMessage>("Network.au.node", OnAvatarUpdate, _cachedSFSUserId.ToString());

        CoreMessageManager.RemoveListener<ChatEmoteMessage>("Network.AvatarShowEmote", OnShowEmote, _cachedSFSUserId.ToString());
        CoreMessageManager.RemoveListener<ChatHostPvpMessage>("Network.ucpvp", OnHostPVP, _cachedSFSUserId.ToString());
        CoreMessageManager.RemoveListener<AvatarRemoveMessage>("Network.ar", OnRemove, _cachedSFSUserId.ToString());
        CoreMessageManager.RemoveListener<ClothingChangedListMessage>("Network.ilc", OnClothingChangedList, _cachedSFSUserId.ToString());
        CoreMessageManager.RemoveListener<ClothingInUseListMessage>("Network.ilu", OnClothingChangedList, _cachedSFSUserId.ToString());
        CoreMessageManager.RemoveListener<AvatarSwitchMessage>("Network.as", OnAvatarSwitch, _cachedSFSUserId.ToString());
        CoreMessageManager.RemoveListener<AvatarDataMessage>("Network.ad", OnAvatarData, _cachedSFSUserId.ToString());
        CoreMessageManager.RemoveListener<PetSwitchMessage>("Network.ps", OnPetSwitch, _cachedSFSUserId.ToString());
        CoreMessageManager.RemoveListener<PetClothingChangedListMessage>("Network.iplc", OnPetClothingChangedList, _cachedSFSUserId.ToString());
        CoreMessageManager.RemoveListener<PetClothingInUseListMessage>("Network.iplu", OnPetClothingChangedList, _cachedSFSUserId.ToString());

        // Removes any build queue entry left when the avatar is destroyed during
        // QueuedUpdateAvatarInfo.
        SingletonManagerBase<AvatarManager>.instance.RemoveBuildNetworkedAvatar(this);
        SingletonManagerBase<AvatarManager>.instance.UnregisterAvatar(this);
    }

    private IEnumerator QueuedUpdateAvatarInfo()
    {
        // Waits frame by frame for the local avatar's mesh and accessories, then for AvatarManager
        // to allow this avatar's build.
        while (Avatar_Local.instance == null || !Avatar_Local.instance.Mesh.finishedBuilding || !Avatar_Local.instance.Mesh.finishedBuildingAccessories)
        {
            yield return null;
        }

        SingletonManagerBase<AvatarManager>.instance.AddBuildNetworkedAvatar(this); //we queue our build here
        while (!SingletonManagerBase<AvatarManager>.instance.AllowBuildNetworkedAvatar(this))
        {
            yield return null;
        }

        UpdateAvatarInfo(info); //after build delay, start building object

        // Ends early when the object or its mesh is destroyed, using Unity's overloaded null
        // comparison. The queue entry is removed either way.
        while (this != null && gameObject != null && Mesh != null && !Mesh.finishedBuilding)
        {
            yield return null;
        }

        SingletonManagerBase<AvatarManager>.instance.RemoveBuildNetworkedAvatar(this);

        if (ActorUI != null)
        {
            ActorUI.DisableLoadingSpiral();
        }
    }

    private void OnAvatarUpdate(AvatarUpdateNodeMessage inMsg)
    {
        // Copies each message field into a new node and passes it to AddAvatarUpdateNode.
        AvatarUpdateNode node = new AvatarUpdateNode();
        node.updateType = inMsg.UpdateType;
        node.pos = inMsg.Pos;
        node.rot = inMsg.Rot;
        node.actionDefID = inMsg.ActionDefID;
        node.slideID = inMsg.SlideID;
        node.teleporterID = inMsg.TeleporterID;

        AddAvatarUpdateNode(node);
    }

    private void OnShowChat(Message inMessage)
    {
        // Shows the message parameter over this avatar as Safe chat.
        string localMessage = inMessage.GetParam<string>("message");

        ShowChat(localMessage, ChatType.Safe);
    }

    private void OnRemove(AvatarRemoveMessage inMessage)
    {
        // Broadcasts AvatarDestroyed with this avatar, then queues a Destroy node on the mover
        // instead of destroying the object directly.
        CoreMessageManager.SendMessageOld("AvatarDestroyed", new object[] { "avatar", this });
        Mover.AddAvatarUpdateNode(new AvatarUpdateNode { updateType = AvatarUpdateType.Destroy });
    }
}
