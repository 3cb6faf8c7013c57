/*
 * A block that the ball can hit. Its Appear coroutine grows the block from zero to its scene scale
 * over blockAppearTime, keeping its collider off until the growth ends.
 */
using MiniGames.Breakout;
using System.Collections;
using UnityEngine;

namespace MiniGames.Breakout
{
    public class BreakoutBlock : BreakoutCollidableObject
    {
        public BoxCollider2D myCol;
        public MeshRenderer myRenderer;
        public MeshRenderer highlightRenderer;
        public MeshRenderer gemHighlightRenderer;

        public AnimationCurve blockAppearCurve;
        public float blockAppearTime = 0.5f;

        public GameObject[] cracks;

        internal IEnumerator Appear()
        {
            myCol.enabled = false;
            Vector2 startSize = Vector2.zero;
            Vector2 endSize = transform.localScale;
            for (float i = 0; i < 1f; i += Time.deltaTime / blockAppearTime)
            {
                // The curve is sampled at 1 - i, so a curve value of 1 gives zero scale and a
                // value of 0 gives full size.
                transform.localScale = Vector2.Lerp(endSize, startSize, blockAppearCurve.Evaluate(Mathf.Clamp01(1f - i)));
                yield return null;
            }
            myCol.enabled = true;
        }
    }
}
