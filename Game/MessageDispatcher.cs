/*
 * Sends string-keyed messages to multicast MessageHandler delegates kept per message type, where a
 * tag turns the key into "type_tag" so listeners can subscribe to one tagged variant. While any
 * dispatch is running, AddListener and RemoveListener do not touch the handler table; they queue
 * pooled MessageListener records, and the next SendMessage or an explicit HandleListenerQueues
 * call applies them. The WithTag senders dispatch the plain type first and then the tagged type,
 * so a listener on the plain type also hears tagged sends. DataMessage and DictionaryMessage are
 * pooled message types that carry one object or a set of named values.
 */
using UnityEngine;
using System.Collections.Generic;

public static class MessageDispatcher
{
    /// <summary>
    /// Keyed by message type, or by "type_tag" when a tag was given. An entry can stay in the table
    /// with a null delegate after its last handler is removed, which is why SendMessage checks for
    /// null before invoking.
    /// </summary>
    private static Dictionary<string, MessageHandler> _messageHandlers = new Dictionary<string, MessageHandler>();
    private static List<MessageListener> _listenersToAdd = new List<MessageListener>();
    private static List<MessageListener> _listenersToRemove = new List<MessageListener>();
    /// <summary>
    /// Nesting depth of SendMessage calls: a handler that sends another message raises it to 2, and
    /// IsDispatching stays true until the outermost call returns.
    /// </summary>
    private static int _dispatchingStack = 0;

    public static bool IsDispatching { get { return _dispatchingStack > 0; } }

    public static void ClearListeners()
    {
        _messageHandlers.Clear();
        _listenersToAdd.Clear();
        _listenersToRemove.Clear();
    }

    public static void AddListener(string inMessageType, MessageHandler inHandler, string inTag = null)
    {
        if (inTag != null)
        {
            // For example, type "Hit" with tag "Player" is stored under "Hit_Player", which
            // matches the key the WithTag senders build.
            inMessageType = (inMessageType + "_" + inTag);
        }

        if (IsDispatching) //delay listener changes while a dispatch or GetResult callback is operating to avoid altering the delegate while it's being called
        {
            MessageListener listener = MessageListener.Allocate();
            listener.type = inMessageType;
            listener.handler = inHandler;
            _listenersToAdd.Add(listener);
        }
        else if (_messageHandlers.ContainsKey(inMessageType)) //then add message handler:
        {
            // Uses += even when the stored delegate is null after earlier removals, because
            // combining with null yields the new handler alone.
            _messageHandlers[inMessageType] += inHandler;
        }
        else //or create new callback:
        {
            _messageHandlers.Add(inMessageType, inHandler);
        }
    }

    public static void RemoveListener(string inMessageType, MessageHandler inHandler, string inTag = null)
    {
        if (inTag != null)
        {
            inMessageType = (inMessageType + "_" + inTag);
        }

        if (IsDispatching) //delay listener changes while a dispatch or GetResult callback is operating to avoid altering the delegate while it's being called 
        {
            MessageListener listener = MessageListener.Allocate();
            listener.type = inMessageType;
            listener.handler = inHandler;
            _listenersToRemove.Add(listener);
        }
        else if (_messageHandlers.ContainsKey(inMessageType)) //then remove message handler
        {
            // Removing a handler that is not in the delegate leaves it unchanged, so only a type
            // with no entry at all produces the warning below.
            _messageHandlers[inMessageType] -= inHandler;
        }
        else //false removal!
        {
            Dbg.LogWarning("MessageDispatcher.RemoveListener: Removing listener of message type=" + inMessageType + " that never had a listener added to it!");
        }
    }

    public static void SendMessage(string inMessageType)
    {
        SendMessage(Message.Create(inMessageType));
    }
    public static void SendMessageWithTag(string inMessageType, string inTag)
    {
        // Listeners on "Hit" receive this first; if inTag is "Player", a second, separate message
        // goes to "Hit_Player".
        SendMessage(Message.Create(inMessageType));
        if (inTag != null)
        {
            inMessageType = (inMessageType + "_" + inTag);
            SendMessage(Message.Create(inMessageType));
        }
    }

    public static void SendMessage(string inMessageType, object inData)
    {
        SendMessage(DataMessage.Create(inMessageType, inData));
    }
    public static void SendMessageWithTag(string inMessageType, string inTag, object inData)
    {
        SendMessage(DataMessage.Create(inMessageType, inData));
        if (inTag != null)
        {
            inMessageType = (inMessageType + "_" + inTag);
            SendMessage(DataMessage.Create(inMessageType, inData));
        }
    }

