// Stand-in for the outside UI widget library's UIDragDropItem and UIDragDropContainer (not the
// library itself): an item that UICamera's drag moves (optionally a clone of it), and that is
// released onto a container (reparented there) or back to where it came from.
using System.Collections;
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    public enum Restriction { None, Horizontal, Vertical, PressAndHold }

    public Restriction restriction = Restriction.None;
    public bool cloneOnDrag;
    public float pressAndHoldDelay = 1f;
    public bool interactable = true;

    [System.NonSerialized] protected Transform mTrans;
    [System.NonSerialized] protected Transform mParent;
    [System.NonSerialized] protected Collider mCollider;
    [System.NonSerialized] protected UIButton mButton;
    [System.NonSerialized] protected UIRoot mRoot;
    [System.NonSerialized] protected UIGrid mGrid;
    [System.NonSerialized] protected UITable mTable;
    [System.NonSerialized] protected float mDragStartTime;
    [System.NonSerialized] protected UIDragScrollView mDragScrollView;
    [System.NonSerialized] protected bool mPressed;
    [System.NonSerialized] protected bool mDragging;
    [System.NonSerialized] protected UICamera.MouseOrTouch mTouch;
    /// <summary>Pointer that drags the item (int.MinValue = none).</summary>
    [System.NonSerialized] protected int mTouchID = int.MinValue;

    protected virtual void Awake()
    {
        mTrans = transform;
        mCollider = GetComponent<Collider>();
    }

    protected virtual void OnEnable() { }
    protected virtual void OnDisable() { if (mDragging) StopDragging(null); }

    protected virtual void Start()
    {
        mButton = GetComponent<UIButton>();
        mDragScrollView = GetComponent<UIDragScrollView>();
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (!interactable) return;
        if (isPressed)
        {
            if (!mPressed)
            {
                mTouchID = UICamera.currentTouchID;
                mTouch = UICamera.currentTouch;
                mDragStartTime = Time.realtimeSinceStartup + pressAndHoldDelay;
                mPressed = true;
            }
        }
        else if (mPressed && mTouchID == UICamera.currentTouchID)
        {
            mPressed = false;
            if (!mDragging) mTouchID = int.MinValue;
        }
    }

    protected virtual void OnDragStart()
    {
        if (!interactable || !enabled || mTouchID != UICamera.currentTouchID) return;
        if (restriction != Restriction.None && UICamera.currentTouch != null)
        {
            Vector2 delta = UICamera.currentTouch.totalDelta;
            if (restriction == Restriction.Horizontal && Mathf.Abs(delta.x) < Mathf.Abs(delta.y)) return;
            if (restriction == Restriction.Vertical && Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) return;
            if (restriction == Restriction.PressAndHold && mDragStartTime > Time.realtimeSinceStartup) return;
        }
        StartDragging();
    }

    /// <summary>Starts the drag: the dragged object (this or its clone) stops colliding and leaves scroll views.</summary>
    public virtual void StartDragging()
    {
        if (!interactable || mDragging) return;
        if (cloneOnDrag)
        {
            mPressed = false;
            GameObject clone = NGUITools.AddChild(transform.parent.gameObject, gameObject);
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localRotation = transform.localRotation;
            clone.transform.localScale = transform.localScale;
            UIDragDropItem item = clone.GetComponent<UIDragDropItem>();
            if (item != null)
            {
                item.mTouchID = mTouchID;
                item.mTouch = mTouch;
                item.mPressed = true;
                item.Start();
                item.OnClone(gameObject);
                item.OnDragDropStart();
                if (UICamera.currentTouch != null) UICamera.currentTouch.dragged = clone;
            }
            return;
        }
        mDragging = true;
        OnDragDropStart();
    }

    protected virtual void OnClone(GameObject original) { }

    protected virtual void OnDrag(Vector2 delta)
    {
        if (!interactable || !mDragging || !enabled || mTouchID != UICamera.currentTouchID) return;
        float scale = UIRoot.GetPixelSizeAdjustment(gameObject);
        OnDragDropMove(new Vector3(delta.x * scale, delta.y * scale, 0f));
    }

    protected virtual void OnDragEnd()
    {
        if (!interactable || !enabled || mTouchID != UICamera.currentTouchID) return;
        StopDragging(UICamera.hoveredObject);
    }

    public void StopDragging(GameObject go)
    {
        if (!mDragging) return;
        mDragging = false;
        OnDragDropRelease(go);
    }

    /// <summary>Start of a drag: the collider and button are switched off, the grid/table it sat in remembered.</summary>
    protected virtual void OnDragDropStart()
    {
        mDragging = true;
        if (mButton != null) mButton.isEnabled = false;
        else if (mCollider != null) mCollider.enabled = false;
        // Unlike the library, which also moves the dragged item under the scene's UIDragDropRoot
        // when there is one, this stub keeps the item under its own parent while it is dragged.
        mParent = mTrans.parent;
        mRoot = NGUITools.FindInParents<UIRoot>(mParent);
        mGrid = NGUITools.FindInParents<UIGrid>(mParent);
        mTable = NGUITools.FindInParents<UITable>(mParent);
        if (mDragScrollView != null) mDragScrollView.enabled = false;
        NGUITools.MarkParentAsChanged(gameObject);
        if (mTable != null) mTable.repositionNow = true;
        if (mGrid != null) mGrid.repositionNow = true;
    }

    /// <summary>A drag step: moves the item by the local delta (only along the restricted axis).</summary>
    protected virtual void OnDragDropMove(Vector3 delta)
    {
        if (restriction == Restriction.Horizontal) delta.y = 0f;
        else if (restriction == Restriction.Vertical) delta.x = 0f;
        Transform p = mTrans.parent;
        if (p != null)
        {
            Vector3 ls = p.lossyScale;
            if (mRoot != null)
            {
                Vector3 rs = mRoot.transform.lossyScale;
                ls = new Vector3(ls.x / rs.x, ls.y / rs.y, 1f);
            }
            if (ls.x != 0f) delta.x /= ls.x;
            if (ls.y != 0f) delta.y /= ls.y;
        }
        mTrans.localPosition += delta;
    }

    /// <summary>The drop: onto a container (reparented there) or back to the old parent; a clone is destroyed.</summary>
    protected virtual void OnDragDropRelease(GameObject surface)
    {
        if (!cloneOnDrag)
        {
            mTouchID = int.MinValue;
            if (mButton != null) mButton.isEnabled = true;
            else if (mCollider != null) mCollider.enabled = true;
            UIDragDropContainer container = surface != null ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;
            if (container != null)
            {
                mTrans.parent = container.reparentTarget != null ? container.reparentTarget : container.transform;
                Vector3 pos = mTrans.localPosition;
                pos.z = 0f;
                mTrans.localPosition = pos;
            }
            else mTrans.parent = mParent;
            mParent = mTrans.parent;
            mGrid = NGUITools.FindInParents<UIGrid>(mParent);
            mTable = NGUITools.FindInParents<UITable>(mParent);
            if (mDragScrollView != null) StartCoroutine(EnableDragScrollView());
            NGUITools.MarkParentAsChanged(gameObject);
            if (mTable != null) mTable.repositionNow = true;
            if (mGrid != null) mGrid.repositionNow = true;
        }
        else NGUITools.Destroy(gameObject);
        OnDragDropEnd();
    }

    protected virtual void OnDragDropEnd() { }

    /// <summary>Turns the drag-scroll back on at the end of the frame, so that the release does not scroll.</summary>
    protected IEnumerator EnableDragScrollView()
    {
        yield return new WaitForEndOfFrame();
        if (mDragScrollView != null) mDragScrollView.enabled = true;
    }
}

public class UIDragDropContainer : MonoBehaviour
{
    /// <summary>Where dropped items are put (this object when empty).</summary>
    public Transform reparentTarget;
}
