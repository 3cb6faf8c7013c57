/*
 * Plays a randomly chosen clip from animClips, waits for that clip's length and then picks again,
 * repeating without end. Each cycle starts a fresh coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.LongShot
{
    public class LongShotRandomAnim : MiniGameObject
    {
        public Animation objectAnim;

        public AnimationClip[] animClips;

        // Use this for initialization
        void Start()
        {
            StartCoroutine(PlayLoopAnim());
        }

        IEnumerator PlayLoopAnim()
        {
            // The integer Random.Range excludes its upper bound, so any index can be chosen.
            // Rewinding the state lets a repeated pick of the same clip start from its beginning.
            int animRandomizer = Random.Range(0, animClips.Length);
            objectAnim[animClips[animRandomizer].name].time = 0;
            objectAnim.clip = animClips[animRandomizer];
            objectAnim.Stop();
            objectAnim.Play();

            yield return new WaitForSeconds(objectAnim.clip.length);
            StartCoroutine(PlayLoopAnim());
        }
    }
}
