using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static message bus keyed by message type. A listener added with a tag listens under the key
/// "type_tag"; an empty tag means untagged. SendTaggedMessage reaches the untagged listeners first,
/// then the ones whose tag is the message's GetTag(). Listener changes made during a dispatch are
/// queued and applied at the start of the next send, as MessageDispatcher does, or before the next
/// change made outside a dispatch, so that they keep their order.
/// </summary>
public class CoreMessageManager : CoreManagerBase<CoreMessageManager>
{
	private class Listener
	{
		public string key;
		public Delegate handler;
		public Action<object> call;
		public bool add;
	}

	private static Dictionary<string, List<Listener>> _listeners = new Dictionary<string, List<Listener>>();
	private static List<Listener> _queuedChanges = new List<Listener>();
	private static int _dispatchingStack = 0;

	public static bool IsDispatching { get { return _dispatchingStack > 0; } }

	private static string Key(string inMessageType, string inTag)
	{
		return string.IsNullOrEmpty(inTag) ? inMessageType : inMessageType + "_" + inTag;
	}

	/// <summary>
	/// True when something listens to the message type (untagged).
	/// </summary>
	public static bool HasListener(string inMessageType)
	{
		List<Listener> list;
		return inMessageType != null && _listeners.TryGetValue(inMessageType, out list) && list.Count > 0;
	}

	public static void ClearListeners()
	{
		_listeners.Clear();
		_queuedChanges.Clear();
	}

	public static void AddListener(string inMessageType, Action<Message> inHandler, string inTag = "")
	{
		AddListener<Message>(inMessageType, inHandler, inTag);
	}

	/// <summary>
	/// The handler only hears messages of type T; a message of another type is not passed on to it.
	/// </summary>
	public static void AddListener<T>(string inMessageType, Action<T> inHandler, string inTag = "")
	{
		Change(Key(inMessageType, inTag), inHandler, (object inMessage) =>
		{
			if (inMessage == null)
			{
				inHandler(default(T));
			}
			else if (inMessage is T)
			{
				inHandler((T)inMessage);
			}
		}, true);
	}

	public static void RemoveListener(string inMessageType, Action<Message> inHandler, string inTag = "")
	{
		Change(Key(inMessageType, inTag), inHandler, null, false);
	}

	public static void RemoveListener<T>(string inMessageType, Action<T> inHandler, string inTag = "")
	{
		Change(Key(inMessageType, inTag), inHandler, null, false);
	}

	private static void Change(string inKey, Delegate inHandler, Action<object> inCall, bool inAdd)
	{
		if (inHandler == null)
		{
			return;
		}
		Listener listener = new Listener { key = inKey, handler = inHandler, call = inCall, add = inAdd };
		if (IsDispatching)
		{
			_queuedChanges.Add(listener);
		}
		else
		{
			// The changes queued during a dispatch go first, so a handler added then and removed
			// now (a popup opened by a message and closed by a press) is gone, not added after.
			HandleListenerQueues();
			Apply(listener);
		}
	}

	private static void Apply(Listener inChange)
	{
		List<Listener> list;
		if (inChange.add)
		{
			if (!_listeners.TryGetValue(inChange.key, out list))
			{
				list = new List<Listener>();
				_listeners.Add(inChange.key, list);
			}
			// Adding the same handler twice makes it run twice per message.
			list.Add(inChange);
			return;
		}
		if (_listeners.TryGetValue(inChange.key, out list))
		{
			// The last one added goes first, as with removing from a delegate.
			for (int i = list.Count - 1; i >= 0; i--)
			{
				if (list[i].handler.Equals(inChange.handler))
				{
					list.RemoveAt(i);
					return;
				}
			}
		}
	}

	private static void HandleListenerQueues()
	{
		if (_queuedChanges.Count == 0)
		{
			return;
		}
		List<Listener> changes = new List<Listener>(_queuedChanges);
		_queuedChanges.Clear();
		for (int i = 0; i < changes.Count; i++)
		{
			Apply(changes[i]);
		}
	}

	private static void Dispatch(string inKey, object inMessage)
	{
		HandleListenerQueues();
		List<Listener> list;
		if (!_listeners.TryGetValue(inKey, out list) || list.Count == 0)
		{
			return;
		}
		_dispatchingStack++;
		try
		{
			// The list does not change during the dispatch: changes are queued until the next send.
			Listener[] snapshot = list.ToArray();
			for (int i = 0; i < snapshot.Length; i++)
			{
				try
				{
					snapshot[i].call(inMessage);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
		finally
		{
			_dispatchingStack--;
		}
	}

	private static void Stamp(string inMessageType, object inMessage)
	{
		IMessage message = inMessage as IMessage;
		if (message != null)
		{
			message.EventId = inMessageType;
		}
	}

	public static void SendMessage(string inMessageType)
	{
		Dispatch(inMessageType, Message.Create(inMessageType));
	}

	/// <summary>
	/// With a tag, the listeners of that tag hear the message after the untagged ones.
	/// </summary>
	public static void SendMessage<T>(string inMessageType, T inMessage, string inTag = null)
	{
		Stamp(inMessageType, inMessage);
		Dispatch(inMessageType, inMessage);
		if (!string.IsNullOrEmpty(inTag))
		{
			Dispatch(Key(inMessageType, inTag), inMessage);
		}
	}

	/// <summary>
	/// Sends a Message carrying key, value pairs, read by the listeners with GetParam.
	/// </summary>
	public static void SendMessageOld(string inMessageType, params object[] inParameterPairs)
	{
		Dispatch(inMessageType, Message.Create(inMessageType, inParameterPairs));
	}

	/// <summary>
	/// Untagged listeners hear the message first, then the listeners of its tag.
	/// </summary>
	public static void SendTaggedMessage<T>(string inMessageType, T inMessage) where T : ITaggedMessage
	{
		Stamp(inMessageType, inMessage);
		Dispatch(inMessageType, inMessage);
		string tag = inMessage == null ? null : inMessage.GetTag();
		if (!string.IsNullOrEmpty(tag))
		{
			Dispatch(Key(inMessageType, tag), inMessage);
		}
	}
}
