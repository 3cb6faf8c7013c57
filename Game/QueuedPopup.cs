using System;
using FENSANOR.NGUI;

/// <summary>
/// One entry of the window manager's popup queue: which popup (window id), its title, message and
/// button texts, the callback that gets the clicked button, and the window once shown.
/// </summary>
public class QueuedPopup
{
	public string windowId;
	public string title;
	public string message;
	public string[] buttons;
	public Action<string> onClosed;
	public Action<AJPWWindow> onOpened;
	public AJPWWindow window;

	/// <summary>
	/// Runs inCallback with the window when the popup opens; at once when it is already showing.
	/// </summary>
	public QueuedPopup OnOpenedEvent(Action<AJPWWindow> inCallback)
	{
		if (window != null && window.IsOpen)
		{
			inCallback(window);
		}
		else
		{
			onOpened += inCallback;
		}
		return this;
	}
}
