/*
 * Counts its 2D collisions and, when an aimer is linked, reports its position on each one.
 */
using UnityEngine;

namespace MiniGames.PillBugs
{
    public class FakePillBugForAimer : MonoBehaviour
    {
        public int collisionCount;

        public PillBugsAimer aimer;

        void OnCollisionEnter2D(Collision2D inCollision)
        {
            collisionCount++;
            if (aimer)
                aimer.TrackFakePillbugUpdate(transform.position);
        }
    }
}
