/*
 * Reusable breakable wall. Enabling it restores the intact state: collider on, break effect hidden
 * and default animation playing. Breaking it, whether through OnWallPressed or a player hit,
 * switches off the collider, shows the effect, plays the explosion clip and sound, and sets
 * wallBroken.
 */
using UnityEngine;

namespace MiniGames.PhantomRunner
{
    public class PhantomWall : MonoBehaviour
    {
        public GameObject wallBreakFX;
        public Animation anim;
        public bool wallBroken;

        public float wallHeight = 1.0f;

        /*================================================
        ================================================*/
        void OnEnable()
        {
            // Clears any broken state left over from an earlier activation before the wall is seen
            // again.
            wallBroken = false;

            if (GetComponent<Collider>())
            {
                GetComponent<Collider>().enabled = true;
            }

            if (wallBreakFX)
            {
                wallBreakFX.SetActive(false);
            }

            if (anim)
            {
                anim.Play();
            }
        }

        /*================================================
        ================================================*/
        public void OnWallPressed()
        {
            if (GetComponent<Collider>())
            {
                // Turning off the collider keeps a broken wall from registering further hits.
                GetComponent<Collider>().enabled = false;
            }

            if (wallBreakFX)
            {
                wallBreakFX.SetActive(true);
            }

            if (anim)
            {
                anim.Play("Phantom_Wall_Explosion");
            }

            PhantomRunAudio.PlayPhantomWallBreak();
            wallBroken = true;
        }

        /*================================================
        ================================================*/
        public void HitByPlayer()
        {
            // A player collision breaks the wall the same way a press does.
            OnWallPressed();
        }
    }
}
