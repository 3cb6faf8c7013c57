/*
 * Declares a delegate type that takes no arguments and returns nothing.
 */
namespace HTTP
{
	public delegate void ContentsChangedDelegate();
}
