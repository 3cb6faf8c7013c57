// ------------------------------------------------------------------------
// TouchHandler.cs
// ------------------------------------------------------------------------
using UnityEngine;

namespace MiniGames.ClawMachine
{
    public class TouchHandler : MonoBehaviour
    {
        public Camera cam;
        
        // Private.
        private ClawGameManager gameManager;
        private bool _gameStart;
		
        public Transform target;
        private Vector3 userInitTouchPos;
		
        bool normalize;
        float deadZone;
        Vector3 scale = Vector3.one;
        float radius = 1;
		
        Vector3 position = Vector3.zero;
		
        private void OnPress(bool inPressed)
        {
            if (inPressed)
            {
                // Remembers where the press began; each drag offsets the target from this point.
                userInitTouchPos = UICamera.lastTouchPosition;
            }
        }

        private void OnDrag(Vector2 delta)
        {
            Ray ray = cam.ScreenPointToRay(UICamera.lastTouchPosition);
            float dist = 0;
            // GetPoint(0) returns the ray's origin, so touchPos is where the ray for the current
            // touch leaves the camera.
            Vector3 touchPos = ray.GetPoint(dist);
	
            Vector3 move = touchPos - userInitTouchPos;
            if (move.x != 0 || move.y != 0)
            {
                // The offset is scaled per axis in the target's local frame, then turned back to
                // world space with depth dropped.
                move = target.InverseTransformDirection(move);
                move.Scale(scale);
                move = target.TransformDirection(move);
                move.z = 0;
            }
            target.position = userInitTouchPos + move;
		
            var p = target.position;
            p.z = 0;
            // Depth is flattened again after placement so the target stays on the z = 0 plane.
            target.position = p;
		
            float magnitude = target.localPosition.magnitude;
            if (magnitude > radius)
            {
                // Keeps the target within radius of its parent origin. With radius 1, local (3, 4,
                // 0) becomes (0.6, 0.8, 0).
                target.localPosition = Vector3.ClampMagnitude(target.localPosition, radius);
            }
		
            position = target.localPosition;
            if (normalize)
            {
                position = position / radius * Mathf.InverseLerp(radius, deadZone, 1);
            }
        }
    }
}
