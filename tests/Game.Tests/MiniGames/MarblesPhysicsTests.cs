using MiniGames.Marbles.DPhysics;
using MiniGames.Marbles.DPhysics.Numeric;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Marbles' own fixed-point physics (the engine both players step the same way): a flicked
	/// marble knocks another one on, and bodies meet the ring's walls.
	/// </summary>
	public class MarblesPhysicsTests
	{
		private static PhysicsObject Marble(PhysicsEngine inEngine, int inX, int inY)
		{
			// Marbles are 20 engine units across-radius, mass 1, the engine's default bounce and
			// friction.
			PhysicsObject marble = new PhysicsObject(new CALRELIAVector2Int(inX, inY), 20, ColliderEnum.Circle, 1, 0.8f, 10f);
			inEngine.AddGameObject(marble);
			return marble;
		}

		[Fact]
		public void AFlickedMarbleKnocksTheOtherOnAndLosesMostOfItsSpeed()
		{
			PhysicsEngine engine = new PhysicsEngine(new CALRELIAVector2Int(10, 10));
			PhysicsObject shooter = Marble(engine, 0, 0);
			PhysicsObject target = Marble(engine, 100, 0);
			int hits = 0;
			target.OnCollision += other => { if (other == shooter) hits++; };

			shooter.Velocity = new CALRELIAVector2Int(1200, 0);
			for (int step = 0; step < 20; step++)
				engine.Update(60);

			// The target was hit once and rolls on along the shot; the shooter kept only a little
			// of its speed (restitution 0.8 between equal masses).
			Assert.Equal(1, hits);
			Assert.True(target.Velocity.X > 0);
			Assert.True(target.Velocity.X > shooter.Velocity.X);
			Assert.Equal(0, target.Velocity.Y);
			Assert.True(target.Center.X > 100);
			// They no longer overlap.
			Assert.True(target.Center.X - shooter.Center.X >= 39);
		}

		[Fact]
		public void FrictionStopsAMarbleAndAStaticWallBouncesItBack()
		{
			PhysicsEngine engine = new PhysicsEngine(new CALRELIAVector2Int(10, 10));
			PhysicsObject marble = Marble(engine, 0, 0);
			// A static wall (mass 0) to the right.
			PhysicsObject wall = new PhysicsObject(new Rectangle(new CALRELIAVector2Int(80, 0), new CALRELIAVector2Int(20, 400)), 0, 0.8f, 0f);
			engine.AddGameObject(wall);

			marble.Velocity = new CALRELIAVector2Int(900, 0);
			for (int step = 0; step < 12; step++)
				engine.Update(60);
			Assert.True(marble.Velocity.X < 0, "bounced back from the wall");
			Assert.Equal(new CALRELIAVector2Int(80, 0), wall.Center);

			// Friction (1000 a second) brings it to rest.
			for (int step = 0; step < 120; step++)
				engine.Update(60);
			Assert.Equal(CALRELIAVector2Int.Zero, marble.Velocity);
			Assert.False(engine.CollidesNarrow(marble));
		}
	}
}
