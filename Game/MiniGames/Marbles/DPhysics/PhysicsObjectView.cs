using MiniGames.Marbles.DPhysics.Numeric;

namespace MiniGames.Marbles.DPhysics
{
    /// <summary>
    /// A GameObject for use outside the physics engine.
    /// </summary>
    public class PhysicsObjectView
    {
        internal PhysicsObject gameObject;

        internal PhysicsObjectView(PhysicsObject gameObject)
        {
            this.gameObject = gameObject;
        }

        /// <summary>
        /// Gets a copy of the raw collider attached to the gameObject. To set and get values, use <code>Position</code> and <code>Height</code> and <code>Width</code>
        /// </summary>
        public ICollider Collider => gameObject.Collider.ScaleDown(PhysicsEngine.GameWorldScale);
        /// <summary>
        /// Values cross between world and engine units here, and integer division drops anything
        /// below one world unit.
        /// </summary>
        public CALRELIAVector2Int Velocity { get => gameObject.Velocity / PhysicsEngine.GameWorldScale; set => gameObject.Velocity = value * PhysicsEngine.GameWorldScale; }
        public ColliderEnum ColliderType => gameObject.ColliderType;
    }
}
