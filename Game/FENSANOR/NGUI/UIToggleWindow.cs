using FENSANOR.NGUI;
using UnityEngine;
using UnityEngine.Events;

namespace FENSANOR.NGUI
{
	[AddComponentMenu ("FENSANOR/NGUI/Toggle Window Button (NGUI)")]
	[RequireComponent (typeof(UIToggle))]
	[ManagedBehaviourManagerAttribute("CALRELIAWindowManager")]
    public class UIToggleWindow : ManagedBehaviour
    {

		/// <summary>
		/// This is the WindowManager id, change it to correspond to the window this button
		/// should toggle. If this is for a submenu that you want to have as part of a radio
		/// group then also assign a UIToggleWindowGroup to Group.
		/// </summary>
		[UIWindowId]
		public string				WindowId;

		/// <summary>
		/// The optional group toggler, if this is part of a radio button group.
		/// Ensures the windows of the group are opened and closed one after another.
		/// </summary>
		public UIToggleWindowGroup	Group;

		/// <summary>
		/// Event fired upon opening the window.
		/// </summary>
		public UnityEvent 			OnOpen;
			
		/// <summary>
		/// Event fired upon closing the window.
		/// </summary>
		public UnityEvent 			OnClose;

		public UIToggle				Button { get; private set; }

		public AJPWWindow				Window { get; private set; }

		public override void MStart()
		{
            base.MStart();

			// If no window has this id, the component is disabled and Button stays null.
			Window	= CALRELIAWindowManager.GetWindow(WindowId);

			if (Window == null)
			{
				enabled = false;
				return;
			}

			Button = GetComponent<UIToggle>();

			if (Group != null && Group.IsRadioGroup)
			{
				// Toggles in the same radio group share one UIToggle group, keyed by the group's
				// instance ID.
				Button.group = Group.GetInstanceID();
			}
			if (Button != null && Button.startsActive)
			{
				Open();
			}
			
		}

		public override void MOnEnable()
		{
            base.MOnEnable();

			// Reopens a window that was closed while this toggle stayed checked. Window is null
			// before MStart, so nothing happens on the first enable.
			if(Window && Button != null && Button.value && !Window.IsOpen)
			{
				Open();
			}

		}

		public void Open()
		{
			// The group decides when to open, and may wait for another window to finish closing.
			if (Group)
			{
				Group.OnOpen(this);
			}
			else
			{
				Window.Open(false);
			}

			OnOpen.Invoke();
		}

		/// <summary>
		/// A one-shot listener. It skips opening if another toggle became active during the wait.
		/// </summary>
		public void OpenAfterClose(AJPWWindow window)
		{
			window.OnCloseCompleteEvent.RemoveListener(OpenAfterClose);
			if (Group == null || Group.ActiveToggle == this)
			{
				Window.Open(false);
			}

		}

		public void Close()
		{
			// Unchecks the toggle even when the close is triggered by the group rather than by a
			// click.
			Button.value			= false;
			
			if (Group)
			{
				Group.OnClose(this);
			}
			else
			{
				Window.Close();
			}
				
			OnClose.Invoke();

		}

		
		/// <summary>
		/// Reads the toggle's value to decide between opening and closing.
		/// </summary>
		void OnClick()
		{
			if (Button != null)
			{
				if (Button.value)
				{
					Open();
				}
				else
				{
					Close();
				}
			}
		}

	} // UIToggleWindow

} // FENSANOR.NGUI
