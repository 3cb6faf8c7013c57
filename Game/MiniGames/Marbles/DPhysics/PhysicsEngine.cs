/*
 * Runs a small integer physics world for the marbles game. Objects are kept both in a flat list
 * and in a quad tree, and every creation or removal goes through AddGameObject or RemoveGameobject
 * so the two stay in step. Positions, sizes and velocities are held in engine units, which are
 * world units times GameWorldScale, and each creation overload applies that scaling in its own
 * way. Each Update first resolves every broad-phase pair from the tree, then moves bodies and
 * re-files them in the tree, then rolls each object's collision flags over to the next step. The
 * query methods ask the tree for candidates, and the narrow variants confirm each one with a
 * narrow-phase test.
 */
using System.Collections.Generic;
using MiniGames.Marbles.DPhysics.Collections;
using MiniGames.Marbles.DPhysics.Numeric;
using System;

namespace MiniGames.Marbles.DPhysics
{
    /**
     * Engine to control the interaction of all GameObjects in the Physics Engine.
     */
    public class PhysicsEngine
    {
        /// <summary>
        /// Factor between world units and engine units: a world value of 1.5 becomes 150 in the
        /// engine.
        /// </summary>
        public const int GameWorldScale = 100;
        internal const int DefaultMass = 1;
        /// <summary>
        /// These defaults are floats here. PhysicsObject stores them multiplied by 100 and
        /// truncated, so 0.8 becomes 80 and 10 becomes 1000.
        /// </summary>
        internal const float DefaultRestitution = 0.8f;
        internal const float DefaultFriction = 10f;
        /// <summary>
        /// Spatial index used by every collision query; it must hold each object in PhysicsObjects
        /// at its current position.
        /// </summary>
        private QuadTree broadPhaseCollisionDetector;

        public List<PhysicsObject> PhysicsObjects;
        public List<PhysicsObjectView> PhysicsObjectViews { get; private set; }

        /// <summary>
        /// Stored in engine units; WorldSize divides it back to world units.
        /// </summary>
        internal CALRELIAVector2Int worldSize;

        /**
         * Game world size.
         */
        public CALRELIAVector2Int WorldSize => worldSize / GameWorldScale;
        public CALRELIAVector2Int GameWorldSize => worldSize;


        /**
         * The physics engine that controls the GameObjects
         */
        public PhysicsEngine(CALRELIAVector2Int worldSize)
        {
            // Takes the size in world units and scales it up.
            init(worldSize, true, 1000);
        }

        public PhysicsEngine(CALRELIAVector2Int size, bool needToConvert)
        {
            // When needToConvert is false, the size is taken as already being in engine units.
            init(size, needToConvert, 10 * (needToConvert ? 1 : GameWorldScale));
        }

        public PhysicsEngine(CALRELIAVector2Int size, bool needToConvert, int xzFriction)
        {
            init(size, needToConvert, xzFriction * (needToConvert ? 1 : GameWorldScale));
        }

        private void init(CALRELIAVector2Int size, bool needToConvert, int xzFriction)
        {
            // For example, a world size of (20, 20) with conversion becomes (2000, 2000) in engine
            // units.
            if (needToConvert)
            {
                worldSize = size * GameWorldScale;
            }
            else
            {
                worldSize = size;
            }

            PhysicsObjects = new List<PhysicsObject>();
            PhysicsObjectViews = new List<PhysicsObjectView>();

            // The magic numbers become
            // Nodes: 5
            // Levels: 10, an average of about 7 or 8 physics gameobjects per level. That seems to reduce the number of checks
            // quite a bit. Might be probably higher for higher densities.
            broadPhaseCollisionDetector = new QuadTree(5, 10, new Rectangle(CALRELIAVector2Int.Zero, worldSize));
        }

        /// <summary>
        /// A three-argument call binds here rather than to the overload below, and this overload
        /// passes the defaults explicitly.
        /// </summary>
        public PhysicsObjectView CreateGameObjectView(CALRELIAVector2Int initialCenter, int radius, ColliderEnum colliderType) => CreateGameObjectView(initialCenter, radius, colliderType, DefaultMass, DefaultRestitution, DefaultFriction);

        public PhysicsObjectView CreateGameObjectView(CALRELIAVector2Int initialCenter, int radius, ColliderEnum colliderType, int mass = DefaultMass, float restitution = DefaultRestitution, float friction = DefaultFriction)
        {
            // Center and radius are multiplied by GameWorldScale, so a center of (3, 4) with
            // radius 1 becomes (300, 400) with radius 100.
            PhysicsObject go = new PhysicsObject(initialCenter * GameWorldScale, radius * GameWorldScale, colliderType, mass, restitution, friction);
            AddGameObject(go);

            PhysicsObjectView goView = new PhysicsObjectView(go);
            PhysicsObjectViews.Add(goView);

            return goView;
        }

