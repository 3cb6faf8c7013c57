/*
 * Moves the object upward at a speed set by a swipe, which then decays linearly to zero. A local
 * instance takes upward swipes from the gesture trail and reports each one to the game manager. A
 * remote instance takes the speeds from the opponent's swipe messages.
 */
using UnityEngine;

namespace MiniGames.PVPHotAirBalloon
{
public class PVPHotAirBalloonFloatUp : MonoBehaviour {

    float _speed;

    [SerializeField] bool _isLocal = false;
    [SerializeField] float _deaccelerationRate = 5;
    [SerializeField] float _speedFactor = 0.5f;

    void OnEnable()
    {
        if ( _isLocal )
        {
            PVPHotAirBalloonGameManager.instance.GestureTrail.OnSwipeUp += PushUp;
        }
        else
        {
            PVPHotAirBalloonGameManager.instance.OnOpponentSwipe += PushUp;
        }
    }

    void OnDisable()
    {
        if ( _isLocal )
        {
            PVPHotAirBalloonGameManager.instance.GestureTrail.OnSwipeUp -= PushUp;
        }
        else
        {
            PVPHotAirBalloonGameManager.instance.OnOpponentSwipe -= PushUp;
        }
    }

	void Update () 
    {
        if ( _speed > 0 )
        {
            _speed -= Time.deltaTime * _deaccelerationRate;
            // Speed never goes below zero, so the object only rises and then stops. A swipe of 40
            // with factor 0.5 gives 20 units per second, which a rate of 5 brings to rest after 4
            // s.
            _speed = Mathf.Max( _speed, 0 );

            transform.Translate( new Vector3( 0, _speed * Time.deltaTime, 0 ) );
        }
	}

    void PushUp( float inSwipeSpeed )
    {
        if ( _isLocal )
        {
            PVPHotAirBalloonGameManager.instance.ReportPlayerSwipe( inSwipeSpeed );
        }
        // Each swipe replaces the current speed rather than adding to it.
        _speed = inSwipeSpeed * _speedFactor;
    }
}
}
