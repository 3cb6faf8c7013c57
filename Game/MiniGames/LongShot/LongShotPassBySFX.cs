/*
 * Plays the pass-by sound every time a collider tagged "Player" enters this object's trigger.
 */
using UnityEngine;

namespace MiniGames.LongShot
{
    public class LongShotPassBySFX : MiniGameObject
    {
        public override void MStart()
        {
            base.MStart();
        }

        void OnTriggerEnter2D(Collider2D inCollider)
        {
            if (inCollider.tag == "Player")
            {
                LongShotAudio.PlayPassBy();
            }
        }
    }
}
