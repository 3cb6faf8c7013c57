/*
 * A circle collider in integer units that scales about the origin.
 */
using MiniGames.Marbles.DPhysics.Numeric;

namespace MiniGames.Marbles.DPhysics
{
	/// <summary>
	/// A round collider (a marble) in engine units.
	/// </summary>
	public class Circle : ICollider
	{
		public Circle(CALRELIAVector2Int inCenter, int inRadious)
		{
			Center = inCenter;
			Radious = inRadious;
		}

		public CALRELIAVector2Int Center { get; set; }
		public int Radious { get; set; }

		public ICollider ScaleUp(int inScale)
		{
			return new Circle(Center * inScale, Radious * inScale);
		}

		public ICollider ScaleDown(int inScale)
		{
			// Integer division truncates, so scaling down can lose precision: a radius of 7 scaled
			// down by 2 gives 3.
			return new Circle(Center / inScale, Radious / inScale);
		}
	}
}
