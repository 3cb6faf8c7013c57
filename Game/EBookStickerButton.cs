/*
 * A tappable button carrying an index set through Setup; a tap passes the button's object and its
 * collider center to EBookStickerGame.TouchObject.
 */
using UnityEngine;

public class EBookStickerButton : EBookObject
{
    int _idx = -1;
    public int idx { get { return _idx; } }

    public BoxCollider boxCollider { get; protected set; }
    public Touchable touchable { get; protected set; }

    public override void Start()
    {
        base.Start();

        boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.isTrigger = false;

        touchable = gameObject.AddComponent<Touchable>();
        touchable.colliderRef = boxCollider;
        touchable.isSelectable = false;
        touchable.requiresTapToSelect = false;
        touchable.isDraggable = false;
        touchable.isRotatable = false;
        touchable.isTappable = true;
        touchable.UsesTouchLayerID = "34329";
        touchable.timeBeforeDrag = 0f;
        touchable.customCamera = EBookCamera3D.instance.cachedCamera;
    }

    /// <summary>
    /// idx stays -1 until this is called.
    /// </summary>
    public void Setup(int inIdx)
    {
        _idx = inIdx;
    }

    public void TouchTap(Touchable inTouchable)
    {
        EBookStickerGame.instance.TouchObject(gameObject, boxCollider.center);
    }
}
