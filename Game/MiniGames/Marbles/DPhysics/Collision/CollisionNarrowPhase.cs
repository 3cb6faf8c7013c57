using System;

namespace MiniGames.Marbles.DPhysics
{
	/// <summary>
	/// A real contact between two bodies: the unit normal pointing from A to B and how deep they
	/// overlap (engine units).
	/// </summary>
	public class CollisionNarrowPhase
	{
		public CollisionBroadPhase Pair { get; private set; }
		public double NormalX { get; private set; }
		public double NormalY { get; private set; }
		public int Penetration { get; private set; }

		private CollisionNarrowPhase(CollisionBroadPhase inPair, double inNormalX, double inNormalY, int inPenetration)
		{
			Pair = inPair;
			NormalX = inNormalX;
			NormalY = inNormalY;
			Penetration = inPenetration;
		}

		/// <summary>
		/// The contact of the pair's colliders (circle or box), or null when they do not touch.
		/// </summary>
		public static CollisionNarrowPhase GetNarrowCollision(CollisionBroadPhase inPair)
		{
			ICollider a = inPair.A.Collider;
			ICollider b = inPair.B.Collider;
			if (a is Circle && b is Circle)
				return CircleCircle(inPair, (Circle)a, (Circle)b);
			if (a is Circle && b is Rectangle)
				return CircleBox(inPair, (Circle)a, (Rectangle)b, false);
			if (a is Rectangle && b is Circle)
				return CircleBox(inPair, (Circle)b, (Rectangle)a, true);
			if (a is Rectangle && b is Rectangle)
				return BoxBox(inPair, (Rectangle)a, (Rectangle)b);
			return null;
		}

		private static CollisionNarrowPhase CircleCircle(CollisionBroadPhase inPair, Circle inA, Circle inB)
		{
			double dx = inB.Center.X - inA.Center.X;
			double dy = inB.Center.Y - inA.Center.Y;
			double radii = inA.Radious + inB.Radious;
			double distSq = dx * dx + dy * dy;
			if (distSq >= radii * radii)
				return null;
			double dist = Math.Sqrt(distSq);
			if (dist == 0.0)
				return new CollisionNarrowPhase(inPair, 1.0, 0.0, (int)radii);
			return new CollisionNarrowPhase(inPair, dx / dist, dy / dist, (int)Math.Ceiling(radii - dist));
		}

		/// <summary>
		/// Circle against box; the normal points from the circle to the box, flipped when the box
		/// is body A.
		/// </summary>
		private static CollisionNarrowPhase CircleBox(CollisionBroadPhase inPair, Circle inCircle, Rectangle inBox, bool inBoxIsA)
		{
			double cx = inCircle.Center.X;
			double cy = inCircle.Center.Y;
			double nearestX = Math.Max(inBox.MinX, Math.Min(cx, inBox.MaxX));
			double nearestY = Math.Max(inBox.MinY, Math.Min(cy, inBox.MaxY));
			double dx = nearestX - cx;
			double dy = nearestY - cy;
			double distSq = dx * dx + dy * dy;
			double nx, ny;
			int penetration;
			if (distSq == 0.0)
			{
				// The circle's center is inside the box: push out through the nearest side.
				double left = cx - inBox.MinX, right = inBox.MaxX - cx, down = cy - inBox.MinY, up = inBox.MaxY - cy;
				double least = Math.Min(Math.Min(left, right), Math.Min(down, up));
				if (least == left) { nx = 1; ny = 0; }
				else if (least == right) { nx = -1; ny = 0; }
				else if (least == down) { nx = 0; ny = 1; }
				else { nx = 0; ny = -1; }
				penetration = (int)Math.Ceiling(least + inCircle.Radious);
			}
			else
			{
				if (distSq >= (double)inCircle.Radious * inCircle.Radious)
					return null;
				double dist = Math.Sqrt(distSq);
				nx = dx / dist;
				ny = dy / dist;
				penetration = (int)Math.Ceiling(inCircle.Radious - dist);
			}
			if (inBoxIsA)
			{
				nx = -nx;
				ny = -ny;
			}
			return new CollisionNarrowPhase(inPair, nx, ny, penetration);
		}

		private static CollisionNarrowPhase BoxBox(CollisionBroadPhase inPair, Rectangle inA, Rectangle inB)
		{
			int overlapX = Math.Min(inA.MaxX, inB.MaxX) - Math.Max(inA.MinX, inB.MinX);
			int overlapY = Math.Min(inA.MaxY, inB.MaxY) - Math.Max(inA.MinY, inB.MinY);
			if (overlapX <= 0 || overlapY <= 0)
				return null;
			if (overlapX < overlapY)
				return new CollisionNarrowPhase(inPair, inB.Center.X >= inA.Center.X ? 1 : -1, 0, overlapX);
			return new CollisionNarrowPhase(inPair, 0, inB.Center.Y >= inA.Center.Y ? 1 : -1, overlapY);
		}
	}
}
