using System;

namespace FENSANOR.AJP
{
	/// <summary>
	/// Sent as "PopupAndResetCore": the window manager empties its popup queue and shows an OK popup
	/// with this message and title; the callback gets the clicked button.
	/// </summary>
	public class PopupAndCallbackMessage : Message
	{
		public string message;
		public string title;
		public Action<string> callback;
	}
}
