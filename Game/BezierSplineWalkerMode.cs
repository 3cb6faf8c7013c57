/*
 * Enum of three walk modes: once, looping, or back and forth.
 */
using UnityEngine;

public enum BezierSplineWalkerMode
{
	Once,
	Loop,
	PingPong
}
