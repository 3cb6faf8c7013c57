using System.Collections.Generic;

/// <summary>
/// Message sent on the CoreMessageManager bus. EventId is the message type it was sent under; a
/// message sent with SendMessageOld carries its key/value pairs, read back with GetParam.
/// </summary>
public class Message : IMessage
{
	private Dictionary<string, object> _params;

	public string EventId { get; set; }

	/// <summary>
	/// The older name of EventId, used by the MessageDispatcher messages.
	/// </summary>
	public string type
	{
		get { return EventId; }
		set { EventId = value; }
	}

	public static Message Create(string inType)
	{
		Message rMessage = new Message();
		rMessage.EventId = inType;
		return rMessage;
	}

	/// <summary>
	/// Builds a message from key, value pairs, e.g. ("success", true, "defID", "12"). A key left
	/// without a value at the end is dropped.
	/// </summary>
	public static Message Create(string inType, object[] inParameterPairs)
	{
		Message rMessage = Create(inType);
		if (inParameterPairs == null)
		{
			return rMessage;
		}
		for (int i = 0; i + 1 < inParameterPairs.Length; i += 2)
		{
			rMessage.SetParam(inParameterPairs[i] as string, inParameterPairs[i + 1]);
		}
		return rMessage;
	}

	public void SetParam(string inKey, object inValue)
	{
		if (inKey == null)
		{
			return;
		}
		if (_params == null)
		{
			_params = new Dictionary<string, object>();
		}
		_params[inKey] = inValue;
	}

	public bool HasParam(string inKey)
	{
		return _params != null && inKey != null && _params.ContainsKey(inKey);
	}

	/// <summary>
	/// A missing key, or a value of another type, reads as the default of T.
	/// </summary>
	public T GetParam<T>(string inKey)
	{
		object value;
		if (_params == null || inKey == null || !_params.TryGetValue(inKey, out value) || !(value is T))
		{
			return default(T);
		}
		return (T)value;
	}
}
