/*
 * Declares an enum with three named modes: Once, Loop and PingPong.
 */
using UnityEngine;

public enum BezierSplineWalkerMode {
    Once,
    Loop,
    PingPong
}
