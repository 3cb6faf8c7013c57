using UnityEngine;

/// <summary>
/// Keeps the camera at its starting offset from the target, moving at most _followSpeed units per
/// second so it lags rather than snaps.
/// </summary>
public class PVPHotAirBalloonCameraFollow : MonoBehaviour {

    [SerializeField] Transform _target;
    [SerializeField] float _followSpeed;

    Vector3 _offset;

	// Use this for initialization
	void Start () 
    {
        // The offset is taken once in Start, so later changes to either position before play are
        // not re-measured.
        _offset = this.transform.position - _target.position;
	}
	
	// Update is called once per frame
	void Update () 
    {
        this.transform.position = Vector3.MoveTowards( this.transform.position, _target.position + _offset, _followSpeed * Time.deltaTime );
	}
}