        /// <summary>
        /// Reads the x and z of a Unity position and drops y, so the engine plane maps to the
        /// ground plane. The radius is multiplied by 100 and truncated, so 0.255 becomes 25.
        /// </summary>
        public PhysicsObjectView CreateGameObjectView(UnityEngine.Vector3 position, float radius, ColliderEnum colliderType, int mass = DefaultMass, float restitution = DefaultRestitution, float friction = DefaultFriction)
        {
            PhysicsObject go = new PhysicsObject(new CALRELIAVector2Int(position.x, position.z), (int)(radius * 100), colliderType, mass, restitution, friction);
            AddGameObject(go);

            PhysicsObjectView goView = new PhysicsObjectView(go);
            PhysicsObjectViews.Add(goView);

            return goView;
        }

        public PhysicsObjectView CreateGameObjectView(UnityEngine.Vector3 position, float width, float height, ColliderEnum colliderType, int mass = DefaultMass, float restitution = DefaultRestitution, float friction = DefaultFriction)
        {
            // Position, width and height are world units, scaled by the float vector.
            PhysicsObject go = new PhysicsObject(new Rectangle(new CALRELIAVector2Int(position.x, position.z), new CALRELIAVector2Int(width, height)), mass, restitution, friction);
            AddGameObject(go);

            PhysicsObjectView goView = new PhysicsObjectView(go);
            PhysicsObjectViews.Add(goView);

            return goView;
        }

        public void AddGameObject(PhysicsObject po)
        {
            // Update moves only what is in the list, while queries see only what is in the tree,
            // so both must receive the object.
            PhysicsObjects.Add(po);
            broadPhaseCollisionDetector.Insert(po);
        }

        public void RemoveGameobject(PhysicsObject po)
        {
            // Without removal from both, the object would keep moving or keep turning up in
            // queries.
            PhysicsObjects.Remove(po);
            broadPhaseCollisionDetector.Remove(po);
        }

        /**
         * Update method to move and detect collisions.
         */
        public void Update(int fixedFramesPerSecond)
        {
            // Pairs are taken from the tree before anything moves, so this step resolves contacts
            // at the positions left by the previous step.
            OrderedSet<CollisionBroadPhase> collisions = broadPhaseCollisionDetector.GetAllCollisions();

            foreach (CollisionBroadPhase cbp in collisions)
            {
                // Pairs of an object with itself are skipped.
                if (cbp.A != cbp.B)
                {
                    CollisionResolver.ResolveCollision(cbp);
                }
            }
            // Integration runs after resolution, so velocities changed by the resolver take effect
            // in the same step.
            for (int i = 0; i < PhysicsObjects.Count; i++)
            {
                // Mass 0 marks a static object, which is never moved here; bodies at rest are also
                // skipped, which avoids a tree update.
                if (PhysicsObjects[i].MassGWN > 0 && PhysicsObjects[i].Velocity != CALRELIAVector2Int.Zero)
                {
                    // The object is taken out before its center changes and reinserted afterwards,
                    // so the tree files it under its new position.
                    broadPhaseCollisionDetector.Remove(PhysicsObjects[i]);
                    // Velocity is per second, and dividing by the step rate gives the move for one
                    // step: (600, 0) at 60 steps per second moves by (10, 0).
                    PhysicsObjects[i].Center += PhysicsObjects[i].Velocity / fixedFramesPerSecond;
                    // Friction is also per second: a stored friction of 1000 at 50 steps per
                    // second gives 20 per step. Because this is integer division, a step rate
                    // above Friction yields 0.
                    PhysicsObjects[i].Velocity = PhysicsObjects[i].Velocity.MoveTowardsZero(PhysicsObjects[i].Friction / fixedFramesPerSecond);
                    broadPhaseCollisionDetector.Insert(PhysicsObjects[i]);
                }
                // Runs for every object, static or moving, so this step's collision flag becomes
                // last step's flag and OnCollision fires only on the first step of a contact.
                PhysicsObjects[i].UpdateCollisionFrame();
            }
        }

