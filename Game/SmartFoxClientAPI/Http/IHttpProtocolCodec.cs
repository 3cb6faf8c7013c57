/*
 * Internal contract that encodes a message with a session ID and decodes messages.
 */
namespace SmartFoxClientAPI.Http
{
	internal interface IHttpProtocolCodec
	{
		string Encode(string sessionId, string message);
		string Decode(string message);
	}
}
