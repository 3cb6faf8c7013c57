/*
 * Declares four public enums, EndCap, Joins, LineType and Visibility, each with implicit values
 * that start at 0 with its first member.
 */
namespace Vectrosity
{
	public enum EndCap
	{
		Front,
		Both,
		Mirror,
		Back,
		None
	}
}
namespace Vectrosity
{
	public enum Joins
	{
		Fill,
		Weld,
		None
	}
}
namespace Vectrosity
{
	public enum LineType
	{
		Continuous,
		Discrete,
		Points
	}
}
namespace Vectrosity
{
	public enum Visibility
	{
		Dynamic,
		Static,
		Always,
		None
	}
}
