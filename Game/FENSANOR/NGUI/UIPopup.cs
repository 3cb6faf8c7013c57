using System;
using System.Collections.Generic;
using UnityEngine;

namespace FENSANOR.NGUI
{
	/// <summary>
	/// A popup window: the window manager opens it with a title, a message and the texts of its
	/// buttons (Open(title, message, buttons)). The buttons are the children named "btn_..."
	/// (btn_ok, btn_yes, btn_no, btn_accept, ...); a click on one calls OnConfirmButton with the
	/// button's name, which raises OnConfirmEvent (the queued popup's callback gets the name), and
	/// then the popup closes. A popup on a blank root (no prefab) makes its own buttons: yes and
	/// no for a yes/no popup, otherwise ok.
	/// </summary>
	public class UIPopup : AJPWWindow
	{
		[SerializeField]
		protected UILabel _title;

		[SerializeField]
		protected UILabel _message;

		/// <summary>
		/// The button objects in the order the button texts are given; found by name when empty.
		/// </summary>
		public GameObject[] buttons;

		/// <summary>
		/// Raised with the name of the clicked button. The handlers are dropped once it has been
		/// raised, since each show of a popup adds its own.
		/// </summary>
		public event Action<string> OnConfirmEvent;

		private string _titleText = string.Empty;
		private string _messageText = string.Empty;

		public string Title
		{
			get { return _title != null ? _title.text : _titleText; }
			set
			{
				_titleText = value ?? string.Empty;
				if (_title != null) { _title.text = _titleText; }
			}
		}

		public string Message
		{
			get { return _message != null ? _message.text : _messageText; }
			set
			{
				_messageText = value ?? string.Empty;
				if (_message != null) { _message.text = _messageText; }
			}
		}

		/// <summary>
		/// The name of the button last clicked (null until one is).
		/// </summary>
		public string LastButton { get; private set; }

		public override void MAwake()
		{
			base.MAwake();
			FindButtons();
		}

		/// <summary>
		/// Sets the title and message (a null one keeps the prefab's text) and the texts of the
		/// buttons in order (a null or missing text keeps the button's own), then opens.
		/// </summary>
		public void Open(string inTitle, string inMessage, params string[] inButtons)
		{
			if (inTitle != null) { Title = inTitle; }
			if (inMessage != null) { Message = inMessage; }

			FindButtons();
			if (inButtons != null)
			{
				for (int i = 0; i < inButtons.Length && i < buttons.Length; i++)
				{
					if (inButtons[i] == null || buttons[i] == null) { continue; }
					UILabel label = buttons[i].GetComponentInChildren<UILabel>(true);
					if (label != null) { label.text = inButtons[i]; }
				}
			}

			LastButton = null;
			Open(true);
		}

		protected virtual void OnConfirmButton(string button)
		{
			Action<string> handlers = OnConfirmEvent;
			OnConfirmEvent = null;
			if (handlers != null)
			{
				handlers(button);
			}
		}

		private void OnButtonClicked(GameObject inButton)
		{
			if (!IsOpen) { return; }

			LastButton = inButton.name;
			OnConfirmButton(inButton.name);
			Close();
		}

		private void FindButtons()
		{
			if (buttons == null || buttons.Length == 0)
			{
				List<GameObject> found = new List<GameObject>();
				foreach (Transform child in GetComponentsInChildren<Transform>(true))
				{
					if (child != transform && child.name.StartsWith("btn_", StringComparison.Ordinal))
					{
						found.Add(child.gameObject);
					}
				}

				// A popup with no buttons under it (a blank root) gets the buttons its id names.
				if (found.Count == 0)
				{
					string[] names = name.Contains("YesNo") ? new string[] { "btn_yes", "btn_no" } : new string[] { "btn_ok" };
					foreach (string buttonName in names)
					{
						GameObject button = new GameObject(buttonName);
						button.transform.SetParent(transform, false);
						button.AddComponent<UILabel>();
						found.Add(button);
					}
				}

				buttons = found.ToArray();
			}

			foreach (GameObject button in buttons)
			{
				if (button == null) { continue; }
				UIEventListener listener = UIEventListener.Get(button);
				listener.onClick -= OnButtonClicked;
				listener.onClick += OnButtonClicked;
			}
		}
	}
}
