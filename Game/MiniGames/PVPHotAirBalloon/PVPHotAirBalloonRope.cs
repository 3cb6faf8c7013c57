/*
 * Treats a rope as a vertical segment in its own local space, from _ropeBottom to _ropeTop on
 * local y. CheckForCut projects the gesture trail's previous and current screen positions onto a
 * plane through the rope, facing its forward axis. It reports a cut when the pointer crossed local
 * x = 0 between those two positions, within the segment's height. Cut ends the gesture and
 * deactivates the rope; PVPHotAirBalloonCutRopes decides when each is called.
 */
using UnityEngine;

namespace MiniGames.PVPHotAirBalloon
{
public class PVPHotAirBalloonRope : MonoBehaviour {

    [SerializeField] float _ropeBottom = 0;
    [SerializeField] float _ropeTop = 5;

    [SerializeField] PVPHotAirBalloonCutRopes _cutRopes;

    PVPHotAirBalloonGestureTrail _gestureTrail;
    Plane _ropePlane;

    void Start()
    {
        _gestureTrail = PVPHotAirBalloonGameManager.instance.GestureTrail;
        // The plane is fixed at Start, so moving the rope later does not move the plane, although
        // the local-space test below uses the rope's current transform.
        _ropePlane = new Plane( transform.forward, transform.position ); 
    }

    public bool CheckForCut()
    {
        if ( _gestureTrail.ActiveGesture && gameObject.activeInHierarchy )
        {
            Vector3 lastMousePos = Vector3.zero;
            Vector3 curMousePos = Vector3.zero;

            bool gotLastWorldPos = false;
            bool gotCurWorldPos = false;

            // A cut needs both rays to hit the plane; Plane.Raycast returns false for a parallel
            // ray or a hit behind the camera.
            Ray ray = Camera.main.ScreenPointToRay( _gestureTrail.LastMousePos );
            float rayDist;
            if ( _ropePlane.Raycast( ray, out rayDist ) )
            {
                lastMousePos = ray.GetPoint( rayDist );
                gotLastWorldPos = true;
            }
            ray = Camera.main.ScreenPointToRay( Input.mousePosition );
            if ( _ropePlane.Raycast( ray, out rayDist ) )
            {
                curMousePos = ray.GetPoint( rayDist );
                gotCurWorldPos = true;
            }

            if ( gotCurWorldPos && gotLastWorldPos )
            {
                Vector3 lastLocalPos = transform.InverseTransformPoint( lastMousePos );
                Vector3 curLocalPos = transform.InverseTransformPoint( curMousePos );
                // The signs are strict, so a point exactly on x = 0 does not count. Going from x
                // -0.3 to 0.4 at y 2 counts with the default 0..5 range.
                if ( ( lastLocalPos.x < 0 && curLocalPos.x > 0 ) || ( lastLocalPos.x > 0 && curLocalPos.x < 0 ) )
                {
                    // Both endpoints must lie strictly between the bottom and the top.
                    if ( lastLocalPos.y > _ropeBottom && curLocalPos.y > _ropeBottom &&
                        lastLocalPos.y < _ropeTop && curLocalPos.y < _ropeTop )
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public void Cut()
    {
        // Ending the gesture means a single stroke cuts at most one rope.
        _gestureTrail.KillGesture();
        this.gameObject.SetActive( false );
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        // Drawn in the rope's local space, so the line shows exactly the height range CheckForCut
        // tests.
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawLine( new Vector3( 0, _ropeBottom, 0 ), new Vector3( 0, _ropeTop, 0 ) );
        Gizmos.DrawSphere( new Vector3( 0, _ropeBottom, 0 ), 0.25f );
        Gizmos.DrawSphere( new Vector3( 0, _ropeTop, 0 ), 0.25f );
    }
}
}
