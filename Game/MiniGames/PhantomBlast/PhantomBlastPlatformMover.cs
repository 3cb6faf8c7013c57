/*
 * Moves a Rigidbody platform between start and end, which are local points converted once to world
 * space. The position follows an AnimationCurve over duration seconds. Start runs a coroutine that
 * waits delay, snaps the platform to its first position, and sets _started. From then on
 * FixedUpdate advances a wrapping timer and moves the body with MovePosition. On each wrap,
 * OneShot stops at the end, PingPong reverses by counting wraps, and Loop begins again from the
 * start of the curve. PingPong and Loop play a mover sound on each wrap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.PhantomBlast {
[RequireComponent(typeof(Rigidbody))]
public class PhantomBlastPlatformMover : MonoBehaviour {
    public enum MoveType { Loop, PingPong, OneShot }

    public Vector3 start;
    public Vector3 end;

    [Space(6)]
    public MoveType moveStyle;
    public AnimationCurve curve;
    public float duration;
    public float delay;
    public float cycleOffset;

    [Space(8)]
    private Rigidbody _rb;
    private float _timer;
    private bool _started;
    private int _pingPongCounter;
    private Vector3 _worldStart;
    private Vector3 _worldEnd;

    void Start() {
        _rb = GetComponent<Rigidbody>();
        StartCoroutine(StartMovement());
    }

    IEnumerator StartMovement() {
        _started = false;
        // cycleOffset is a fraction of one cycle: 0.5 with a duration of 4 starts 2 s in.
        _timer = cycleOffset * duration;
        _pingPongCounter = 0;

        // Store the world positions
        _worldStart = transform.TransformPoint(start);
        _worldEnd = transform.TransformPoint(end);

        if (delay > 0) {
            yield return new WaitForSeconds(delay);
        }

        _started = true;
        // The first placement sets the transform directly; later steps go through the physics
        // body.
        UpdatePosition(true);
        PhantomBlastAudio.PlayMoverSound(transform.position);
    }

    void FixedUpdate() {
        if (_started && _rb) {
            UpdateTimer();
            UpdatePosition(false);
        }
    }

    void UpdateTimer() {
        float oldTimer = _timer;
        // Repeat wraps the timer into 0..duration. A drop below the previous value marks a
        // completed cycle: with duration 2, a timer of 1.99 plus a step of 0.02 becomes 0.01.
        _timer = Mathf.Repeat(_timer + Time.deltaTime, duration);
        if (oldTimer > _timer) {
            if (moveStyle == MoveType.OneShot) {
                // Pins the timer at duration, so the UpdatePosition call that follows in this step
                // evaluates the curve at 1. After that, FixedUpdate does nothing.
                _timer = duration;
                _started = false;
            } else if (moveStyle == MoveType.PingPong) {
                _pingPongCounter++;
                PhantomBlastAudio.PlayMoverSound(transform.position);
            } else if (moveStyle == MoveType.Loop) {
                PhantomBlastAudio.PlayMoverSound(transform.position);
            }
        }
    }

    void UpdatePosition(bool snapToPosition) {
        float percent = curve.Evaluate(_timer / duration);
        if (moveStyle == MoveType.PingPong && _pingPongCounter % 2 != 0) {
            // Odd cycles run the curve backward: with a timer of 0.5 out of 2, the curve is
            // evaluated at 0.75.
            percent = curve.Evaluate((duration - _timer)/duration);
        }

        Vector3 targetPos = Vector3.Lerp(_worldStart, _worldEnd, percent);
        if (snapToPosition) {
            transform.position = targetPos;
        } else {
            _rb.MovePosition(targetPos);
        }
    }
}
}
