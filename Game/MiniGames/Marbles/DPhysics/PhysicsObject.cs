using MiniGames.Marbles.DPhysics.Numeric;
using System;
using UnityEngine;

namespace MiniGames.Marbles.DPhysics
{
    public class PhysicsObject : IHasBounds, IComparable<PhysicsObject>
    {
        // Basic Values for movement, physics, and object information. When resolving collisions 
        // and moving objects, minimize usage of the unity types, and instead use the CALRELIA one
        #region Movement and Physics
        private CALRELIAVector2Int center;
        private int massGWN, inverseMassGWN;
        public bool isSolid = true;
        #endregion
        public Action<PhysicsObject> OnCollision;

        private bool _collisionLastFrame;
        private bool _collisionThisFrame;

        /**
         * Global constructor to be used for any gameobjects in the physics system.
         * @param initialCenterGWN The Position that the object will initially start at.
         * @param mass The corresponding value to represent the mass of the object.
         * 0 is used for a static object.
         * @param restitution The value that corresponds to the degree of elasticity of a
         * gameobject. The value needs to be scaled and limited between 0.0 and 1.0 where
         * 0.0 is no elasticity and 1.0 being fully elastic (just keeps complete velocity
         * back after bounce)
         */
        public PhysicsObject(CALRELIAVector2Int initialCenterGWN, int radiousGWN, ColliderEnum colliderType, int mass, float restitution, float friction)
        {
            // Bounds is always a square of side 2 × radius around the center, whatever the
            // collider shape.
            Bounds = new Rectangle(initialCenterGWN, new CALRELIAVector2Int(radiousGWN * 2, radiousGWN * 2));
            switch (colliderType)
            {
                case ColliderEnum.Circle:
                    Collider = new Circle(initialCenterGWN, radiousGWN);
                    break;
                case ColliderEnum.Rectangle:
                    Collider = new Rectangle(initialCenterGWN, new CALRELIAVector2Int(radiousGWN * 2, radiousGWN * 2));
                    break;
            }
            ColliderType = colliderType;
            Radius = radiousGWN;
            Center = initialCenterGWN;
            Velocity = new CALRELIAVector2Int(0, 0);
            // Restitution and friction are stored as integers times 100: 0.8 becomes 80, and
            // friction 10 becomes 1000.
            RestitutionGWN = (int)(restitution * 100);
            MassGWN = mass;
            Friction = (int)(friction * 100);
        }

        /// <summary>
        /// Constructs a new area objects, area objects have mass and velocity, which allows them to collide with other objects.
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="mass"></param>
        /// <param name="restitution"></param>
        /// <param name="friction"></param>
        public PhysicsObject(Rectangle rect, int mass, float restitution, float friction)
        {
            Bounds = rect;
            Collider = rect;
            Center = rect.Center;
            Velocity = new CALRELIAVector2Int(0, 0);
            RestitutionGWN = (int)(restitution * 100);
            MassGWN = mass;
            Friction = (int)(friction * 100);
        }

        public CALRELIAVector2Int Velocity { get; set; }


        /// <summary>
        /// Setting Center also moves Bounds and Collider, so all three always share one center.
        /// </summary>
        public CALRELIAVector2Int Center
        {
            get => center; set
            {
                center = value;
                Bounds.Center = value;
                Collider.Center = value;
            }
        }
        internal ColliderEnum ColliderType { get; set; }
        internal ICollider Collider { get; set; }

        /// <summary>
        /// Only circle colliders take the new radius; rectangle colliders keep their size.
        /// </summary>
        public void SetColliderRadius(int inRadius)
        {
            if (this.ColliderType == ColliderEnum.Circle)
            {
                ((Circle)this.Collider).Radious = inRadius;
            }
        }
        public int Radius { get; set; }


        #region Collision Detection

        public Rectangle Bounds { get; private set; }

        /**
         * Getter and Setter methods for restitution, mass, and inverse mass.
         */
        internal int RestitutionGWN { get; set; }
        internal int MassGWN
        {
            get
            {
                return massGWN;
            }
            set
            {
                massGWN = value;
                if (value == 0)
                {
                    inverseMassGWN = 0;
                }
                else
                {
                    // Integer inverse mass scaled by 100: mass 1 gives 100, mass 3 gives 33, and
                    // any mass over 100 gives 0, the same as a static object.
                    inverseMassGWN = 100 / value;
                }
            }
        }

        internal int InverseMassGWN { get => inverseMassGWN; }

        public int Friction { get; private set; }

        /// <summary>
        /// Orders by center first and radius second, so two objects with the same center and radius
        /// compare as equal.
        /// </summary>
        public int CompareTo(PhysicsObject other)
        {
            if (other == null)
            {
                return 1;
            }
            int centerCompareTo = Center.CompareTo(other.Center);
            if (centerCompareTo == 0)
            {
                return Radius.CompareTo(other.Radius);
            }
            return centerCompareTo;
        }
        #endregion

        #region Externally attached
        private object attached;

        /// <summary>
        /// Attach any T that is a class
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        public void Attach<T>(T t) where T : class
        {

            // Only one object can be attached at a time; a new one replaces the old.
            attached = t;
        }

        /// <summary>
        /// Get any attachment of type T, if attachment is of type T, else returns null.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetAttached<T>() where T : class
        {
            return attached as T;
        }

        public void UpdateCollisionFrame()
        {
            _collisionLastFrame = _collisionThisFrame;
            _collisionThisFrame = false;
        }

        /// <summary>
        /// OnCollision fires only on the first step of contact; it stays silent while contact goes
        /// on from the last step.
        /// </summary>
        public void SendCollisionEvent(PhysicsObject pObject)
        {
            _collisionThisFrame = true;
            if (!_collisionLastFrame && OnCollision != null)
            {
                OnCollision(pObject);
            }
        }

        #endregion
    }
}
