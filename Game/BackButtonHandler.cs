using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stack of handlers for the device back button (Escape): a press calls the handler pushed last.
/// Pop removes the given handler wherever it is in the stack.
/// </summary>
public static class BackButtonHandler
{
	private static List<Action> _handlers = new List<Action>();

	public static int Count { get { return _handlers.Count; } }

	public static void Push(Action inHandler)
	{
		if (inHandler != null)
		{
			_handlers.Add(inHandler);
		}
	}

	public static void Pop(Action inHandler)
	{
		for (int i = _handlers.Count - 1; i >= 0; i--)
		{
			if (_handlers[i].Equals(inHandler))
			{
				_handlers.RemoveAt(i);
				return;
			}
		}
	}

	/// <summary>
	/// Calls the top handler; returns false when there is none.
	/// </summary>
	public static bool HandleBackButton()
	{
		if (_handlers.Count == 0)
		{
			return false;
		}
		_handlers[_handlers.Count - 1]();
		return true;
	}

	/// <summary>
	/// Polled once a frame by ManagedBehaviourManager.
	/// </summary>
	public static void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			HandleBackButton();
		}
	}
}
