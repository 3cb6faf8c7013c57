/*
 * Sets Physics.gravity each frame to a straight-down vector scaled by gravityMagnitude, and holds
 * accelerometer helpers. GetFilteredAcceleration smooths Input.acceleration, SetCalibrateDirection
 * stores that smoothed reading as a reference, and GetCalibratedAcceleration rotates the smoothed
 * reading so the reference maps onto Vector3.back.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast
{
    public class GravityController : MonoBehaviour
    {
        public Camera gameCamera;

        public float maxAccelerometerTilt = 0.4f;
        public float maxAngle = 30.0f;
        public float gravityRotateSpeed = 360.0f;

        public float gravityMagnitude;
        public bool useAccelerometerInEditor = false;

        Vector3 _gravity;
        Vector3 _lowPassAcceleration;
        Vector3 _calibratedDirection;


        // Use this for initialization
        void Start()
        {
            _lowPassAcceleration = Input.acceleration;
            // Starting at Vector3.back makes the calibration rotation the identity until
            // SetCalibrateDirection runs.
            _calibratedDirection = Vector3.back;
        }

        // Update is called once per frame
        void Update()
        {
            Physics.gravity = Vector3.down * gravityMagnitude;
        }
        
        Vector3 GetCalibratedAcceleration()
        {
            Quaternion rotationQuat = Quaternion.Inverse(Quaternion.FromToRotation(Vector3.back, _calibratedDirection));
            
            return rotationQuat * GetFilteredAcceleration();
        }

        Vector3 GetFilteredAcceleration()
        {
    
            float fps = 60.0f;
            float accelerometerUpdateFrequency = 1.0f / fps;
            float lowPassKernelWidthInSeconds = 0.25f;
            // The factor is (1/60)/0.25 ≈ 0.067, so each call moves the stored value about 6.7%
            // toward the raw reading; every call advances the filter, so calling it more than once
            // a frame smooths faster.
            float lowPassFilterFactor = accelerometerUpdateFrequency / lowPassKernelWidthInSeconds;
            _lowPassAcceleration = Vector3.Lerp(_lowPassAcceleration, GetRawAcceleration(), lowPassFilterFactor);
            
            return _lowPassAcceleration;
        }
        
        Vector3 GetRawAcceleration()
        {
            return Input.acceleration;
        }

        public void SetCalibrateDirection()
        {
            _calibratedDirection = GetFilteredAcceleration();
        }
    }
}
