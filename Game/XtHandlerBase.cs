/*
 * Base for server reply handlers: OnXtResponse normally passes a reply straight to the overridable
 * HandleMessage. While a level loads after a previous one and the current level is not the main
 * menu, replies are stored instead. They are replayed when the DequeueMessagesEvent message fires,
 * which defaults to "LevelLoaded".
 */
using System.Collections.Generic;
using UnityEngine;

public class XtHandlerBase : MonoBehaviour
{
	public class QueuedMessage
	{
		public string[] data;
		
		public QueuedMessage(string[] inData)
		{
			this.data = inData;
		}
	}
	
	protected List<QueuedMessage> _queuedMessages;
	
	public virtual bool QueueIncomingMessages
	{
		get 
		{ 
			return LevelManager.IsLoading && 
				   SingletonManagerBase<LevelManager>.instance.previousLevelDef != null && 
				   SingletonManagerBase<LevelManager>.instance.currentLevelDef.levelType != ELevelType.MAIN_MENU;
		}
	}
	
	public virtual string DequeueMessagesEvent
	{
		get { return "LevelLoaded"; }
	}
	
	protected void QueueIncomingMessage(string[] inData)
	{
		// The listener is added only when the list is first created, and this class never sets the
		// list back to null, so it is registered once per handler.
		if (_queuedMessages == null)
		{
			_queuedMessages = new List<QueuedMessage>();
			MessageDispatcher.AddListener( DequeueMessagesEvent, HandleQueuedEvents );
		}
		
		_queuedMessages.Add(new QueuedMessage(inData));
	}
	
	/// <summary>
	/// Replays stored replies through HandleMessage in arrival order, then empties the list for the
	/// next load.
	/// </summary>
	protected virtual void HandleQueuedEvents(IMessage msg)
	{
		for (int i = 0; i < _queuedMessages.Count; i++)
		{
			HandleMessage(_queuedMessages[i].data);
		}
		
		_queuedMessages.Clear();
	}

	public virtual void OnXtResponse(string[] inData)
	{
		if (QueueIncomingMessages)
		{
			QueueIncomingMessage(inData);
		}
		else
		{
			HandleMessage(inData);
		}
	}
	
	public virtual void HandleMessage(string[] inData)
	{
		
	}
}
