/*
 * Spins an end roller so that its angular speed follows the parent belt's target speed. The angle
 * accumulates about the local X axis on top of the roller's starting rotation.
 */
using UnityEngine;

namespace MiniGames.Sorting
{
    public class ConveyorBeltEnd : MonoBehaviour
    {
        public ConveyorBelt parentBelt;

        private Rigidbody _rigidbody;
        private float _radius;
        private float _currentAngle;
        private Quaternion _initialRotation;

        private void Start()
        {
            _rigidbody = GetComponent<Rigidbody>();
            CapsuleCollider col = GetComponent<CapsuleCollider>();
            if (col)
                _radius = col.radius;
            _currentAngle = 0;
            _initialRotation = transform.rotation;
        }

        private void FixedUpdate()
        {
            // Without a CapsuleCollider the radius stays 0 and the roller never turns.
            if (_rigidbody != null && parentBelt != null && _radius > 0)
            {
                // Calculate rotation to match conveyor speed
                // Conveyor moves at m/s, roller rotates: degrees/second = (speed / circumference) * 360
                float rotationSpeed = (parentBelt.conveyorSpeed / _radius) * Mathf.Rad2Deg;
                // Angular speed in degrees per second is speed divided by radius, converted from
                // radians: speed 1 with radius 0.5 gives 2 rad/s, or about 114.6°/s. This follows
                // the target conveyorSpeed, not the belt's eased speed.
                _currentAngle += rotationSpeed * Time.deltaTime;
                _rigidbody.MoveRotation(_initialRotation * Quaternion.Euler(_currentAngle, 0, 0));
            }
        }
    }
}
