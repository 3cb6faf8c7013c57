/*
 * MStart turns this object into a touch target by adding a 0.6-radius trigger sphere and a
 * non-selectable Touchable that uses it. A touch or hover start sends the local avatar to this
 * object's position and y rotation, then plays avatar action "1855" there.
 */
using DG.Tweening;
using UnityEngine;

public class PerchPoint : ManagedBehaviour
{
    public override void MStart()
    {
        base.MStart();
        SphereCollider sc = gameObject.AddComponent<SphereCollider>();
        sc.isTrigger = true;
        sc.radius = 0.6f;
        Touchable t = gameObject.AddComponent<Touchable>();
        t.isSelectable = false;
        t.colliderRef = sc;
        t.UsesTouchLayerID = "34326";
    }

    public void TouchStart(Touchable inTouchable) { GetPerch(inTouchable); }

    public void TouchHoverStart(Touchable inTouchable) { GetPerch(inTouchable); }

    private void GetPerch(Touchable inTouchable)
    {
        // Does nothing when there is no local avatar, when its mover isn't in MoveInWorld, or
        // while the den manager reports customizing.
        if ((Avatar_Local.instance == null) || (Avatar_Local.instance.Mover.State != ActorMoverState.MoveInWorld) || ((SingletonManagerBase<DenManager>.instance != null) && SingletonManagerBase<DenManager>.instance.isCustomizing)) return;
        Vector3 pos = gameObject.transform.position;
        float yRot = gameObject.transform.eulerAngles.y;
        Avatar_Local.instance.NavigateToPos(pos, yRot);

        if (Avatar_Local.instance != null)
        {
            AvatarActionDef actDef = AvatarActionChartData.GetDefWithDefID("1855");
            if (actDef != null) Avatar_Local.instance.Action(actDef, pos, yRot);
        }
    }
}
