using FENSANOR.NGUI;
using UnityEngine;

namespace FENSANOR.NGUI
{
	/// <summary>
	/// Use this to setup a Radio type button group: opening one toggle window closes the one that is currently active,
	/// optionally waiting for its close animation before opening the new window.
	/// </summary>
	[AddComponentMenu ("FENSANOR/NGUI/Toggle Window Group (NGUI)")]
	[ManagedBehaviourManagerAttribute("CALRELIAWindowManager")]
    public class UIToggleWindowGroup : ManagedBehaviour
    {
		public bool IsRadioGroup = false;

        UIToggleWindow	mActive;

		public UIToggleWindow ActiveToggle { get { return mActive; } }

		public bool WaitForAnimations = true;

		/// <summary>
		/// The listener is added before Close, so a close that completes at once still triggers the
		/// open.
		/// </summary>
		public void OnOpen(UIToggleWindow toggle)
		{
			bool waitForClose = false;
			if (mActive && mActive != toggle)
			{
				if (WaitForAnimations)
				{
					if (mActive.Window.IsOpen || mActive.Window.IsOpening)
					{
						waitForClose = true;
						mActive.Window.OnCloseCompleteEvent.AddListener(toggle.OpenAfterClose);
					}
				}
                // mActive is set to the new toggle before Close calls back into OnClose, so it is not
                // cleared while the close completes.
                UIToggleWindow previous = mActive;
                mActive = toggle;
                previous.Close();
			}

			mActive = toggle;

			if (!waitForClose)
			{
				toggle.Window.Open(false);
			}

		}

		public void OnClose(UIToggleWindow toggle)
		{
			// Only the active toggle clears mActive, so closing an inactive one keeps the current
			// selection.
			if (mActive == toggle)
			{
				mActive = null;
			}
			
			toggle.Window.Close();
		}

	} // UIToggleWindowGroup
}
