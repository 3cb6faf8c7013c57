/*
 * Opens and closes windows by id on click, ignoring clicks within 0.1 s of the last one or while
 * an open is pending. With nothing to close, it opens at once. Otherwise it closes each listed
 * window that exists. If WaitForClose is set, opening waits for the window with the longest close
 * animation to finish; if not, it opens immediately. mPressed stays true from the close until Open
 * clears it.
 */
using UnityEngine;
using UnityEngine.Events;

namespace FENSANOR.NGUI
{
	[AddComponentMenu("FENSANOR/NGUI/Open Window On Click (NGUI)"), ManagedBehaviourManager( "AJPWWindowManager" )]
	public class UIOpenOnClick : ManagedBehaviour
	{
		[UIWindowId]
		public string[]	ToOpen;
		[UIWindowId]
		public string[]	ToClose;
		
		public bool   WaitForClose = true;
		private bool mPressed;
		private float _lastPress = float.MinValue;

		private AJPWWindow mLongestClosingWindow;

		void OnClick()
		{
			// Prevent respawning windows when they've already been generated
			if( !mPressed && Time.time > _lastPress + .1f )
			{
				_lastPress = Time.time;
				
				if (ToClose.Length == 0) {
					Open ();
				} else {
					AJPWWindow longestClosingWindow = null;
					for( int i = 0; i < ToClose.Length; i++ )
					{
						AJPWWindow tmpWindow = AJPWWindowManager.GetWindow( ToClose[ i ] );
						if( tmpWindow )
						{
							tmpWindow.Close();
							// Tracks the longest close animation, so opening waits for the last
							// window to finish closing.
							if( !longestClosingWindow || tmpWindow.CloseAnimDuration > longestClosingWindow.CloseAnimDuration )
							{
								longestClosingWindow = tmpWindow;
							}
						}
					}
					
					mPressed = true;
					if( WaitForClose && longestClosingWindow )
					{
						mLongestClosingWindow = longestClosingWindow;
						mLongestClosingWindow.OnCloseCompleteEvent.AddListener( OnCloseComplete );
					}
					else
					{
						Open();
					}
				}
			}
		}

		private void Open()
		{
			for( int i = 0; i < ToOpen.Length; i++ )
			{
				AJPWWindowManager.OpenWindow<AJPWWindow>( ToOpen[ i ] );
			}
			mPressed = false;
		}
		
		/// <summary>
		/// Unsubscribes from the tracked window so a later close of it opens nothing, then opens
		/// only while a press is still pending.
		/// </summary>
		private void OnCloseComplete( AJPWWindow window )
		{
			if( mLongestClosingWindow )
			{
				mLongestClosingWindow.OnCloseCompleteEvent.RemoveListener( OnCloseComplete );
			}
			
			if( mPressed )
			{
				Open();
			}
		}
	}
}
