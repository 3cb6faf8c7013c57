/*
 * A draggable, rotatable sticker. Dragging moves it in the plane at its current depth, and a
 * second tap within 0.2 s sends it back to its start. Each drag release saves its world position
 * under a key built from the e-book id and the sticker's idx, then tells EBookStickerGame that the
 * drag ended.
 */
using UnityEngine;

public class EBookSticker : EBookObject
{
    int _idx = -1;
    public int idx { get { return _idx; } }

    float _lastTap;
    Vector3 _initialPosition;
    public BoxCollider boxCollider { get; private set; }
    public Touchable touchable { get; private set; }

    /// <summary>
    /// Uses Start rather than MStart; the position captured here is where a double tap returns the
    /// sticker.
    /// </summary>
    public override void Start()
    {
        base.Start();

        boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.isTrigger = false;

        touchable = gameObject.AddComponent<Touchable>();
        touchable.colliderRef = boxCollider;
        touchable.isSelectable = false;
        touchable.requiresTapToSelect = false;
        touchable.isDraggable = true;
        touchable.isRotatable = true;
        touchable.isTappable = true;
        touchable.UsesTouchLayerID = "34329";
        touchable.timeBeforeDrag = 0f;
        touchable.customCamera = EBookCamera3D.instance.cachedCamera;

        _initialPosition = gameObject.transform.position;
    }

    public void Setup(int inIdx)
    {
        _idx = inIdx;
    }

    public void TouchTap(Touchable inTouchable)
    {
        // Two taps less than 0.2 s apart reset the position; because _lastTap starts at 0, a first
        // tap within 0.2 s of launch also counts.
        float d = Time.time - _lastTap;
        _lastTap = Time.time;
        if(d < 0.2f)
        {
            gameObject.transform.position = _initialPosition;
        }
    }

    public void TouchDragStart(Touchable inTouchable)
    {
        EBookStickerGame.instance.SetActiveSticker(gameObject);
    }

    public void TouchDrag(Touchable inTouchable)
    {
        // Shifts the touch by the collider center and turns it into a viewport point with a depth
        // equal to the camera-to-sticker distance. With the camera at z -10 and the sticker at z 0
        // that depth is 10. The point is then mapped back to world space, so the sticker follows
        // the finger at its own z.
        Vector2 dragOffset = inTouchable.currentTouchPos;
        dragOffset.x -= boxCollider.center.x;
        dragOffset.y -= boxCollider.center.y;
        Vector3 dragPoint = EBookCamera3D.instance.cachedCamera.ScreenToViewportPoint(dragOffset);
        dragPoint.z = -(EBookCamera3D.instance.cachedCamera.transform.position.z - gameObject.transform.position.z);
        dragPoint = EBookCamera3D.instance.cachedCamera.ViewportToWorldPoint(dragPoint);
        dragPoint.z = gameObject.transform.position.z;
        gameObject.transform.position = dragPoint;
    }

    public void TouchDragRelease(Touchable inTouchable)
    {
        string stickerIDKey = EBookGAF.instance.ebookDefID + "Stickers" + _idx.ToString();
        CoreLocalSaveManager.instance.SetVector3(stickerIDKey, gameObject.transform.position, true, true);

        EBookStickerGame.instance.ReleaseActiveSticker();
    }

    public void TouchRotateStart(Touchable inTouchable)
    {
    }

    public void TouchRotate(Touchable inTouchable)
    {
        Vector3 eulers = gameObject.transform.localEulerAngles;
        eulers.z += inTouchable.currentRotation;
        gameObject.transform.localEulerAngles = eulers;
    }

    public void TouchRotateRelease(Touchable inTouchable)
    {
    }
}
