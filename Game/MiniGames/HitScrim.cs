/*
 * Flashes the scrim materials on each Hit. Start caches one material per scrim from its first
 * child Renderer. Hit tweens each material's alpha from intensity back to its current value over
 * hitDuration.
 */
using DG.Tweening;
using UnityEngine;

namespace MiniGames
{
    public class HitScrim : MonoBehaviour
    {
        public float hitDuration;
        [Range(0.0f, 1.0f)]
        public float intensity;
        public GameObject[] scrims;

        private System.Collections.Generic.List<Material> scrimMats;

        // Use this for initialization
        void Start()
        {
            scrimMats = new System.Collections.Generic.List<Material>();
            foreach(var scrim in scrims)
            {
                var scrimRen = scrim.GetComponentInChildren<Renderer>();
                if (scrimRen)
                    scrimMats.Add(scrimRen.material);
            }
        }

        public void Hit()
        {
            foreach(var mat in scrimMats)
            {
                // Passing true completes any running fade first, so quick repeated hits restart
                // from the settled alpha.
                mat.DOKill(true);
                mat.DOFade(intensity, hitDuration).From().SetEase(Ease.InSine);
            }
        }
    }
}
