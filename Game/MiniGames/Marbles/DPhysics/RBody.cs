/*
 * Unity component that owns one engine body. Init builds the body through the engine from the
 * inspector fields, and after that the engine's center is copied to the transform every frame, so
 * the engine, not the transform, decides the position. Every member except Update and OnDrawGizmos
 * reads the body directly and needs Init to have run first.
 */
using UnityEngine;
using MiniGames.Marbles.DPhysics.Numeric;
using System;

namespace MiniGames.Marbles.DPhysics
{
    public class RBody : MonoBehaviour
    {
        [Range(0f, 1f)]
        public float bounciness = PhysicsEngine.DefaultRestitution;
        public float friction = PhysicsEngine.DefaultFriction;
        public int mass;

        public ColliderEnum colliderType;
        public float radius;
        public float width;
        public float height;
        PhysicsObjectView _pObject;
        PhysicsEngine _pEngine;

        public PhysicsObject PGameObject => _pObject.gameObject;
        public CALRELIAVector2Int Position => _pObject.gameObject.Center;
        public Action<PhysicsObject> OnCollision {
            get => _pObject.gameObject.OnCollision;
            set => _pObject.gameObject.OnCollision = value;
        }

        public void Init(PhysicsEngine engine)
        {
            _pEngine = engine;
            // Circle uses radius; every other collider type goes to the width-and-height rectangle
            // overload.
            if (colliderType == ColliderEnum.Circle)
            {
                _pObject = _pEngine.CreateGameObjectView(transform.position, radius, colliderType, mass, bounciness, friction);
            }
            else
            {
                _pObject = _pEngine.CreateGameObjectView(transform.position, width, height, colliderType, mass, bounciness, friction);
            }
        }

        public void SetPosition(int x, int y)
        {
            // Writes raw engine units with no scaling.
            _pObject.gameObject.Center = new CALRELIAVector2Int(x, y);
        }

        public void SetPosition(float x, float y)
        {
            // World coordinates, scaled to engine units by GameWorldScale.
            _pObject.gameObject.Center = new CALRELIAVector2Int(x, y);
        }

        public int DistFromCenter()
        {
            // Length of the center vector, which is the distance from the engine origin in engine
            // units.
            return _pObject.gameObject.Center.Length;
        }
        public void SetVelocity(int x, int y)
        {
            _pObject.gameObject.Velocity = new CALRELIAVector2Int(x, y);
        }

        public void SetVelocity(float x, float y)
        {
            _pObject.gameObject.Velocity = new CALRELIAVector2Int(x, y);
        }

        public bool IsMoving()
        {
            return _pObject.gameObject.Velocity.Length != 0;
        }

        public void SetRadius(float inRadius)
        {
            // The radius is scaled to engine units, and only circle colliders are resized by
            // SetColliderRadius.
            _pObject.gameObject.Radius = (int)(inRadius * PhysicsEngine.GameWorldScale);
            _pObject.gameObject.SetColliderRadius(_pObject.gameObject.Radius);
        }

        public void SetSolid(bool inIsSolid)
        {
            _pObject.gameObject.isSolid = inIsSolid;
        }

        //Getting rid of physicsobjects
        public void RemoveFromEngine()
        {
            _pEngine.RemoveGameobject(_pObject.gameObject);
        }

        private void Update()
        {
            // Before Init there is no body, so the transform is left as it is.
            if (_pObject != null)
            {
                transform.position = _pObject.gameObject.Center.ToRealWorld();
            }
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            if (colliderType == ColliderEnum.Circle)
            {
                Gizmos.DrawWireSphere(transform.position, radius);
            }
            else
            {
                // Drawn flat in the ground plane with zero height, matching the engine's x/z
                // mapping.
                Gizmos.DrawWireCube(transform.position, new Vector3(width, 0, height));
            }
        }
    }
}
