/*
 * Declares three internal canvas states, with None as the default value 0.
 */
namespace Vectrosity
{
	internal enum CanvasState
	{
		None,
		OnCanvas,
		OffCanvas
	}
}
