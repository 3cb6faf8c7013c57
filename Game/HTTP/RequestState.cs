/*
 * Declares three int-backed request states: Waiting is 0, Reading is 1 and Done is 2.
 */
namespace HTTP
{
	public enum RequestState : int
	{
		Waiting,
		Reading,
		Done
	}
}
