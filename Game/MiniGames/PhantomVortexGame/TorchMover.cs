/*
 * Each frame casts a ray from the main camera through the mouse, up to 50 units against
 * collisionLayer, and steps toward the hit at moveSpeed per second.
 */
using UnityEngine;

namespace MiniGames.PhantomVortexGame
{
    public class TorchMover : MonoBehaviour
    {
        public float moveSpeed = 0.2f;
        public LayerMask collisionLayer;

        void Update()
        {
            RaycastHit groundHit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out groundHit, 50.0f, collisionLayer.value))
            {
                transform.position = Vector3.MoveTowards(transform.position, groundHit.point, moveSpeed * Time.deltaTime);
            }
        }
    }
}