    public static void SendDictionaryMessage(string inMessageType, params object[] inData)
    {
        SendMessage(DictionaryMessage.Create(inMessageType, inData));
    }
    public static void SendDictionaryMessageWithTag(string inMessageType, string inTag, params object[] inData)
    {
        SendMessage(DictionaryMessage.Create(inMessageType, inData));

        if (inTag != null)
        {
            inMessageType = (inMessageType + "_" + inTag);
            SendMessage(DictionaryMessage.Create(inMessageType, inData));
        }
    }

    public static void SendMessage(IMessage inMessage)
    {
        // Queued changes are applied before the counter is raised, so they take effect for this
        // send. In a nested send this happens while the outer handler chain is still running; the
        // outer call keeps invoking the delegate it already read.
        HandleListenerQueues(); //For the eventuality that we have queued listener changes and the caller/recipient changed

        _dispatchingStack++;

        MessageHandler handler;
        if (_messageHandlers.TryGetValue(inMessage.EventId, out handler))
        {
            if (handler != null)
            {
                // All handlers combined under this key run in the order they were added. Message
                // types with no entry are silently ignored.
                handler(inMessage);
            }
        }

        _dispatchingStack--;
    }

    /// <summary>
    /// Applies all queued adds before all queued removes. As a result, an add and a remove of the
    /// same handler queued during one dispatch leave that handler unsubscribed.
    /// </summary>
    public static void HandleListenerQueues()
    {
        for (int i = 0; i < _listenersToAdd.Count; i++)
        {
            if (_messageHandlers.ContainsKey(_listenersToAdd[i].type))
            {
                _messageHandlers[_listenersToAdd[i].type] += _listenersToAdd[i].handler;
            }
            else
            {
                _messageHandlers.Add(_listenersToAdd[i].type, _listenersToAdd[i].handler);
            }
        }

        for (int i = 0; i < _listenersToRemove.Count; i++)
        {
            if (_messageHandlers.ContainsKey(_listenersToRemove[i].type))
            {
                _messageHandlers[_listenersToRemove[i].type] -= _listenersToRemove[i].handler;
            }
            else
            {
                Dbg.LogWarning("MessageDispatcher.HandleListenerQueues: Can't remove listener of type=" + _listenersToRemove[i].type + " because there are no handlers for it");
            }
        }

        _listenersToAdd.Clear();
        _listenersToRemove.Clear();
    }
}

public class MessageListener
{
    /// <summary>
    /// Shared pool for the queued add and remove records. Allocate clears both fields, so a reused
    /// record never carries an old type or handler.
    /// </summary>
    private static com.ootii.Collections.ObjectPool<MessageListener> _pool = new com.ootii.Collections.ObjectPool<MessageListener>(40, 10);

    public string type { get; set; }
    public MessageHandler handler { get; set; }

    public static MessageListener Allocate()
    {
        MessageListener rListener = _pool.Allocate();
        rListener.type = null;
        rListener.handler = null;
        return rListener;
    }

    /// <summary>
    /// Returns the listener passed as the argument to the shared pool, not necessarily the instance
    /// this is called on.
    /// </summary>
    public void Release(MessageListener inListener)
    {
        _pool.Release(inListener);
    }
}

public class DataMessage : Message
{
    private static com.ootii.Collections.ObjectPool<DataMessage> _pool = new com.ootii.Collections.ObjectPool<DataMessage>(10);

    public object data { get; set; }

    public static DataMessage Create(string inType, object inData)
    {
        // Only type and data are assigned here. Anything else a reused pooled instance inherits
        // from Message is left as it was.
        DataMessage rMessage = _pool.Allocate();
        rMessage.type = inType;
        rMessage.data = inData;
        return rMessage;
    }
}

public class DictionaryMessage : Message
{
    private Dictionary<string, object> _parameters = new Dictionary<string, object>();
    private static com.ootii.Collections.ObjectPool<DictionaryMessage> _pool = new com.ootii.Collections.ObjectPool<DictionaryMessage>(10);

    /// <summary>
    /// Reading a missing key returns null instead of throwing. Writing a key adds it or overwrites
    /// the existing value.
    /// </summary>
    public object this[string inKey]
    {
        get
        {
            object lData = null;
            _parameters.TryGetValue(inKey, out lData);
            return lData;
        }
        set
        {
            _parameters[inKey] = value;
        }
    }

    public static DictionaryMessage Create(string inType, params object[] inParameterPairs)
    {
        DictionaryMessage rMessage = _pool.Allocate();
        rMessage.type = inType;

        // Reads the arguments as key/value pairs. For example, ("points", 10, "combo", 2) gives
        // {points:10, combo:2}. A key at an even index that is not a string fails the cast, an odd
        // number of arguments reads past the end, and a repeated key makes Add throw.
        for (int i = 0; i < inParameterPairs.Length; i += 2)
        {
            rMessage._parameters.Add((string)inParameterPairs[i], inParameterPairs[i + 1]);
        }

        return rMessage;
    }
}
