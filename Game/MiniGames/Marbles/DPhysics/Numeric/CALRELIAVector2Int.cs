using System;
using System.Collections;
using System.Collections.Generic;

namespace MiniGames.Marbles.DPhysics.Numeric
{
	/// <summary>
	/// Integer 2D vector of the marble physics (engine units; the engine scales world units by
	/// PhysicsEngine.GameWorldScale). Enumerating a vector used as a size yields every point from
	/// (0, 0) up to (X - 1, Y - 1), column by column.
	/// </summary>
	[Serializable]
	public struct CALRELIAVector2Int : IEquatable<CALRELIAVector2Int>, IComparable<CALRELIAVector2Int>, IEnumerable<CALRELIAVector2Int>
	{
		public static readonly CALRELIAVector2Int Zero = new CALRELIAVector2Int(0, 0);

		public int X;
		public int Y;

		public CALRELIAVector2Int(int inX, int inY)
		{
			X = inX;
			Y = inY;
		}

		/// <summary>
		/// A point or velocity of the scene (world units, x and z on the ground) in engine units:
		/// scaled by PhysicsEngine.GameWorldScale and rounded, the way ToRealWorld goes back.
		/// </summary>
		public CALRELIAVector2Int(float inX, float inY)
		{
			this = Round((double)inX * PhysicsEngine.GameWorldScale, (double)inY * PhysicsEngine.GameWorldScale);
		}

		/// <summary>Engine units from the engine's own sums, rounded to whole numbers.</summary>
		public static CALRELIAVector2Int Round(double inX, double inY)
		{
			return new CALRELIAVector2Int((int)Math.Round(inX, MidpointRounding.AwayFromZero), (int)Math.Round(inY, MidpointRounding.AwayFromZero));
		}

		/// <summary>
		/// Length, rounded down to a whole number.
		/// </summary>
		public int Length
		{
			get { return (int)Math.Sqrt((double)X * X + (double)Y * Y); }
		}

		/// <summary>
		/// Whether both components are zero or more.
		/// </summary>
		public bool IsPositive()
		{
			return X >= 0 && Y >= 0;
		}

		/// <summary>
		/// Whether both components are below those of inLimit (upper bound excluded).
		/// </summary>
		public bool WithinRangeExclusive(CALRELIAVector2Int inLimit)
		{
			return X < inLimit.X && Y < inLimit.Y;
		}

		/// <summary>
		/// The vector shortened by inAmount along its own direction, stopping at zero.
		/// </summary>
		public CALRELIAVector2Int MoveTowardsZero(float inAmount)
		{
			double length = Math.Sqrt((double)X * X + (double)Y * Y);
			if (length <= inAmount || length == 0.0)
			{
				return Zero;
			}

			double scale = (length - inAmount) / length;
			return new CALRELIAVector2Int((int)(X * scale), (int)(Y * scale));
		}

		/// <summary>
		/// The point in the scene: engine units back to world units on the ground plane (x, z).
		/// </summary>
		public UnityEngine.Vector3 ToRealWorld()
		{
			return new UnityEngine.Vector3(X / (float)PhysicsEngine.GameWorldScale, 0f, Y / (float)PhysicsEngine.GameWorldScale);
		}

		public static CALRELIAVector2Int operator +(CALRELIAVector2Int inA, CALRELIAVector2Int inB)
		{
			return new CALRELIAVector2Int(inA.X + inB.X, inA.Y + inB.Y);
		}

		public static CALRELIAVector2Int operator -(CALRELIAVector2Int inA, CALRELIAVector2Int inB)
		{
			return new CALRELIAVector2Int(inA.X - inB.X, inA.Y - inB.Y);
		}

		public static CALRELIAVector2Int operator -(CALRELIAVector2Int inA)
		{
			return new CALRELIAVector2Int(-inA.X, -inA.Y);
		}

		public static CALRELIAVector2Int operator *(CALRELIAVector2Int inA, int inScale)
		{
			return new CALRELIAVector2Int(inA.X * inScale, inA.Y * inScale);
		}

		public static CALRELIAVector2Int operator /(CALRELIAVector2Int inA, int inDivisor)
		{
			return new CALRELIAVector2Int(inA.X / inDivisor, inA.Y / inDivisor);
		}

		public static bool operator ==(CALRELIAVector2Int inA, CALRELIAVector2Int inB)
		{
			return inA.X == inB.X && inA.Y == inB.Y;
		}

		public static bool operator !=(CALRELIAVector2Int inA, CALRELIAVector2Int inB)
		{
			return !(inA == inB);
		}

		public bool Equals(CALRELIAVector2Int inOther)
		{
			return this == inOther;
		}

		public override bool Equals(object inOther)
		{
			return inOther is CALRELIAVector2Int && this == (CALRELIAVector2Int)inOther;
		}

		public override int GetHashCode()
		{
			return (X * 397) ^ Y;
		}

		/// <summary>
		/// Orders by X, then by Y.
		/// </summary>
		public int CompareTo(CALRELIAVector2Int inOther)
		{
			int compareX = X.CompareTo(inOther.X);
			return compareX != 0 ? compareX : Y.CompareTo(inOther.Y);
		}

		public IEnumerator<CALRELIAVector2Int> GetEnumerator()
		{
			for (int x = 0; x < X; x++)
			{
				for (int y = 0; y < Y; y++)
				{
					yield return new CALRELIAVector2Int(x, y);
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override string ToString()
		{
			return "(" + X + ", " + Y + ")";
		}
	}
}
