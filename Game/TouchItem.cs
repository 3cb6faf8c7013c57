/*
 * Plain touch snapshot of position, movement delta and phase, copied by value.
 */
using UnityEngine;

public struct TouchItem
{
	public Vector2 		position;
	public Vector2		deltaPosition;
	public TouchPhaseEnum phase;
}
