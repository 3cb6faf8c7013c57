/*
 * Registers this object with a physics engine, reusing the assigned RBody, else one already on the
 * object, else a newly added one.
 */
using MiniGames.Marbles.DPhysics;
using UnityEngine;

namespace MiniGames.Marbles
{
    public class MarblesObstacle : MonoBehaviour
    {
        public RBody rBody = null;

        public void Init(PhysicsEngine engine)
        {
            if (rBody == null)
            {
                rBody = GetComponent<RBody>();
                if (rBody == null)
                {
                    rBody = gameObject.AddComponent<RBody>();
                }
            }
            rBody.Init(engine);
        }
    }
}
