/*
 * Touch interaction states; None comes last, at 5, not at 0.
 */
using UnityEngine;

public enum TouchSelectionState
{
	Rotating,
	Dragging,
	Holding,
	Selected,
	Hovering,
	None
}
