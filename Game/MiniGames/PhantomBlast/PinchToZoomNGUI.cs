/*
 * Only holds public fields: a camera-follow reference, a zoom speed and touch-distance values; the
 * class defines no methods.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast {
	public class PinchToZoomNGUI : MonoBehaviour
	{
		public PhantomBlastCameraFollow gameCam;
		public float    zoomScrollSpeed     = 30f;

		public float zoomDelta = 0;
		public float currentTouchDistance = 0;
		public float? previousTouchDistance;
		public Vector2 multiTouchCenter;
	}
}
