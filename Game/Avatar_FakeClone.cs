/*
 * Clone avatar driven by movement messages keyed "CLONE" instead of a user id. InitFromCreate
 * stores the info, subscribes, registers with AvatarManager and starts a coroutine on GCR that
 * defers the mesh build. MOnDestroy undoes the subscription, the build queue entry and the
 * registration.
 */
using UnityEngine;
using System.Collections;

public class Avatar_FakeClone : AvatarBase
{
    public AvatarInfo Info { get { return info as AvatarInfo; } }

    public void InitFromCreate(ActorInfo inActorInfo)
    {
        info = inActorInfo;

        // The listener key must match the one used in MOnDestroy, or the handler stays subscribed.
        CoreMessageManager.AddListener<AvatarUpdateNodeMessage>("Network.au.node", OnNetworkUpdate, "CLONE");

        SingletonManagerBase<AvatarManager>.instance.RegisterAvatar(this);

        GCR.instance.StartCoroutine(QueuedUpdateAvatarInfo()); //we want to delay initial setup so the mannequin doesn't block start loading for player (attempts to setup via Network Manager)
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();

        CoreMessageManager.RemoveListener<AvatarUpdateNodeMessage>("Network.au.node", OnNetworkUpdate, "CLONE");

        // Also removes any build queue entry left when the clone is destroyed while its build is
        // still pending.
        SingletonManagerBase<AvatarManager>.instance.RemoveBuildNetworkedAvatar(this);
        SingletonManagerBase<AvatarManager>.instance.UnregisterAvatar(this);
    }

    private IEnumerator QueuedUpdateAvatarInfo()
    {
        // Waits frame by frame until the local avatar exists and its mesh and accessories have
        // finished building. It then joins AvatarManager's build queue and waits to be allowed.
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

        // this != null uses Unity's destroyed-object comparison, so the loop ends if the clone is
        // destroyed mid-build.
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

    private void OnNetworkUpdate(AvatarUpdateNodeMessage inMsg)
    {
        AvatarUpdateNode node = new AvatarUpdateNode();
        node.updateType = inMsg.UpdateType;
        node.pos = inMsg.Pos;
        node.rot = inMsg.Rot;
        node.actionDefID = inMsg.ActionDefID;
        node.slideID = inMsg.SlideID;
        node.teleporterID = inMsg.TeleporterID;

        AddAvatarUpdateNode(node);
    }
}
