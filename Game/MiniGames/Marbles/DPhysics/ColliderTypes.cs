/*
 * Collider shape kinds, integer scale constants, a collider contract with integer rescaling and a
 * settable centre, and an internal bounds interface.
 */
using MiniGames.Marbles.DPhysics.Numeric;

namespace MiniGames.Marbles.DPhysics
{
	public enum ColliderEnum
	{
		Circle,
		Rectangle,
	}

	public struct GameWorldScale100
	{
		public const int OneTenths = 10;
		public const int OneHundreths = 1;
	}

	public interface ICollider
	{
		ICollider ScaleUp(int scale);
		ICollider ScaleDown(int scale);
		CALRELIAVector2Int Center { get; set; }
	}

	internal interface IHasBounds
	{
		Rectangle Bounds { get; }
	}
}
