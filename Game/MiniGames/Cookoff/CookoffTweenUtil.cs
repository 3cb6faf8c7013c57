/*
 * Plays a quick pop on a transform: it cancels running tweens, resets the scale to one, then grows
 * to 1.2 and back.
 */
using UnityEngine;
using DG.Tweening;

namespace MiniGames.Cookoff
{
    public static class CookoffTweenUtil
    {
        public static void DoScaleTween(Transform inTransform)
        {
            inTransform.DOKill();

            inTransform.localScale = Vector3.one;
            inTransform.DOScale(1.2f, 0.125f).SetLoops(2, LoopType.Yoyo);
        }
    }
}
