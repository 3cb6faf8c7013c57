/*
 * Adds and removes callbacks on a tween's event delegates with += and -=, so several handlers can
 * share one event instead of one assignment overwriting another. Each method is a generic
 * extension that checks the tween is non-null and active, edits one delegate field, and returns
 * the same tween typed as the caller's T so calls can be chained.
 */
using DG.Tweening;

namespace DG.Tweening
{
    public static class ShortcutExtensionsWW
    {
        /// <summary>
        /// Example: AddOnComplete(a) followed by AddOnComplete(b) leaves both a and b in
        /// onComplete, invoked in that order.
        /// </summary>
        public static T AddOnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            // A null tween gives false and null is returned; an inactive tween is returned
            // untouched, so no handler is attached to a tween that is no longer active.
            if (!(t?.active ?? false)) return t;
            t.onComplete += action;
            return t;
        }

        public static T RemoveOnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (!(t?.active ?? false)) return t;
            // Removes the last matching instance of action; if it was added twice, one call leaves
            // one copy, and removing an action never added changes nothing.
            t.onComplete -= action;
            return t;
        }

        public static T AddOnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (!(t?.active ?? false)) return t;
            t.onStepComplete += action;
            return t;
        }

        public static T RemoveOnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (!(t?.active ?? false)) return t;
            t.onStepComplete -= action;
            return t;
        }

        public static T AddOnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (!(t?.active ?? false)) return t;
            t.onStart += action;
            return t;
        }
        public static T RemoveOnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (!(t?.active ?? false)) return t;
            t.onStart -= action;
            return t;
        }
        
        public static T AddOnRewind<T>(this T t, TweenCallback action) where T : Tween
        {
            if (!(t?.active ?? false)) return t;
            t.onRewind += action;
            return t;
        }
        
        public static T RemoveOnRewind<T>(this T t, TweenCallback action) where T : Tween
        {
            if (!(t?.active ?? false)) return t;
            t.onRewind -= action;
            return t;
        }
        
        public static T AddOnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (!(t?.active ?? false)) return t;
            t.onKill += action;
            return t;
        }
        
        public static T RemoveOnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (!(t?.active ?? false)) return t;
            t.onKill -= action;
            return t;
        }
        
        public static T AddOnPause<T>(this T t, TweenCallback action) where T : Tween
        {
            if (!(t?.active ?? false)) return t;
            t.onPause += action;
            return t;
        }
        
        public static T RemoveOnPause<T>(this T t, TweenCallback action) where T : Tween
        {
            if (!(t?.active ?? false)) return t;
            t.onPause -= action;
            return t;
        }
        
        public static T AddOnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            if (!(t?.active ?? false)) return t;
            t.onPlay += action;
            return t;
        }
        
        public static T RemoveOnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            if (!(t?.active ?? false)) return t;
            t.onPlay -= action;
            return t;
        }
        
        /// <summary>
        /// On a null or inactive tween the handler is dropped without any signal, so a caller that
        /// needs it attached must check the tween first.
        /// </summary>
        public static T AddOnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (!(t?.active ?? false)) return t;
            t.onUpdate += action;
            return t;
        }
        
        /// <summary>
        /// Pass the same delegate instance given to AddOnUpdate; a separately written lambda with
        /// an identical body is a different delegate and removes nothing.
        /// </summary>
        public static T RemoveOnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (!(t?.active ?? false)) return t;
            t.onUpdate -= action;
            return t;
        }
    }
}
