/*
 * Makes a badge object in the e-book tappable. MStart adds a non-trigger 175×175×1 BoxCollider and
 * a Touchable that accepts only taps and is hit-tested through the e-book 3D camera. Setup records
 * the badge object and its index, and a tap passes this object and the collider centre on to
 * EBookBadgeGame.
 */
using UnityEngine;

public class EBookBadge : EBookObject
{
    private int _idx = -1;
    private Vector3 _boxColliderCenter = CoreSharedUtils.Zero;
    private Vector3 _boxCollierSize = new Vector3(175, 175, 1);

    public int idx
    {
        get { return _idx; }
    }

    public BoxCollider boxCollider
    {
        get;
        protected set;
    }

    public Touchable touchable
    {
        get;
        protected set;
    }

    public GameObject badgeRef
    {
        get;
        private set;
    }

    public override void MStart()
    {
        base.MStart();

        boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.isTrigger = false;
        boxCollider.center = _boxColliderCenter;
        boxCollider.size = _boxCollierSize;

        touchable = gameObject.AddComponent<Touchable>();
        touchable.colliderRef = boxCollider;
        touchable.isSelectable = false;
        touchable.requiresTapToSelect = false;
        touchable.isDraggable = false;
        touchable.isRotatable = false;
        touchable.isTappable = true;
        touchable.UsesTouchLayerID = "34329";
        touchable.timeBeforeDrag = 0;
        // Needs EBookCamera3D.instance to be set already, which happens in that camera's Start.
        touchable.customCamera = EBookCamera3D.instance.cachedCamera;
    }

    public void Setup(GameObject inBadge, int inIdx)
    {
        _idx = inIdx;
        badgeRef = inBadge;
    }

    public void TouchTap(Touchable inTouchable)
    {
        // The centre passed is the local zero set in MStart.
        EBookBadgeGame.instance.TouchObject(gameObject, boxCollider.center);
    }
}
