/*
 * Moves moveTrans back and forth between two points, given as offsets from its position at Start,
 * at a steady moveSpeed in units per second. An optional pause can be inserted at each end. Start
 * works out the endpoints and where the first leg begins from startMode. Update takes the time
 * since beginningTime, divides the distance covered by the leg length, and lerps. When a leg
 * completes, it flips destReached, moves startPos to the end just reached, and either restarts
 * timing or begins a pause.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast {
public class PhantomBlastObjectMover : MonoBehaviour {
    public enum StartMode { Beginning, End, Center, Random, AtPosition }

    public Transform moveTrans;
    public float moveSpeed;
    public Vector3 beginPosition;
    public Vector3 endPosition;
    public StartMode startMode = StartMode.Beginning;
    private float beginningTime;
    private float totalDistance;
    private float totalDistanceDefault;
    /// <summary>
    /// Alternates on every leg. Together with startPos, it picks the direction of travel, so its
    /// value alone does not say which end is next.
    /// </summary>
    private bool destReached;
    public float startAtPosition;

    public float pauseDelay; // delay before continuing the animation
    private float pauseTimer;
    private bool startDelay = false; // start pausing
    public bool startWithDelay; // start pausing at the very beginning
	private bool hasStarted = false;

	// cache
	private Vector3 startPos;
	private Vector3 beginPos;
	private Vector3 endPos;

	void Start () {
        // use relative values
        beginPos = new Vector3(moveTrans.position.x+beginPosition.x, moveTrans.position.y+beginPosition.y, moveTrans.position.z+beginPosition.z);
        endPos = new Vector3(moveTrans.position.x+endPosition.x, moveTrans.position.y+endPosition.y, moveTrans.position.z+endPosition.z);

		totalDistance = Vector3.Distance(beginPos, endPos);
        // Keeps the full length, because the first leg may start partway and be shorter.
        totalDistanceDefault = totalDistance;

        if (startMode == StartMode.Beginning) {
            moveTrans.localPosition = beginPos;
			startPos = beginPos;
        } else if (startMode == StartMode.End) {
            destReached = true;
            moveTrans.localPosition = endPos;
			startPos = endPos;
        } else if (startMode == StartMode.Center) {
			// Starts halfway between the ends. With begin (0,0,0) and end (10,0,0), the first leg
			// runs 5 units from x = 5 to the end, and later legs run 10.
			startPos = Vector3.Lerp(endPos, beginPos, 0.5f);
			moveTrans.localPosition = startPos;
			totalDistance = Vector3.Distance(startPos, endPos);
		    destReached = true;
		} else if (startMode == StartMode.Random) {
			float randNum = UnityEngine.Random.Range(0.0f, 1.0f);
			// randNum lies in 0..1, so the object starts somewhere on the segment, and the first
			// leg is the remainder to endPos.
			startPos = Vector3.Lerp(beginPos, endPos, randNum);
			moveTrans.localPosition = startPos;
			totalDistance = Vector3.Distance(startPos, endPos);
		    destReached = true;
		} else if (startMode == StartMode.AtPosition) {
			// startAtPosition is a fraction of the path: 0.25 starts a quarter of the way from
			// begin to end.
			startPos = Vector3.Lerp(beginPos, endPos, startAtPosition);
			moveTrans.localPosition = startPos;
			totalDistance = Vector3.Distance(startPos, endPos);
		    destReached = true;
		}

        pauseTimer = pauseDelay;

        // startWithDelay has no effect when pauseDelay is 0.
        if (startWithDelay && pauseDelay > 0.0f) {
            startDelay = true;
        }
    }

    public void PlayBounceSFX() {
    }
	
	void Update () {
        // During a pause, this counts down and returns early. When the pause ends, it restarts leg
        // timing and reloads the timer for the next end.
        if (startDelay == true) {
            if (pauseTimer <= 0f) {
                startDelay = false;

                beginningTime = Time.time;
                pauseTimer = pauseDelay;
            } else {
                pauseTimer -= Time.deltaTime;
            }

            return;
        }
		
		if ( !hasStarted ) {
			hasStarted = true;
			beginningTime = Time.time;
		}
		
        float distanceCoverage = moveSpeed;
        float coveredDistance = (Time.time - beginningTime) * distanceCoverage;
        // With a speed of 2 and a leg of 10, the leg is half done after 2.5 s.
        float percentageDone = coveredDistance/totalDistance;

        if (!destReached) {
			if (percentageDone <= 1.0f) {
				// When startPos is not beginPos, this leg runs from startPos to beginPos;
				// otherwise it runs from beginPos to endPos.
				if (beginPos != startPos) {
					moveTrans.position = Vector3.Lerp(startPos, beginPos, percentageDone);
				} else {
					moveTrans.position = Vector3.Lerp(beginPos, endPos, percentageDone);
				}
			} else {
				if (pauseDelay > 0.0f) {
					startDelay = true;
				} else {
					beginningTime = Time.time;
				}

				destReached = true;
				// The next leg runs from the point just reached back the other way.
				startPos = (beginPos != startPos) ? beginPos : endPos;
				// Every leg after the first is full length.
				totalDistance = totalDistanceDefault;
                PlayBounceSFX();
			}
		} else {
			if (percentageDone <= 1f) {
				// Mirror of the other branch: the leg runs from startPos to endPos, or from endPos
				// to beginPos when the leg starts at endPos.
				if (endPos != startPos) {
					moveTrans.position = Vector3.Lerp(startPos, endPos, percentageDone);
				} else {
					moveTrans.position = Vector3.Lerp(endPos, beginPos, percentageDone);
				}
			} else {
				if (pauseDelay > 0.0f) {
					startDelay = true;
				} else {
					beginningTime = Time.time;
				}

				destReached = false;
				startPos = (endPos != startPos) ? endPos : beginPos;
				totalDistance = totalDistanceDefault;
                PlayBounceSFX();
			}
		}
	}
}
}
