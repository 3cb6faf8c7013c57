/*
 * A mutable record for one active touch, plus serializable UnityEvent types that hand a touch or a
 * picked-up gem to listeners.
 */
using UnityEngine;

namespace MiniGames.TouchPool
{
	[System.Serializable] public class OnTouchEvent : UnityEngine.Events.UnityEvent<TouchInfo> { }
	[System.Serializable]  public class OnGemPickUpEvent : UnityEngine.Events.UnityEvent<FloatingGem> { }

    public class TouchInfo
    {
        public int      fingerId = 0;
        public TouchPhase phase = TouchPhase.Began;
        public Vector2  screenPos;
        public Vector3  worldPos;
        public float    worldMovementSpeed;
        public float    filteredSpeed;

        /// <summary>
        /// The creature under the touch and how long it has been hovered; both are cleared when
        /// hover ends.
        /// </summary>
        public Creature hoverCreature;
        public GameObject hoverObject;
        public float    hoverTime;

        /// <summary>
        /// The last ripple's positions and time, used to space out new ripples.
        /// </summary>
        public Vector3  lastRipplePos;
        public Vector3  lastRippleDirPos;
        public float    lastRippleTime;
        
        public int touchIndicatorIndex; // used for visually representing a touch on screen (indicator sprites)
    }
}
