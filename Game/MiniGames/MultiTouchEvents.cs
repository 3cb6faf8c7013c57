/*
 * Turns native touches, or the mouse when there are none, into begin, move and end UnityEvents
 * that carry a MultiTouchInfo. Update converts each touch through GetMultiTouchInfo, or the left
 * mouse button through GetSimulatedTouch. It hands the result to TriggerTouchEvent, which invokes
 * the listener matching its state and ignores None. When checkForInputOverNGUI is set, begins and
 * moves are reported as None while NGUI reports a hovered object other than its fall-through
 * target. Ends are passed on regardless.
 */
using UnityEngine;

using UnityEngine.Events;

namespace MiniGames
{
	/// <summary>
	/// Concrete serializable UnityEvent subclasses, so the three events can be assigned in the
	/// inspector.
	/// </summary>
	[System.Serializable] public class OnTouchBeginEvent : UnityEvent<MultiTouchInfo> {}
	[System.Serializable] public class OnTouchMoveEvent : UnityEvent<MultiTouchInfo> {}
	[System.Serializable] public class OnTouchEndEvent : UnityEvent<MultiTouchInfo> {}
		
	/// <summary>
	/// Touch events based of the samples in the Unity mobile tutorials: 
	/// http://unity3d.com/learn/tutorials/modules/beginner/mobile/touch-input-events
	/// </summary>
	public class MultiTouchEvents : MonoBehaviour 
	{
		#region Public Fields
		public bool simulateRightClickAsTouch;
        public bool checkForInputOverNGUI = true;
		
		[Space()]
		public bool simulateLeftClickAsTouch = true;
		
		[Header("Events")]
		public OnTouchBeginEvent onTouchBegin;
		public OnTouchMoveEvent onTouchMove;
		public OnTouchEndEvent onTouchEnd;
		#endregion
		
		#region Private Fields
		/// <summary>
		/// One reused MultiTouchInfo per mouse button, created on first use. Listeners get the same
		/// instance each frame, so a kept reference sees its fields change on later frames.
		/// </summary>
		private MultiTouchInfo[] _cahcedSimulatedTouches;
		#endregion

        #region Properties
        bool InputOverUI
        {
            get 
            { 
                // True only when the check is enabled and the pointer is over some NGUI object
                // other than the fall-through one.
                return checkForInputOverNGUI && UICamera.hoveredObject != UICamera.fallThrough;
            }
        }
        #endregion

        #region Public Methods
        void Update()
		{	
			// Native Touch input ------------
			if (Input.touchCount > 0)
			{		
				for(int i = 0; i < Input.touchCount; i++)
				{
					TriggerTouchEvent( GetMultiTouchInfo(Input.touches[i]) );
				}
			}			
			// Click / Simulated Touch input ------------
			else
			{
                // Only mouse button 0 is polled, and simulated input runs only in frames with no
                // native touches.
                TriggerTouchEvent(GetSimulatedTouch(0));
			}								
		}
        #endregion

		#region Private Methods

		private void TriggerTouchEvent(MultiTouchInfo inMultiTouch)
		{
			switch( inMultiTouch.state )
			{
			case MultiTouchState.Begin:
				if (onTouchBegin != null)	onTouchBegin.Invoke(inMultiTouch);
				break;
			case MultiTouchState.Move:
				if (onTouchMove != null)	onTouchMove.Invoke(inMultiTouch);
				break;
			case MultiTouchState.End:
				if (onTouchEnd != null)		onTouchEnd.Invoke(inMultiTouch);
				break;
			}
		}
		private MultiTouchInfo GetMultiTouchInfo(Touch inTouch)
		{
			MultiTouchInfo multiTouchInfo = new MultiTouchInfo();
			multiTouchInfo.fingerId = inTouch.fingerId;
			multiTouchInfo.position = inTouch.position;
			multiTouchInfo.state = MultiTouchState.None;
			multiTouchInfo.touchInfo = inTouch;
			
			// Stationary touches, and begins or moves over UI, keep state None and raise nothing.
			if( inTouch.phase == TouchPhase.Began && !InputOverUI )
			{
				multiTouchInfo.state = MultiTouchState.Begin;
			}
			else if( inTouch.phase == TouchPhase.Ended || inTouch.phase == TouchPhase.Canceled )
			{
				// Ends and cancels are reported even over UI, so a touch that began in the scene
				// still gets its end event when released over UI.
				multiTouchInfo.state = MultiTouchState.End;
			}
			else if( inTouch.phase == TouchPhase.Moved && !InputOverUI )
			{
				multiTouchInfo.state = MultiTouchState.Move;
			}
			
			return multiTouchInfo;
		}
		private MultiTouchInfo GetSimulatedTouch(int inMouseButton)
		{
			if(_cahcedSimulatedTouches == null)
			{
				// Three slots, one per mouse button index 0 to 2; any other index is out of range.
				_cahcedSimulatedTouches = new MultiTouchInfo[3];
			}
			if(_cahcedSimulatedTouches[inMouseButton] == null)
			{
				_cahcedSimulatedTouches[inMouseButton] = new MultiTouchInfo();
			}
			
			// Get our cached version
			MultiTouchInfo multiTouchInfo = _cahcedSimulatedTouches[inMouseButton];
			
			multiTouchInfo.fingerId = inMouseButton;
			multiTouchInfo.position = Input.mousePosition;
			multiTouchInfo.state = MultiTouchState.None;

            if (inMouseButton == 1)
            {
                // For button 1, x is mirrored about the screen centre. With a width of 800 and
                // mouse x of 100, the middle is 400, the offset is -300 and the reported x is 700.
                float middleX = Screen.width * 0.5f;
                float offset = (multiTouchInfo.position.x - middleX);
                multiTouchInfo.position.x = middleX - offset;
            }

            // Down is tested before up and held, so a press and release in the same frame reports
            // Begin when not over UI.
            if (Input.GetMouseButtonDown(inMouseButton) && !InputOverUI)
			{
				multiTouchInfo.state = MultiTouchState.Begin;
			}
			else if( Input.GetMouseButtonUp(inMouseButton) )
			{
				multiTouchInfo.state = MultiTouchState.End;
			}
			else if( Input.GetMouseButton(inMouseButton) )
			{
                // A held button over UI leaves the state at None, so no Move is raised there.
                if (!InputOverUI)
				    multiTouchInfo.state = MultiTouchState.Move;
			}
			
			return multiTouchInfo;
		}
		#endregion
	}
	
	/// <summary>
	/// touchInfo is filled only for native touches; simulated ones leave it at its default.
	/// </summary>
	[System.Serializable]
	public class MultiTouchInfo
	{
		public int fingerId;
		public MultiTouchState state;
		public Vector2 position;
		public Touch touchInfo;
	}
}
