/*
 * Touch phases, plus IGNORE, numbered 0 to 5 in listed order.
 */
using UnityEngine;

public enum TouchPhaseEnum
{
	BEGAN,
	MOVED,
	STATIONARY,
	ENDED,
	CANCELED,
	IGNORE
}
