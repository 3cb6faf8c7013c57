/*
 * Blends the fog settings and a sky material colour between a good mood and a bad mood over time.
 * ChangeMood picks the direction and duration, and it keeps the current look when a running blend
 * is interrupted. Update advances a timer and applies the interpolated values each frame.
 * ResetMood snaps straight back to the good mood.
 */
using System;
using UnityEngine;

namespace MiniGames.PhantomRunner
{
    public class MoodChanger : MonoBehaviour
    {
        [Serializable]
        public class MoodSet
        {
            public Color fogColor;
            public float fogDensity;
            public float fogLinearStart;
            public float fogLinearEnd;
            public Color skyColor;
        }

        public MoodSet goodMood;
        public MoodSet badMood;
        public Renderer skyRenderer;

        [Header ("Testing")]
        public bool manualOverride;
        [Range (0f, 1f)]
        public float overrideBlend;

        private MoodSet _moodFrom;
        private MoodSet _moodTo;

        /// <summary>
        /// A value of zero or below means no blend is running. Update only advances the timer while
        /// this is positive.
        /// </summary>
        private float _duration = -1f;
        private float _timer;
		
        private bool  _changingToBad;

        public void ChangeMood (float inDuration, bool inChangeToBad)
        {
            if (_duration > 0f)
            {
                // Use current timer and mood overlay value
                float percent = _timer / _duration;
                // Reversing swaps from and to, so the timer is mirrored. For example, 1s into a 4s
                // change to bad is 25%; switching to good over 2s then starts at 1.5s, which is
                // 75% of the way from bad and gives the same look.
                if (inChangeToBad != _changingToBad)
                {
                    _timer = inDuration * (1f - percent);
                }
                else
                {
                    _timer = inDuration * percent;
                }
            }
            else
            {
                // With no blend running, the new blend starts from the full from mood of the
                // chosen direction. It first shows on the next Update, because nothing is applied
                // here.
                _timer = 0f;
            }

            _duration = inDuration;

            if (inChangeToBad)
            {
                _moodFrom = goodMood;
                _moodTo   = badMood;
            }
            else
            {
                _moodFrom = badMood;
                _moodTo   = goodMood;
            }

            _changingToBad = inChangeToBad;
        }

        public void ResetMood ()
        {
            _moodFrom      = goodMood;
            _moodTo        = badMood;
            _changingToBad = false;
            _duration      = -1f;

            // From is the good mood here, so a blend of 0 sets the good mood at once.
            BlendMoodValues (0f);
        }

        private void BlendMoodValues (float inBlend)
        {
            RenderSettings.fogColor          = Color.Lerp (_moodFrom.fogColor, _moodTo.fogColor, inBlend);
            RenderSettings.fogDensity        = Mathf.Lerp (_moodFrom.fogDensity, _moodTo.fogDensity, inBlend);
            RenderSettings.fogStartDistance  = Mathf.Lerp (_moodFrom.fogLinearStart, _moodTo.fogLinearStart, inBlend);
            RenderSettings.fogEndDistance    = Mathf.Lerp (_moodFrom.fogLinearEnd, _moodTo.fogLinearEnd, inBlend);

            if (skyRenderer)
            {
                // Renderer.material gives this renderer its own material instance, so the colour
                // change does not alter the shared asset.
                var mat = skyRenderer.material;
				
                if (mat)
                {
                    mat.SetColor ("_Color", Color.Lerp (_moodFrom.skyColor, _moodTo.skyColor, inBlend));
                }
            }
        }

        private void Update ()
        {
            if (_duration > 0f)
            {
                // Update blend duration timer
                _timer += Time.deltaTime;
                // Clamped so that the last frame, whose timer may pass the duration, lands exactly
                // on the target mood before the blend stops.
                float percent = Mathf.Clamp01 (_timer / _duration);

                BlendMoodValues (percent);

                if (_timer >= _duration)
                {
                    _duration = -1f;
                }
            }
        }
    }
}
