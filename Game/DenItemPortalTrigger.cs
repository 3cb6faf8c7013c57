/*
 * Adds a trigger box to a portal item so that the local player goes through the portal by walking
 * into it. Setup creates the BoxCollider with the size from the portal info. MUpdate turns the
 * collider off while the player's own den is being customized. OnTriggerEnter checks who entered
 * and that the portal has a den item with a name, then calls DenManager.UsePortal.
 */
using UnityEngine;


public class DenItemPortalTrigger : ManagedBehaviour
{
    private DenItemPortal _denItemPortalRef;
    private BoxCollider _portalCollider;

    public void Setup( DenItemPortal inDenItemPortal, Vector3 inPortalSize )
    {
        _denItemPortalRef = inDenItemPortal;

        _portalCollider = gameObject.AddComponent<BoxCollider>();
        _portalCollider.size = inPortalSize;
        _portalCollider.isTrigger = true;
    }

    public override void MUpdate()
    {
        base.MUpdate();

        // Enable/disable BoxCollider
        bool active = DenManager.MyDen && SingletonManagerBase<DenManager>.instance != null && SingletonManagerBase<DenManager>.instance.isCustomizing;
        // Assigns enabled only when it differs from the wanted state, which is the inverse of the
        // customizing flag.
        if( _portalCollider != null && _portalCollider.enabled != !active )
        {
            _portalCollider.enabled = !active;
        }
    }

    private void OnTriggerEnter( Collider inCollider )
    {
        // Check if local player collided
        Actor_Mover_World actor = inCollider.gameObject.GetComponent<Actor_Mover_World>();
        if( actor == null )
        {
            return;
        }
        if( !actor.IsLocal )
        {
            return;
        }
        // Only an avatar that is moving when it enters the box uses the portal; one that is
        // stationary at that moment is ignored.
        if( actor.VelocityMagnitude == 0 )
        {
            return;
        }

        // Validate
        bool active = _denItemPortalRef && _denItemPortalRef.denItemRef && _denItemPortalRef.portalName.Length > 0;
        bool valid = SingletonManagerBase<DenManager>.instance != null && !CoreLoadingManager.IsLoading && active;
        if( valid )
        {
            // Trigger
            SingletonManagerBase<DenManager>.instance.UsePortal( _denItemPortalRef.denItemRef );
        }
    }
}
