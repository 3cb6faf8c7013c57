/*
 * Declares two brightness modes, Fog as 0 and None as 1.
 */
namespace Vectrosity
{
	public enum Brightness
	{
		Fog,
		None
	}
}
