using MiniGames.Marbles.DPhysics.Numeric;

namespace MiniGames.Marbles.DPhysics
{
	/// <summary>
	/// An axis-aligned box in engine units, given by its center and full size; a body's bounds
	/// and a box collider. Edges touching count as overlapping.
	/// </summary>
	public class Rectangle : ICollider
	{
		public Rectangle(CALRELIAVector2Int inCenter, CALRELIAVector2Int inSize)
		{
			Center = inCenter;
			Size = inSize;
		}

		public CALRELIAVector2Int Center { get; set; }
		public CALRELIAVector2Int Size { get; set; }

		public int MinX { get { return Center.X - Size.X / 2; } }
		public int MaxX { get { return Center.X - Size.X / 2 + Size.X; } }
		public int MinY { get { return Center.Y - Size.Y / 2; } }
		public int MaxY { get { return Center.Y - Size.Y / 2 + Size.Y; } }

		public bool Intersects(Rectangle inOther)
		{
			return MinX <= inOther.MaxX && inOther.MinX <= MaxX && MinY <= inOther.MaxY && inOther.MinY <= MaxY;
		}

		/// <summary>Whether inOther lies wholly inside this box.</summary>
		public bool Contains(Rectangle inOther)
		{
			return inOther.MinX >= MinX && inOther.MaxX <= MaxX && inOther.MinY >= MinY && inOther.MaxY <= MaxY;
		}

		public ICollider ScaleUp(int inScale)
		{
			return new Rectangle(Center * inScale, Size * inScale);
		}

		public ICollider ScaleDown(int inScale)
		{
			return new Rectangle(Center / inScale, Size / inScale);
		}
	}
}
