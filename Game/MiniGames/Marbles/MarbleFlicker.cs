/*
 * Turns a mouse drag that starts near the shooter marble into a slingshot shot in the marble
 * physics engine. A press decides whether the shooter was touched, a held button first waits for a
 * pull in an accepted direction and then tracks a mirrored, length-capped arrow, and the release
 * turns that arrow into a velocity on the marble's RBody. The state carried across frames is
 * _marbleTouched, _draggingArrow, _firstTouch and _arrowEndpoint, and every release ends the drag
 * through CancelDrag.
 */
using System;
using UnityEngine;
using MiniGames.Marbles.DPhysics;
using MiniGames.Marbles.DPhysics.Numeric;

namespace MiniGames.Marbles
{
    public class MarbleFlicker : MonoBehaviour
    {
        public Action<CALRELIAVector2Int> OnMarbleFlicked;
        //shooting fields
        public float maxForceMagnitude = 45;
        public float minForceMagnitude = 5;//from rhythm game

        private Vector3 _arrowEndpoint;

        public Marble shooterMarble;
        public float maxArrowLength;
        public float minArrowLength;
        public LayerMask raycastLayerMask;
        public MarblesShotPointer shotPointer;
        private bool _marbleTouched;
        private bool _draggingArrow;

        public bool DraggingArrow
        {
            get
            {
                return _draggingArrow;
            }
        }

        private float _pullRange;

        private float _minAngleCheckDist;

        public GameObject backToPlacingButton;

        private bool _firstTouch = true;

        private void OnEnable()
        {
            // Re-arms the first-touch rule each time the component is enabled, so a new turn again
            // needs one rejected pull before a drag can start.
            _firstTouch = true;
        }

