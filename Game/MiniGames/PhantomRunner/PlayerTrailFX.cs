/*
 * Runs one of three ground-surface particle trails under this object at a time. DoTrailFX does
 * nothing if the requested trail is already running. Otherwise it detaches and stops the current
 * trail, which lets its remaining particles play out in world space, and then reattaches the
 * requested system at this object's origin and restarts it. Passing None just stops the current
 * trail.
 */
using UnityEngine;

namespace MiniGames.PhantomRunner
{
    public class PlayerTrailFX : MonoBehaviour
    {
        public enum TrailFXType
        {
            None = 0,
            Dirt,
            Water,
            Sludge,
        }

        public ParticleSystem dirtTrailFX;
        public ParticleSystem waterTrailFX;
        public ParticleSystem sludgeTrailFX;

        /// <summary>
        /// The trail attached and playing right now, or null.
        /// </summary>
        ParticleSystem _currentTrailFX;

        // Use this for initialization
        void Start()
        {
            dirtTrailFX.Stop();
            waterTrailFX.Stop();
            sludgeTrailFX.Stop();
        }

        /*================================================
        ================================================*/
        public void DoTrailFX(TrailFXType inTrailType)
        {
            ParticleSystem aFX = null;

            if (inTrailType == TrailFXType.Dirt)
            {
                aFX = dirtTrailFX;
            }
            else if (inTrailType == TrailFXType.Water)
            {
                aFX = waterTrailFX;
            }
            else if (inTrailType == TrailFXType.Sludge)
            {
                aFX = sludgeTrailFX;
            }

            // This also makes None a no-op when no trail is running.
            if (aFX == _currentTrailFX)
            {
                return;
            }

            if (_currentTrailFX != null)
            {
                StopTrailFX();
            }

            if (aFX == null)
            {
                return;
            }

            // A trail detached by an earlier StopTrailFX is re-parented here and moved back to
            // this object's origin.
            aFX.gameObject.transform.parent = this.transform;
            aFX.gameObject.transform.localPosition = Vector3.zero;

            // Toggling the object off and on resets the particle system before Play.
            aFX.gameObject.SetActive(false);
            aFX.gameObject.SetActive(true);

            aFX.Play();

            _currentTrailFX = aFX;
        }

        /*================================================
        ================================================*/
        public void StopTrailFX()
        {
            // Unparent, let it die on its own terms
            if (_currentTrailFX != null)
            {
                // Detaching first lets the emitted particles stay where they are instead of
                // following the player.
                _currentTrailFX.gameObject.transform.parent = null;
                _currentTrailFX.Stop();
                _currentTrailFX = null;
            }
        }
    }
}
