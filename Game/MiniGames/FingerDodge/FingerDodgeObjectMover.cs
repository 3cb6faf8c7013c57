/*
 * Moves an obstruction back and forth between two points given as offsets from its start position.
 * Each leg is timed from beginningTime, so its place is the elapsed distance over the leg length,
 * used as a lerp factor. A start mode picks where the first leg begins, pauseDelay can hold the
 * object at each end, and each turnaround plays a bounce sound if the mesh is visible. All of this
 * halts while the shared pauseMovement flag is set.
 */
using UnityEngine;

namespace MiniGames.FingerDodge
{
	public class FingerDodgeObjectMover : FingerDodgeObstructions 
	{
		public enum StartMode
		{
			Beginning,
			End,
			Center,
			Random,
			AtPosition
		}
		
		public enum SoundType
		{
			Large,
			Small,
			Watcher
		}
		
		public Transform moveTrans;
		public float moveSpeed;
		
		private float beginningTime;
		
		private float totalDistance;
		private float totalDistanceDefault;
		private bool destReached;
		
		public Vector3 beginPosition;
		public SoundType soundType = SoundType.Small;
		
		public Vector3 endPosition;
		
		private Vector3 startPos;
		
		private Vector3 beginPos;
		private Vector3 endPos;

		public StartMode startMode;
		public float startAtPosition;
		
		public float pauseDelay;
		private float pauseTimer;
		private bool startDelay;
		
		public bool startWithDelay;
		private bool hasStarted;

		public override void MStart ()
		{
			base.MStart ();

			beginPos = new Vector3(moveTrans.position.x + beginPosition.x, moveTrans.position.y + beginPosition.y, moveTrans.position.z + beginPosition.z);
			endPos = new Vector3(moveTrans.position.x + endPosition.x, moveTrans.position.y + endPosition.y, moveTrans.position.z + endPosition.z);
			// totalDistanceDefault keeps the full span; a partial first leg shortens
			// totalDistance, and each turnaround restores it.
			totalDistance = Vector3.Distance(beginPos, endPos);
			totalDistanceDefault = totalDistance;

			if (startMode == StartMode.Beginning)
			{
				moveTrans.localPosition = beginPos;
				startPos = beginPos;
			}
			else if (startMode == StartMode.End)
			{
				destReached = true;
				moveTrans.localPosition = endPos;
				startPos = endPos;
			}
			else if (startMode == StartMode.Center)
			{
				// Center, Random and AtPosition start between the ends with destReached set, so
				// the first leg runs to endPos over only the remaining distance.
				startPos = Vector3.Lerp(endPos, beginPos, 0.5f);
				moveTrans.localPosition = startPos;
				totalDistance = Vector3.Distance(startPos, endPos);
				destReached = true;
			}
			else if (startMode == StartMode.Random)
			{
				float lerp = Random.Range(0f, 1f);
				startPos = Vector3.Lerp(beginPos, endPos, lerp);
				moveTrans.localPosition = startPos;
				totalDistance = Vector3.Distance(startPos, endPos);
				destReached = true;
			}
			else if (startMode == StartMode.AtPosition)
			{
				startPos = Vector3.Lerp(beginPos, endPos, startAtPosition);
				moveTrans.localPosition = startPos;
				totalDistance = Vector3.Distance(startPos, endPos);
				destReached = true;
			}
			
			pauseTimer = pauseDelay;
			
			// startWithDelay holds the first leg only when pauseDelay is positive.
			if (startWithDelay && pauseDelay > 0f)
			{
				startDelay = true;
			}
		}
		
		public void PlayBounceSFX()
		{
			if (meshObject != null && meshObject.isVisible)
			{
				switch (soundType)
				{
				default:
					FingerDodgeAudio.PlayChangeDirectionSmall(transform.position);
					break;
				case SoundType.Large:
					FingerDodgeAudio.PlayChangeDirectionLarge(transform.position);
					break;
				case SoundType.Watcher:
					FingerDodgeAudio.PlayChangeDirectionWatcher(transform.position);
					break;
				}
			}
		}
		
		public override void MUpdate ()
		{
			base.MUpdate ();
			if (!pauseMovement)
			{
				if (startDelay)
				{
					if (pauseTimer <= 0f)
					{
						startDelay = false;
						beginningTime = Time.time;
						pauseTimer = pauseDelay;
					}
					else
					{
						pauseTimer -= Time.deltaTime;
					}
				}
				else
				{
					// The first moving frame sets beginningTime, so time spent paused before it is
					// not counted.
					if (hasStarted == false)
					{
						hasStarted = true;
						beginningTime = Time.time;
					}

					float speed = moveSpeed * speedScaleMultiplier;
					float distanceCovered = (Time.time - beginningTime) * speed;
           			// For example, a speed of 2 over a total of 10 reaches a fraction of 1 after 5
           			// s.
           			float fracJourney = distanceCovered / totalDistance;
					
					// destReached and startPos together choose the direction. False moves from
					// startPos to beginPos, or from begin to end when startPos is beginPos; true
					// moves from startPos to endPos, or from end to begin when they match.
					// Beginning mode therefore runs from begin to end first.
					if (!destReached)
					{
						if (fracJourney <= 1f)
						{
							if (beginPos != startPos)
							{
								moveTrans.position = Vector3.Lerp(startPos, beginPos, fracJourney);
							}
							else
							{
								moveTrans.position = Vector3.Lerp(beginPos, endPos, fracJourney);
							}
						}
						else
						{
							// With a delay, the next leg waits in the startDelay branch, which
							// resets beginningTime when the timer runs out; without one, the next
							// leg starts this frame.
							if (pauseDelay > 0f)
							{
								startDelay = true;
							}
							else
							{
								beginningTime = Time.time;
							}
							
							destReached = true;
							// Sets startPos to the end just reached, so the next leg leaves from
							// there.
							startPos = (startPos != beginPos) ? beginPos : endPos;
							totalDistance = totalDistanceDefault;
							
							PlayBounceSFX();
						}
					}
					else
					{
						if (fracJourney <= 1f)
						{
							if (endPos != startPos)
							{
								moveTrans.position = Vector3.Lerp(startPos, endPos, fracJourney);
							}
							else
							{
								moveTrans.position = Vector3.Lerp(endPos, beginPos, fracJourney);
							}
						}
						else
						{
							if (pauseDelay > 0f)
							{
								startDelay = true;
							}
							else
							{
								beginningTime = Time.time;
							}

							destReached = false;
							startPos = (startPos != endPos) ? endPos : beginPos;
							totalDistance = totalDistanceDefault;
							
							PlayBounceSFX();
						}
					}
				}
			}
		}
	}
}
