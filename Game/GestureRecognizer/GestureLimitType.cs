/*
 * Declares four gesture limit modes, numbered 0 to 3 in the order listed.
 */
namespace GestureRecognizer
{
	public enum GestureLimitType
	{
		Unlimited,
		StartInArea,
		ClampToArea,
		IgnoreOutside
	}
}
