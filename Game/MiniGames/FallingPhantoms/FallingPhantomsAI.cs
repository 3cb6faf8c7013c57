/*
 * Moves a computer-controlled player so it dodges phantoms. StartAI launches a loop that checks
 * whether the current x is under any active phantom's predicted landing point. When it is, or on a
 * random 25% of checks, the loop searches up to ten offset pairs, one on each side, and hands the
 * first safe one to the mover. StopAI clears the flag; the loop exits after its current wait and
 * then clears the mover's target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.FallingPhantoms
{
    public class FallingPhantomsAI : MonoBehaviour
    {
        private FallingPhantomsGameManager _game;
        private FallingPhantomsMover _mover;
        private float _radius;
        private bool _enabled;

        private void Start()
        {
            _game = FallingPhantomsGameManager.instance;
            _mover = GetComponent<FallingPhantomsMover>();
            // One radius serves both the added collider and every safety test.
            _radius = .5f;
            _enabled = false;
            // When the object has no collider, a sphere is added and raised by its radius so its
            // bottom sits at the object's origin.
            if (GetComponent<Collider>() == null)
            {
                SphereCollider collider = gameObject.AddComponent<SphereCollider>();
                collider.radius = _radius;
                Vector3 center = collider.center;
                center.y = _radius;
                collider.center = center;
            }
        }

        public void StartAI()
        {
            _enabled = true;
            StartCoroutine(MoveToSafeLocation());
        }

        public void StopAI()
        {
            _enabled = false;
        }

        private IEnumerator RandomMove()
        {
            yield return new WaitForSeconds(Random.Range(0.1f, 1.0f));
            while (_enabled)
            {
                Vector3 newPos = new Vector3(Random.Range(-_game.spawnWidth, _game.spawnWidth), 0.0f, 0.0f);
                _mover.MoveTo(newPos);
                yield return new WaitForSeconds(Random.Range(3.0f, 15.0f));
            }
        }

        private IEnumerator MoveToSafeLocation()
        {
            yield return new WaitForSeconds(Random.Range(0.25f, 1.25f));
            while (_enabled)
            {
                bool safe = true;
                bool found = false;
                //Randomly checks if move to safe position occasionally
                bool moveIfSafe = (Random.value < 0.25);
                if (!IsSafeLocation(transform.position) || moveIfSafe)
                {
                    safe = false;
                    int[] intArray = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
                    //Checks each direction 35% of the time
                    float dirRange = .35f;
                    // Since dirRange becomes far greater than 1, the search order is always
                    // shuffled for a random move, and shuffled 35% of the time otherwise; an
                    // unshuffled order tries the nearest offsets first.
                    if (moveIfSafe)
                    {
                        dirRange = 75.0f;
                    }
                    if (Random.value < dirRange || moveIfSafe)
                    {
                        for (int j = 0; j < intArray.Length; ++j)
                        {
                            // Each slot is swapped with a random slot, which reorders the ten
                            // distance steps tried below.
                            int random = Random.Range(0, 10);
                            int temp = intArray[j];
                            intArray[j] = intArray[random];
                            intArray[random] = temp;
                        }
                    }

                    float minX = -_game.spawnWidth;
                    float maxX = _game.spawnWidth;
                    found = false;
                    int i = 0;
                    Vector3 foundPos = Vector3.zero;
                    while (!found && i < 10)
                    {
                        float dir = (Random.value > 0.5f) ? 1.0f : -1.0f;
                        // The distance is the agent's diameter times (step + 1), plus or minus up
                        // to one more diameter; with radius 0.5 and step 2 that is 3 ± up to 1,
                        // giving 2 to 4. Only the jitter takes the sign, so the first candidate
                        // lies to the right.
                        float dist = _radius * 2.0f * (intArray[i] + 1) + Random.Range(0.0f, _radius * 2.0f) * dir;
                        foundPos.x = transform.position.x + dist;
                        if (foundPos.x >= minX && foundPos.x <= maxX)
                        {
                            found = IsSafeLocation(foundPos);
                        }
                        if (!found)
                        {
                            //Check a direction without max range
                            foundPos.x = Mathf.Clamp(transform.position.x + dist * -1.0f, minX, maxX);
                            if (foundPos.x >= minX && foundPos.x <= maxX)
                            {
                                found = IsSafeLocation(foundPos);
                            }
                        }
                        ++i;
                    }

                    if (found)
                    {
                        _mover.MoveTo(foundPos);
                    }
                }

                // Waits 1 s while safe, 0.5 to 2 s after starting a move, and retries quickly
                // after 0.25 s when no safe spot was found.
                float waitSecs = 1.0f;
                if (!safe)
                {
                    if (found)
                    {
                        waitSecs = Random.Range(0.5f, 2.0f);
                    }
                    else
                    {
                        waitSecs = 0.25f;
                    }
                }
                yield return new WaitForSeconds(waitSecs);
            }

            // Runs only after StopAI has ended the loop, so the mover is not left heading for an
            // old target.
            _mover.ClearMove();
        }

        private bool IsSafeLocation(Vector3 inPosition)
        {
            List<FallingPhantom> phantoms = FallingPhantomsPool.instance.PhantomList;

            for (int i = 0; i < phantoms.Count; ++i)
            {
                // Pooled phantoms that are not active in the scene are ignored.
                if (!phantoms[i].gameObject.activeInHierarchy)
                {
                    continue;
                }

                //Find x position at phantom's y (2d)
                float dist = phantoms[i].transform.position.y - phantoms[i].Radius;
                Vector3 dir = Vector3.up * -1.0f;
                // The angle from straight down is signed by the horizontal velocity, and its
                // tangent times the height gives the sideways drift; for example, at x 0 with its
                // bottom 4 up and velocity (1, -1), the angle is 45° and the landing x is 4.
                float angle = Vector3.Angle(dir, phantoms[i].fpRigidbody.velocity);
                if (phantoms[i].fpRigidbody.velocity.x < 0.0f)
                {
                    angle *= -1.0f;
                }

                float adj = dist * Mathf.Tan(angle * Mathf.Deg2Rad);

                Vector3 phantomPos = new Vector3(phantoms[i].transform.position.x + adj, phantoms[i].Radius, 0.0f);
                
                //Compare agent to phantom
                Vector3 distance = (phantomPos - inPosition);
                // The squared threshold avoids a square root; with every radius at 0.5, it is (0.5
                // + 0.5 + 0.5)² = 2.25.
                float sumRadi = Mathf.Pow((_radius + _radius + phantoms[i].Radius),2); //Should be accounting for the radius of the bonus gems and the agent

                if (distance.sqrMagnitude < sumRadi )
                {
                    return false;
                }
            }

            return true;
        }
    }
}