        void Start()
        {
            // These four values come from balance chart data by ID, so the inspector values of
            // minArrowLength and maxArrowLength are overwritten here.
            _pullRange = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("32883").Float;
            _minAngleCheckDist = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("32912").Float;
            minArrowLength = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("32913").Float;
            maxArrowLength = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("32914").Float;
        }

        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit hit;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, raycastLayerMask))
                {
                    Vector3 touch = hit.point;
                    Vector3 shooterPos = MarblesGameManager.instance.Shooter.marbleVisual.transform.position;
                    // Flattened to the shooter's height so only distance across the ground counts.
                    touch.y = shooterPos.y;
                    // A press counts only if it lands within 6 units of the shooter, and that
                    // result gates every held frame until the next press.
                    _marbleTouched = Vector3.Distance(touch, shooterPos) <= 6f;
                }
            }
            else if (Input.GetMouseButton(0) && _marbleTouched)
            {
                RaycastHit hit;
                // If the raycast misses, endPoint stays at the origin and is still used for the
                // distance and angle test below.
                Vector3 endPoint = Vector3.zero;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, raycastLayerMask))
                {
                    endPoint = hit.point;
                }

                // A drag can only start while the placer has not begun rotating; once
                // _draggingArrow is set, later held frames take the arrow branch instead.
                if (!MarblesGameManager.instance.Placer.RotationStarted && !_draggingArrow)
                {
                    Vector3 shooterPos = MarblesGameManager.instance.Shooter.marbleVisual.transform.position;
                    endPoint.y = shooterPos.y;
                    Vector3 backPos = Vector3.zero;
                    // backPos is the world origin at the shooter's height, so the pull must point
                    // away from the ring center.
                    backPos.y = shooterPos.y;
                    if (Vector3.Distance(endPoint, shooterPos) >= _minAngleCheckDist)
                    {
                        float angle = Vector3.Angle((shooterPos - endPoint), (shooterPos - backPos));
                        // The pull is accepted when it is within half of _pullRange of straight
                        // back from the center. The first touch that misses the angle clears
                        // _firstTouch, so even a good pull can only start a drag after that. Split
                        // controls skip the angle test.
                        if (Mathf.Abs(180 - angle) <= _pullRange / 2 && !_firstTouch
                            || MarblesGameManager.instance.SplitControls)
                        {
                            MarblesAudio.PlayArrowPull();
                            shooterMarble.marbleVisual.transform.SetParent(null);
                            GCR.instance.StartCoroutine(shooterMarble.AttachVisual());
                            _draggingArrow = true;
                            shotPointer.gameObject.SetActive(true);
                        }
                        else
                        {
                            _firstTouch = false;
                        }
                    }
                }
                else if (_draggingArrow && hit.collider != null)
                {
                    _arrowEndpoint = hit.point - shooterMarble.transform.position;
                    _arrowEndpoint.y = 0;
                    // The drag is flipped so the shot goes opposite to the pull, like a slingshot.
                    _arrowEndpoint.z *= -1;
                    _arrowEndpoint.x *= -1;
                    if (_arrowEndpoint.magnitude > maxArrowLength)
                    {
                        // Caps the arrow at maxArrowLength, so the force scalar in ApplySwipeForce
                        // never goes above 1.
                        _arrowEndpoint = _arrowEndpoint.normalized * maxArrowLength;
                    }
                    shotPointer.UpdateArrow(_arrowEndpoint, minArrowLength, maxArrowLength);
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                // Releases shorter than minArrowLength are dropped; CancelDrag runs either way.
                if (_draggingArrow && _arrowEndpoint.magnitude >= minArrowLength)
                {
                    Vector2 swipePower = new Vector2(_arrowEndpoint.x, _arrowEndpoint.z);
                    ApplySwipeForce(swipePower);
                }
                CancelDrag();
            }
        }

        public void CancelDrag()
        {
            _draggingArrow = false;
            // Hides the pointer and ends the drag, but leaves _arrowEndpoint as it was until the
            // next drag overwrites it.
            shotPointer.gameObject.SetActive(false);
        }
        private void ApplySwipeForce(Vector2 swipePower)
        {
            // Copies the marble's current X and Z into the engine, then parents it under the
            // RBody, whose Update writes the engine position back to its transform each frame.
            shooterMarble.rBody.SetPosition(shooterMarble.transform.position.x, shooterMarble.transform.position.z);
            shooterMarble.transform.parent = shooterMarble.rBody.transform;
            //force scales based on the length of the vector drawn
            float scalar = swipePower.magnitude / maxArrowLength;
            // Maps arrow length linearly onto the force range, e.g. with minForceMagnitude 5 and
            // maxForceMagnitude 45, an arrow half of maxArrowLength gives 0.5 × 40 + 5 = 25.
            float projectedScaledMagnitude = scalar * (maxForceMagnitude - minForceMagnitude) + minForceMagnitude;
            Vector2 projectedPower = swipePower.normalized * projectedScaledMagnitude;

            // A world velocity, scaled to engine units like every float vector.
            shooterMarble.rBody.SetVelocity(projectedPower.x, projectedPower.y);
            MarblesAudio.PlayMarbleShot();
            if (OnMarbleFlicked != null)
            {
                // Listeners get the same vector that was set as velocity, built through the same
                // float constructor.
                OnMarbleFlicked(new CALRELIAVector2Int(projectedPower.x, projectedPower.y));
            }
        }

        public void BackToPlacing()
        {
            // Returning to placement is only possible with split controls; otherwise the button
            // does nothing.
            if (MarblesGameManager.instance.SplitControls)
            {
                backToPlacingButton.SetActive(false);
                MarblesGameManager.instance.EnterState(MarblesGameManager.MarbleGameState.PlacingMarble);
            }
        }

        private void OnDrawGizmos()
        {
            if (_draggingArrow)
            {
                // Draws the current arrow from the shooter marble in the scene view while a drag
                // is active.
                Debug.DrawLine(shooterMarble.transform.position, shooterMarble.transform.position + _arrowEndpoint, Color.yellow);
            }
        }
    }
}
