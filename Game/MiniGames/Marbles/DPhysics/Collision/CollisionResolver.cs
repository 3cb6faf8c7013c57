using System;
using MiniGames.Marbles.DPhysics.Numeric;

namespace MiniGames.Marbles.DPhysics
{
	/// <summary>
	/// Answers a touching pair: both bodies hear the collision; solid bodies bounce apart by an
	/// impulse along the contact normal (the lower restitution of the two, inverse masses; a
	/// static body, mass 0, does not move) and are pushed out of each other.
	/// </summary>
	public static class CollisionResolver
	{
		/// <summary>Share of the overlap corrected per step, and the overlap left alone (engine units).</summary>
		private const double CorrectionPercent = 0.8;
		private const int CorrectionSlop = 1;

		public static void ResolveCollision(CollisionBroadPhase inPair)
		{
			CollisionNarrowPhase contact = CollisionNarrowPhase.GetNarrowCollision(inPair);
			if (contact == null)
				return;

			PhysicsObject a = inPair.A;
			PhysicsObject b = inPair.B;
			a.SendCollisionEvent(b);
			b.SendCollisionEvent(a);
			if (!a.isSolid || !b.isSolid)
				return;

			double invA = a.InverseMassGWN / 100.0;
			double invB = b.InverseMassGWN / 100.0;
			double invSum = invA + invB;
			if (invSum <= 0.0)
				return;

			double nx = contact.NormalX;
			double ny = contact.NormalY;
			double relX = b.Velocity.X - a.Velocity.X;
			double relY = b.Velocity.Y - a.Velocity.Y;
			double along = relX * nx + relY * ny;
			if (along < 0.0)
			{
				double restitution = Math.Min(a.RestitutionGWN, b.RestitutionGWN) / 100.0;
				double j = -(1.0 + restitution) * along / invSum;
				a.Velocity = CALRELIAVector2Int.Round(a.Velocity.X - j * invA * nx, a.Velocity.Y - j * invA * ny);
				b.Velocity = CALRELIAVector2Int.Round(b.Velocity.X + j * invB * nx, b.Velocity.Y + j * invB * ny);
			}

			double correction = Math.Max(contact.Penetration - CorrectionSlop, 0) / invSum * CorrectionPercent;
			if (correction > 0.0)
			{
				a.Center = CALRELIAVector2Int.Round(a.Center.X - correction * invA * nx, a.Center.Y - correction * invA * ny);
				b.Center = CALRELIAVector2Int.Round(b.Center.X + correction * invB * nx, b.Center.Y + correction * invB * ny);
			}
		}
	}
}
