/*
 * Turns NGUI drag-drop movement into swipe events. Each move step whose x delta passes xThreshold
 * fires an event, so one drag can fire many times.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(BoxCollider))]
public class UI_Swipeable : UIDragDropItem
{
    public float xThreshold = 0.01f;
    public UnityEvent OnSwipeLeft;
    public UnityEvent OnSwipeRight;

    protected override void OnDragDropMove(Vector3 delta)
    {
        // A positive x fires OnSwipeLeft and a negative one fires OnSwipeRight. Deltas within
        // ±xThreshold fire nothing.
        if(delta.x > xThreshold)
        {
            OnSwipeLeft.Invoke();
        }
        else if(delta.x < -xThreshold)
        {
            OnSwipeRight.Invoke();
        }
    }
}
