/*
 * Contract for processing a message object tagged with an XtMsgType.
 */
namespace SmartFoxClientAPI.Handlers
{
	public interface IMessageHandler
	{
		void HandleMessage(object msgObj, SmartFoxClient.XtMsgType type);
	}
}
