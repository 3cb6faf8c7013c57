using System;

namespace MiniGames.Marbles.DPhysics
{
	/// <summary>
	/// Two bodies whose bounds overlap. The pair is unordered: (A, B) equals (B, A), so a set of
	/// pairs holds each contact once.
	/// </summary>
	public class CollisionBroadPhase : IEquatable<CollisionBroadPhase>
	{
		public CollisionBroadPhase(PhysicsObject inA, PhysicsObject inB)
		{
			A = inA;
			B = inB;
		}

		public PhysicsObject A { get; private set; }
		public PhysicsObject B { get; private set; }

		public bool Equals(CollisionBroadPhase inOther)
		{
			if (ReferenceEquals(inOther, null))
				return false;
			return (ReferenceEquals(A, inOther.A) && ReferenceEquals(B, inOther.B))
				|| (ReferenceEquals(A, inOther.B) && ReferenceEquals(B, inOther.A));
		}

		public override bool Equals(object inOther)
		{
			return Equals(inOther as CollisionBroadPhase);
		}

		public override int GetHashCode()
		{
			int a = A == null ? 0 : A.GetHashCode();
			int b = B == null ? 0 : B.GetHashCode();
			return a ^ b;
		}
	}
}
