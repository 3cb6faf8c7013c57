/*
 * Draws the aim line as a chain of markers, each one trajectorySpacing beyond the previous along
 * the launcher's up direction. Each step is swept with a gem-sized circle cast. Hitting a bounce
 * surface bends the velocity using factors F and R, and hitting a gem hides that marker and all
 * later ones. The object's local y scrolls each frame so the markers appear to flow. Game data is
 * read in Start.
 */
using UnityEngine;

namespace MiniGames.GemBreaker
{
    public class GemLauncherTrajectory : MonoBehaviour
    {
        public GameObject[] markers;
        public LayerMask bounceLayer;
        public LayerMask collideLayer;

        private GemBreakerData _gameData;

        void Start()
        {
            _gameData = MiniGameBase<GemBreakerGame, GemBreakerData>.data;
        }

        void Update()
        {
            Vector3 localPos = transform.localPosition;
            // y cycles through 0.625 to 0.625 + spacing; e.g. with speed 2, spacing 0.5 and time
            // 1.25, Repeat(2.5, 1) is 0.5, so y is 0.875.
            localPos.y = 0.625f + Mathf.Repeat(Time.time * _gameData.trajectoryAnimSpeed, 1) * _gameData.trajectorySpacing;
            transform.localPosition = localPos;

            UpdateTrajectory();
        }


        void UpdateTrajectory()
        {
            Vector2 velocity = transform.up * _gameData.launchSpeed;
            // Once set, every remaining marker is hidden.
            bool visibilityFlag = false;

            for (int i = 0; i < markers.Length; ++i)
            {
                if (visibilityFlag) {
                    markers[i].SetActive(false);
                    continue;
                }
                
                markers[i].SetActive(true);

                float timeToSpacing = 0.0f;
                // Marker 0 stays at 0 and sits at the origin. Later markers step by velocity ×
                // spacing/|velocity|, a length of exactly spacing, even after a bounce changes the
                // speed.
                if (i > 0 && velocity.sqrMagnitude != 0) {
                    timeToSpacing = _gameData.trajectorySpacing / velocity.magnitude;
                }

                // Each step starts at the previous marker, so bends carry forward.
                Vector2 startPosition = (i == 0) ? transform.position : markers[i-1].transform.position;

                int traceMask = bounceLayer.value;
                // Markers 0 and 1 trace only bounceLayer, so collideLayer objects near the
                // launcher are skipped for the first two steps.
                if (i > 1) {
                    traceMask |= collideLayer.value;
                }

                float projectedGemRadius = 0.48f;

                RaycastHit2D hit = Physics2D.CircleCast(startPosition, projectedGemRadius, velocity, _gameData.trajectorySpacing, traceMask );
                if (hit)
                {
                    // Builds a one-layer mask from the hit collider's layer name, to test it
                    // against collideLayer and bounceLayer.
                    int hitMask = LayerMask.GetMask( LayerMask.LayerToName(hit.collider.gameObject.layer) );
                    bool hitGem = (hitMask & collideLayer.value) != 0;
                    // A gem component on the collider or a parent stops the line even outside
                    // collideLayer.
                    GemBreakerGem gem = hit.collider.gameObject.GetComponentInParent<GemBreakerGem>();
                    if (gem != null) {
                        hitGem = true;
                    }

                    if (hitGem) {
                        visibilityFlag = true;
                        markers[i].SetActive(false);
                    }
                    else if ((hitMask & bounceLayer.value) != 0)
                    {
                        // hit.fraction is the share of the cast distance; fraction 0.4 with
                        // spacing 0.5 puts contact 0.2 along.
                        float fraction = hit.fraction * _gameData.trajectorySpacing;
                        Vector2 projected = startPosition + velocity.normalized * fraction;

                        Vector2 inVelocity = velocity;
                        Vector2 normalVelocity = hit.normal.normalized * Vector2.Dot(inVelocity, hit.normal.normalized);
                        Vector2 tangentVelocity = inVelocity - normalVelocity;

                        float F = _gameData.trajectoryF;
                        float R = _gameData.trajectoryR;
                        // Splits velocity into normal and tangent parts; F=1, R=1 gives a mirror
                        // reflection, and smaller values damp each part.
                        velocity = (tangentVelocity * F) - (normalVelocity * R);

                        float remainingDist = (1 - hit.fraction) * _gameData.trajectorySpacing;
                        // The leftover (1-0.4)×0.5 = 0.3 continues along the new direction, so the
                        // path length per step stays at spacing.
                        markers[i].transform.position = projected + velocity.normalized * remainingDist;
                    }
                }
                else {
                    markers[i].transform.position = startPosition + velocity * timeToSpacing;
                }
            }
        }
    }
}
