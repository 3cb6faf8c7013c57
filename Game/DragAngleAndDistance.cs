/*
 * Tracks one press-and-drag on an NGUI object. OnPress records where the touch began, OnDrag
 * recomputes the angle and straight-line distance from that start point to the current touch, and
 * Update sets isDragging only on frames where that distance changed while the button is held. The
 * first press caches the current UICamera and copies dragThreshold into both its touch and mouse
 * thresholds.
 */
using UnityEngine;

public class DragAngleAndDistance : MonoBehaviour
{
    public UICamera uiCam;

    public bool buttonDown;
    public float holdTime;
    public bool isDragging;
    public float dragThreshold;
    public float dragAngle;
    public float dragDistance;
    public float lastDragDistance;
    public Vector3 startTouchPos;
    public Vector3 currentDragPos;
    private bool gotUICam;

    private void SetDragThreshold()
    {
        uiCam.touchDragThreshold = dragThreshold;
        uiCam.mouseDragThreshold = dragThreshold;
    }

    public void Reset()
    {
        isDragging = false;
        holdTime = 0;
        dragAngle = 0;
        dragDistance = 0;

    }

    void OnPress(bool isPressed)
    { 
        //Even though we'll only be parenting this to DragBackground, it's a failsafe. 
        if(gotUICam == false)
        {
            uiCam = UICamera.current;
            if(uiCam != null)
            {
                gotUICam = true;
                SetDragThreshold();
            }

        }

        // This runs on release as well as on press, so startTouchPos is also overwritten when the
        // button goes up.
        startTouchPos = UICamera.currentTouch.pos;
        buttonDown = isPressed;

    }

    void OnDragStart()
    {


    }

    void OnDrag(Vector2 delta)
    {
        
            if (UICamera.touchCount == 1)
            {
                currentDragPos = UICamera.currentTouch.pos;
                dragAngle = GetAngle(startTouchPos, currentDragPos);
                dragDistance = GetDistance(startTouchPos, currentDragPos);

            }
            
        

    }

    void OnDragEnd()
    {
        isDragging = false;
        holdTime = 0;

    }

    public float GetDistance(Vector3 p1, Vector3 p2)
    {
        float distance = Vector3.Distance(p1, p2);
        return distance;
    }

    public float GetAngle(Vector3 p1, Vector3 p2)
    {
        float deltaX = p2.x - p1.x;
        float deltaY = p2.y - p1.y;

        // Atan2 gives -180..180 degrees counterclockwise from +x, and negatives are shifted into
        // 0..360; a drag from (0,0) to (0,-1) gives -90, which becomes 270.
        float angle = Mathf.Atan2(deltaY, deltaX) * Mathf.Rad2Deg;
        if (angle < 0)
        {
            angle += 360f;
        }

        return angle;
    }
    void Update()
    {

        //Checks if our distance has increased, and not just been incorrectly updated as we wander back over the centre.
        if (buttonDown == true)
        {
            // True whenever the distance differs from last frame's value in either direction, so a
            // held but motionless touch reads as not dragging.
            if (dragDistance > lastDragDistance || dragDistance < lastDragDistance)
            {
                isDragging = true;
            }
            else
            {
                isDragging = false;
            }
        }
        else
        {
            isDragging = false;
        }

            lastDragDistance = dragDistance;
        
    }

}
