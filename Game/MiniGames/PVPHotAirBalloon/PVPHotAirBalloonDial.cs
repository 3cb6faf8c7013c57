/*
 * Rotates its transform about Z in step with a blow-up's Progress, from _startRot at empty to
 * _endRot at full, while that blow-up is enabled; with the defaults, a Progress of 0.5 gives 0
 * degrees.
 */
using UnityEngine;

namespace MiniGames.PVPHotAirBalloon
{
public class PVPHotAirBalloonDial : MonoBehaviour {

    [SerializeField] PVPHotAirBalloonBlowUp _blowUp;
    [SerializeField] float _startRot = -135;
    [SerializeField] float _endRot = 135;

    void Update()
    {
        if(_blowUp != null && _blowUp.enabled)
        {
            transform.localRotation = Quaternion.Euler( 0, 0, Mathf.Lerp( _startRot, _endRot, _blowUp.Progress ) );
        }
    }
}
}
