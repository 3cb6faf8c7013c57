/*
 * Spins the target about Y or Z from horizontal drags reported through OnPress and
 * UICamera.lastTouchPosition. A press starts a per-frame drag coroutine that turns each frame's x
 * movement into a velocity and rotates by -0.5 times it. A release swaps that for a friction
 * coroutine that decays the velocity and, with returnToZero, eases the tracked angle back to 0.
 * _rotation accumulates the applied angle.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Allows you to drag an object around using 3rd person controls.
/// </summary>

[AddComponentMenu("NGUI/Examples/Spin With Mouse")]
[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_SpinWithMouse : ManagedBehaviour
{
    public Transform target;
    float _velocity = 0;

    public float speed = 1f;

    bool _isPressed = false;

    bool _draggedThisFrame = false;

    Vector2 _lastTouchPos;

    float _rotation = 0;
    public bool returnToZero = false;

    public enum EAxis
    {
        Y,
        Z
    }
    public EAxis axis;



    public override void MOnDisable()
    {
        base.MOnDisable();

        _velocity = 0;
        StopAllCoroutines();
    }

    /// <summary>
    /// Returns early when disabled or when target is null, so neither coroutine starts.
    /// </summary>
    void OnPress(bool inPressed)
    {
        if(!enabled)
            return;

        if(target == null)
            return;

        if(inPressed)
        {
            _isPressed = true;
            _lastTouchPos = UICamera.lastTouchPosition;

            // StopAllCoroutines runs first on press and release, so the drag and friction
            // coroutines never run together.
            StopAllCoroutines();
            StartCoroutine(UpdateDrag());
        }

        if(!inPressed)
        {
            _isPressed = false;

            StopAllCoroutines();
            StartCoroutine(UpdateFriction());
        }
    }

    IEnumerator UpdateDrag()
    {
        while(true)
        {
            if(_isPressed && UICamera.lastTouchPosition != _lastTouchPos)
            {
                _draggedThisFrame = true;
                // Example: x moving from 100 to 110 with speed 1 gives velocity 10, which becomes
                // RotateBy(-5).
                _velocity = (UICamera.lastTouchPosition.x - _lastTouchPos.x) * speed;
                _lastTouchPos = UICamera.lastTouchPosition;

                _draggedThisFrame = true;
                UpdateRotation();
            }

            // A frame without movement zeroes the velocity, so releasing after holding still gives
            // the friction coroutine nothing to spin.
            if(!_draggedThisFrame)
            {
                _velocity = 0;
                UpdateRotation();
            }
            else
            {
                _draggedThisFrame = false;
            }

            yield return null;
        }
    }

    void UpdateRotation()
    {
        RotateBy(-0.5f * _velocity);
    }

    void RotateBy(float inRotateBy)
    {
        Transform t = target != null ? target : transform;

        Vector3 rotate = axis == EAxis.Y ? Vector3.up : Vector3.back;
        t.Rotate(rotate, inRotateBy);
        _rotation += inRotateBy;

        // Wraps by one full turn, keeping _rotation roughly within -360 to 360.
        if (_rotation > 360)
            _rotation -= 360;
        else if (_rotation < -360)
            _rotation += 360;
    }

    void RotateTo(float inRotateTo)
    {
        Transform t = target != null ? target : transform;

        Vector3 rotate = axis == EAxis.Y ? Vector3.up : Vector3.back;
        // Sets absolute local angles and zeroes the other two axes. For Z, Vector3.back makes the
        // applied z angle the negative of inRotateTo.
        t.localEulerAngles = new Vector3(0, rotate.y * inRotateTo, rotate.z * inRotateTo);

        _rotation = inRotateTo;
    }

    IEnumerator UpdateFriction()
    {
        // Example: velocity 10 shrinks by 0.9 each frame and falls below 0.05 after about 51
        // frames.
        while (Mathf.Abs(_velocity) > 0.05f)
        {
            UpdateRotation();
            _velocity *= 0.9f;
            yield return null;
        }

        if (returnToZero)
        {
            while (_rotation != 0)
            {
                // SmoothDamp keeps its own speed in _velocity, so the leftover friction velocity
                // is its starting speed.
                float newRotation = Mathf.SmoothDamp(_rotation, 0f, ref _velocity, .5f);

                RotateTo(newRotation);

                yield return null;
            }
        }
    }
}