        /**
         * Check if the gameObject collides narrow with any other object, not just broad phase. May or may not check out of bounds collision.
         */
        public bool CollidesNarrow(PhysicsObject obj)
        {
            // Broad-phase candidates from the tree are each confirmed by the narrow-phase test,
            // and the method stops at the first hit.
            List<PhysicsObject> collidingObjects = broadPhaseCollisionDetector.GetCollisions(obj);
            if (collidingObjects != null && collidingObjects.Count > 0)
            {
                CollisionBroadPhase cbp;
                CollisionNarrowPhase cnp;
                for (int i = 0; i < collidingObjects.Count; i++)
                {
                    cbp = new CollisionBroadPhase(obj, collidingObjects[i]);
                    cnp = CollisionNarrowPhase.GetNarrowCollision(cbp);
                    if (cnp != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks whether pObject collides with a rectangle shape as an area.
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public bool CollidesNarrow(Rectangle rect)
        {
            List<PhysicsObject> collidingObjects = broadPhaseCollisionDetector.GetCollisions(rect);
            if (collidingObjects != null && collidingObjects.Count > 0)
            {
                CollisionBroadPhase cbp;
                CollisionNarrowPhase cnp;
                // The rectangle is wrapped in a temporary object with mass 1 and zero restitution
                // and friction so it can form a pair; it is never added to the list or the tree.
                PhysicsObject po = new PhysicsObject(rect, 1, 0, 0);
                for (int i = 0; i < collidingObjects.Count; i++)
                {
                    cbp = new CollisionBroadPhase(po, collidingObjects[i]);
                    cnp = CollisionNarrowPhase.GetNarrowCollision(cbp);
                    if (cnp != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /**
         * Checks if an gameObject collides broad phase with any other object
         */
        public bool CollidesBroad(PhysicsObject obj)
        {
            // A null or empty candidate list counts as no collision.
            List<PhysicsObject> collidingObjects = broadPhaseCollisionDetector.GetCollisions(obj);
            if (collidingObjects != null && collidingObjects.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks for broad collision with a certain area.
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public bool CollidesBroad(Rectangle rect)
        {
            List<PhysicsObject> collidingObjects = broadPhaseCollisionDetector.GetCollisions(rect);
            if (collidingObjects != null && collidingObjects.Count > 0)
            {
                return true;
            }
            return false;
        }

        /**
         * Returns list of all gameobjects that collide with the specified area in the broad phase.
         */
        public List<PhysicsObject> GetCollisionsBroad(Rectangle rect)
        {
            // Returns the tree's candidate list as it is, with no narrow-phase check.
            return broadPhaseCollisionDetector.GetCollisions(rect);
        }

        public List<PhysicsObject> GetCollisionsBroad(PhysicsObject obj)
        {
            return broadPhaseCollisionDetector.GetCollisions(obj);
        }

        public List<PhysicsObject> GetCollisionsNarrow(Rectangle rect)
        {
            // Keeps only candidates that pass the narrow-phase test, in the order the tree
            // returned them; the result is empty when none pass.
            List<PhysicsObject> collidingObjects = broadPhaseCollisionDetector.GetCollisions(rect);
            List<PhysicsObject> result = new List<PhysicsObject>(collidingObjects.Count);
            if (collidingObjects != null && collidingObjects.Count > 0)
            {
                CollisionBroadPhase cbp;
                CollisionNarrowPhase cnp;
                PhysicsObject po = new PhysicsObject(rect, 1, 0, 0);
                for (int i = 0; i < collidingObjects.Count; i++)
                {
                    cbp = new CollisionBroadPhase(po, collidingObjects[i]);
                    cnp = CollisionNarrowPhase.GetNarrowCollision(cbp);
                    if (cnp != null)
                    {
                        result.Add(collidingObjects[i]);
                    }
                }
            }
            return result;
        }

        public List<PhysicsObject> GetCollisionsNarrow(PhysicsObject obj)
        {
            // Same filtering as the rectangle version, with obj itself as the first member of each
            // pair.
            List<PhysicsObject> collidingObjects = broadPhaseCollisionDetector.GetCollisions(obj);
            List<PhysicsObject> result = new List<PhysicsObject>(collidingObjects.Count);
            if (collidingObjects != null && collidingObjects.Count > 0)
            {
                CollisionBroadPhase cbp;
                CollisionNarrowPhase cnp;
                for (int i = 0; i < collidingObjects.Count; i++)
                {
                    cbp = new CollisionBroadPhase(obj, collidingObjects[i]);
                    cnp = CollisionNarrowPhase.GetNarrowCollision(cbp);
                    if (cnp != null)
                    {
                        result.Add(collidingObjects[i]);
                    }
                }
            }
            return result;
        }
    }
}
