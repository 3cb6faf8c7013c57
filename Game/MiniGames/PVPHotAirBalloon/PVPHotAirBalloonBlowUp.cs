/*
 * Inflates an object by driving a uniform scale from zero toward a target scale, using a speed
 * that pumps raise and a constant deceleration lowers. A local instance pumps on the gesture
 * trail's taps and reports the scale and speed of each pump to the game manager. A remote instance
 * takes scale and speed from the opponent's pump messages and keeps simulating from those values
 * between messages. Update turns speed into scale each frame and calls Complete on every frame the
 * scale sits at the target. Both subscriptions need the game manager singleton to exist whenever
 * the component is enabled or disabled.
 */
using UnityEngine;


namespace MiniGames.PVPHotAirBalloon
{
	public class PVPHotAirBalloonBlowUp : MonoBehaviour 
	{
		//Declarations
        [SerializeField] Transform _objectToScale;
        [SerializeField] float _targetScale;
		public System.Action OnBlownUp;
        public System.Action OnPump;

        [SerializeField] bool _isLocal = true;

		[SerializeField] float _deaccelerationRate = 5.0f;
		[SerializeField] float _deltaSpeedPerPump = 0.5f;
		[SerializeField] Vector2 _speedRange = new Vector2( -0.25f, 0.2f );

        /// <summary>
        /// Maps the scale onto 0..1; with a target of 2, a scale of 0.5 gives 0.25.
        /// </summary>
        public float Progress { get { return Mathf.InverseLerp( 0.0f, _targetScale, _scale ); } }
        float _speed;
        float _scale;

        void OnEnable()
        {
            _scale = 0.0f;
            _speed = 0.0f;
            _objectToScale.localScale = Vector3.zero;

            if ( _isLocal )
            {
                PVPHotAirBalloonGameManager.instance.GestureTrail.OnTap += Pump;
            }
            else
            {
                PVPHotAirBalloonGameManager.instance.OnOpponentPump += PumpFromServer;
            }
        }

        void OnDisable()
        {
            if ( _isLocal )
            {
                PVPHotAirBalloonGameManager.instance.GestureTrail.OnTap -= Pump;
            }
            else
            {
                PVPHotAirBalloonGameManager.instance.OnOpponentPump -= PumpFromServer;
            }
        }

        void Update()
        {
            // Deceleration pulls speed down all the time, so without pumps the object shrinks.
            // With a rate of 5 and a 0.1 s frame, speed drops by 0.5 and is then clamped to the
            // default lower bound of -0.25.
            _speed -= Time.deltaTime * _deaccelerationRate;
            _speed = Mathf.Clamp( _speed, _speedRange.x, _speedRange.y );

            _scale += _speed * Time.deltaTime;
            _scale = Mathf.Clamp( _scale, 0.0f, _targetScale );

            _objectToScale.localScale = Vector3.one * _scale;

            // Exact equality holds because Clamp returns the bound itself whenever the scale
            // overshoots it.
            if ( _scale == _targetScale )
            {
                Complete();
            }
            else if ( _scale == 0.0f )
            {
                // Zeroing speed at an empty scale makes the next pump start from 0 instead of
                // fighting a negative speed.
                _speed = 0.0f;
            }
        }

        void Pump()
        {
            // A pump while shrinking gets twice the boost. With the defaults, -0.25 + 1.0 = 0.75,
            // which is clamped to 0.2.
            _speed += (_speed < 0 ? _deltaSpeedPerPump * 2f : _deltaSpeedPerPump);
            _speed = Mathf.Clamp( _speed, _speedRange.x, _speedRange.y );

            // Reported after clamping, so the opponent's remote instance receives the same values
            // this instance keeps simulating with.
            PVPHotAirBalloonGameManager.instance.ReportPlayerPump( _scale, _speed );

            if ( OnPump != null )
                OnPump();
        }

        void PumpFromServer( float inScale, float inSpeed )
        {
            // A message holding NaN is dropped, so the scale and speed keep their last values.
            if ( float.IsNaN( inScale ) || float.IsNaN( inSpeed ) )
                return;

            // The opponent's reported state replaces the simulated one, and Update carries on from
            // it until the next message arrives.
            _scale = Mathf.Clamp( inScale, 0.0f, _targetScale );
            _speed = Mathf.Clamp( inSpeed, _speedRange.x, _speedRange.y );

            if ( OnPump != null )
                OnPump();
        }

        void Complete()
        {
            if ( OnBlownUp != null ) 
				OnBlownUp();
        }
	}
}
