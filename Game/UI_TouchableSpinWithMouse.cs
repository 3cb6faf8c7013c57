/*
 * The touch-driven counterpart of the mouse spinner: Touchable callbacks rotate every target in
 * the list. A drag sets the velocity from the touch delta and rotates at once. A release starts a
 * friction coroutine that decays the velocity by 0.9 each frame and, with returnToZero, eases the
 * tracked angle back to 0.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.Rendering;

/// <summary>
/// Allows you to drag an object around using 3rd person controls.
/// </summary>

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_TouchableSpinWithMouse : ManagedBehaviour
{
    public List<Transform> targets = new List<Transform>();

    private List<Transform> Targets
    {
        get
        {
            // An empty or null list is replaced by one holding this transform, and the field keeps
            // that list. TouchDrag checks the raw field, so drags on an unset list take effect
            // only after something reads Targets, such as TouchStart.
            if(targets == null || targets.Count == 0)
            {
                targets = new List<Transform> { transform };
            }

            return targets;
        }
    }

    float _velocity = 0;

    public float speed = 1f;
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

    public void TouchStart(Touchable inTouchable)
    {
        // Zeroes any leftover momentum without stopping coroutines. The rotate-by-zero call also
        // reads Targets, which fills an empty list.
        _velocity = 0;
        UpdateRotation();
    }


    public void TouchDrag(Touchable inTouchable)
    {
        if(!enabled)
            return;
        
        if(targets == null || targets.Count == 0)
            return;
        
        StopAllCoroutines();
        
        // Example: a delta x of 8 with speed 1 gives velocity 8, so each target turns -4 degrees.
        _velocity = inTouchable.deltaFromPreviousTouch.x * speed;
        UpdateRotation();
    }

    public void TouchDragRelease(Touchable inTouchable)
    {
        StopAllCoroutines();
        StartCoroutine(UpdateFriction());
    }

    private void UpdateRotation()
    {
        foreach(var target in Targets)
        {
            RotateBy(target, -0.5f * _velocity);
        }
    }

    private void RotateBy(Transform inTarget, float inRotateBy)
    {
        Vector3 rotate = axis == EAxis.Y ? Vector3.up : Vector3.back;
        inTarget.Rotate(rotate, inRotateBy);
        // _rotation is shared, so each target adds only its share and the total matches the
        // rotation of one model.
        _rotation += inRotateBy / Targets.Count;

        if (_rotation > 360)
            _rotation -= 360;
        else if (_rotation < -360)
            _rotation += 360;
    }

    private void RotateTo(Transform inTarget, float inRotateTo)
    {
        Vector3 rotate = axis == EAxis.Y ? Vector3.up : Vector3.back;
        // Sets absolute local angles and zeroes the other axes. Each target's call resets
        // _rotation to the same value.
        inTarget.localEulerAngles = new Vector3(0, rotate.y * inRotateTo, rotate.z * inRotateTo);

        _rotation = inRotateTo;
    }

    IEnumerator UpdateFriction()
    {
        // Uses the same decay as the mouse version: velocity times 0.9 per frame until it is at
        // most 0.05.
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
                float newRotation = Mathf.SmoothDamp(_rotation, 0f, ref _velocity, .5f);

                foreach(var target in Targets)
                {
                    RotateTo(target, newRotation);
                }

                yield return null;
            }
        }
    }
}
