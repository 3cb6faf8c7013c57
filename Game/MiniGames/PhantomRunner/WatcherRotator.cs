/*
 * Sweeps this object's yaw and a beam object's roll on a repeating cycle of rotateTime seconds,
 * with animCurve shaping both angles.
 */
using UnityEngine;

namespace MiniGames.PhantomRunner
{
    public class WatcherRotator : MonoBehaviour
    {
        public float rotateTime = 0;
        public float endAngle = -180;
        public bool startRandomRotation = true;
        public AnimationCurve animCurve;

        public float startAngle;

        public GameObject beam = null;
        public float beamStartAngle;
        public float beamEndAngle;

        private float _timer = 0;

        void OnEnable()
        {
            _timer = 0;
            if (startRandomRotation)
            {
                // A random starting phase means rotators enabled together do not move in step.
                _timer = Random.Range(0.0f, rotateTime);
            }
        }

        void Update()
        {
            if(rotateTime > 0)
            {
                _timer += Time.deltaTime;
                // Time wraps into the cycle, so rotateTime 4 and timer 5 give 0.25. A rotateTime
                // of zero leaves the rotation untouched; otherwise beam must be assigned.
                float normTime = Mathf.Repeat(_timer, rotateTime) / rotateTime;
                float normValue = animCurve.Evaluate(normTime);
                float newAngle = Mathf.Lerp(startAngle, endAngle, normValue);

                this.transform.rotation = Quaternion.Euler(new Vector3(0, newAngle, 0));


                float newBeamAngle = Mathf.Lerp(beamStartAngle, beamEndAngle, normValue);

                beam.transform.rotation = Quaternion.Euler(new Vector3(0, 0, newBeamAngle));
            }
            
                
        }
    }
}
