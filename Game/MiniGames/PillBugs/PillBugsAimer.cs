/*
 * Draws a marker trajectory from the launcher only while no pill bug is active and the level is
 * playing. Aim runs a small state machine. UpdateTrajectory places markers by stepping velocity
 * under gravity and circle-casting each segment. When a cast hits with the full marker count
 * allowed, a physics-driven fake pill bug is launched instead, and TrackFakePillbugUpdate turns
 * its path into evenly spaced markers. Difficulty sets how many markers may show, and any launcher
 * rotation sends the aimer back to recalculating.
 */
using UnityEngine;

namespace MiniGames.PillBugs
{
	public class PillBugsAimer : MonoBehaviour 
	{
		/// <summary>
		/// Start leads to CalculateTrajectory or, after a hit, to LaunchFakePillBug.
		/// LaunchFakePillBug waits out _delayTimer and then moves to TrackFakePillBug, which loops
		/// back to LaunchFakePillBug when a run ends.
		/// </summary>
		private enum AimState { Start, CalculateTrajectory, LaunchFakePillBug, TrackFakePillBug };
		
		public FakePillBugForAimer fakePillbug = null;
		public Rigidbody2D fakePillbugRB = null;
		public float aimerLength 						= 0.0f;
		public GameObject[] markers						= null;
		
		private float _segmentLength					= 0.0f;
		private Vector3 _prevPillbugPos					= Vector3.zero;
		private Transform _launchPoint					= null;
		private float _launchVelocity					= 0.0f;
		private float _segmentDistance					= 0.0f;
		private float _totalDistance					= 0.0f;
		private float _delayTimer						= 0.0f;
		private PillBugsAimer.AimState _state			= AimState.Start;
		private int _currentMarkerIndex					= 0;
		/// <summary>
		/// Markers allowed by difficulty; 0 means none are ever shown.
		/// </summary>
		private int _maxMarkers							= 0;
		/// <summary>
		/// When true, a new fake launch keeps the markers from the previous run visible instead of
		/// hiding them.
		/// </summary>
		private bool _relaunch							= false;
		private Quaternion _lastLauncherRotation 		= Quaternion.identity;
		private PillBugsGameManager _game				= null;
			
		private float projectRadius 					= 0.26f;
		
		private void Start()
		{
			_game = PillBugsGameManager.instance;
			
			if(_game)
			{
				_launchPoint = _game.shooterFirePoint;
				_launchVelocity = _game.pillbugLaunchVelocity;
				_lastLauncherRotation = _launchPoint.rotation;
			}
			
			fakePillbug.aimer = this;
			_state = AimState.Start;
			
			CalculateMaxMarkers();
			// Spacing between markers; for example, aimerLength 6 with 12 markers gives 0.5.
			_segmentLength = aimerLength / markers.Length;
			
			ResetAimer();			
		}
		
		private void Update()
		{
			bool show = true;
			
			// Hiding also resets the state to Start, so the preview is rebuilt when it next
			// appears.
			if(_game.activePillBugs.Count > 0 || !_game.playLevel)
			{
				show = false;
			}
			
			if(show)
			{
				Aim();
			}
			else
			{
				HideMarkers();
				fakePillbug.gameObject.SetActive(false);
				
				_state = AimState.Start;
			}
		}
		
		private void Aim()
		{
			// A rotated launcher invalidates any fake run in progress and forces a fresh analytic
			// pass.
			if(_lastLauncherRotation != _launchPoint.rotation)
			{
				_state = AimState.CalculateTrajectory;
			}
			
			if(_state == AimState.Start)
			{
				UpdateTrajectory();
				
				// ResetAimer inside UpdateTrajectory sets a 0.25 s delay; clearing it here makes
				// the first launch from Start happen this same frame.
				if(_state != AimState.Start)
				{
					_delayTimer = 0;
				}
				else
				{
					_state = AimState.CalculateTrajectory;
				}
			}
			
			if(_state == PillBugsAimer.AimState.LaunchFakePillBug)
			{
				if(_delayTimer > 0)
				{
					_delayTimer -= Time.deltaTime;
				}
				
				if(_delayTimer <= 0)
				{
					// The first launch hides the analytic markers; relaunches keep the previous
					// run's markers until they are overwritten.
					if(!_relaunch)
					{
						HideMarkers();
					}
					
					fakePillbug.gameObject.SetActive(true);
					
					fakePillbug.collisionCount = 0;
					fakePillbugRB.velocity = _launchPoint.forward * _launchVelocity;
					
					_totalDistance = 0.0f;
					_segmentDistance = 0.0f;
					
					_currentMarkerIndex = 0;
					_prevPillbugPos = fakePillbug.gameObject.transform.position;
					
					_state = AimState.TrackFakePillBug;
				}
			}
			else if(_state == PillBugsAimer.AimState.TrackFakePillBug)
			{
				Vector3 newPillBugPos = fakePillbug.gameObject.transform.position;
				TrackFakePillbugUpdate(newPillBugPos);
			}
			
			// Recomputed every frame until a cast hit switches the state to LaunchFakePillBug.
			if(_state == PillBugsAimer.AimState.CalculateTrajectory)
			{
				UpdateTrajectory();
			}
			
			_lastLauncherRotation = _launchPoint.rotation;
		}
		
		
		/// <summary>
		/// Adds the distance moved this frame and drops a marker each time _segmentLength is
		/// crossed. Example with _segmentLength 0.5: 0.3 already banked plus a 0.4 move gives 0.7,
		/// so extra = 0.4 - 0.2 = 0.2. The marker goes 0.2 along the move, and 0.2 stays banked.
		/// </summary>
		public void TrackFakePillbugUpdate(Vector3 inNextPos)
		{
			float distanceToPoint = Vector3.Distance(inNextPos, _prevPillbugPos);
			
			_segmentDistance += distanceToPoint;
			_totalDistance += distanceToPoint;
			
			bool exitLoop = false;
			
			while(_segmentDistance >= _segmentLength && !exitLoop)
			{
				float extra = distanceToPoint - (_segmentDistance - _segmentLength);
				
				Vector3 newMarkerPos = (inNextPos - _prevPillbugPos).normalized * extra;
				newMarkerPos += _prevPillbugPos;
				
				markers[_currentMarkerIndex].SetActive(true);
				markers[_currentMarkerIndex].transform.position = newMarkerPos;
				
				_currentMarkerIndex++;
				_segmentDistance -= _segmentLength;
				_prevPillbugPos = newMarkerPos;
				
				// Stops the loop at _maxMarkers so no marker past the difficulty limit is used.
				exitLoop = _currentMarkerIndex >= _maxMarkers;
			}
			
			// A run ends after aimerLength of travel, two collisions, or once the markers run out.
			// The bug is then reset with no delay and the relaunch flag set, so the preview
			// repeats, and the unused markers are hidden.
			if(_totalDistance >= aimerLength || fakePillbug.collisionCount >= 2 || exitLoop)
			{
				ResetAimer(0.0f, true);
				_state = AimState.LaunchFakePillBug;
				
				for(int i = _currentMarkerIndex; i < markers.Length; i++)
				{
					markers[i].SetActive(false);
				}
			}
			
			_prevPillbugPos = inNextPos;
		}
		
		private void StopPillBug()
		{
			fakePillbug.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Deactivates the fake bug, clears its motion and puts it back at the launch point,
		/// storing the launch delay and relaunch flag for Aim.
		/// </summary>
		private void ResetAimer(float inDelay = 0.0f, bool inRelaunch = false)
		{
			StopPillBug();
			
			fakePillbugRB.velocity = Vector2.zero;
			fakePillbugRB.angularVelocity = 0.0f;

			fakePillbug.gameObject.transform.position = _launchPoint.position;
			_delayTimer = inDelay;
			_relaunch = inRelaunch;
		}
		
		private void HideMarkers ()
		{
			for(int i = 0; i < markers.Length; i++)
			{
				markers[i].SetActive(false);
			}
		}
		
		public void CalculateMaxMarkers()
		{
			if(_game != null)
			{
				_maxMarkers = markers.Length;
				
				// EASY keeps all markers and MEDIUM keeps half rounded (10 gives 5). HARD gives 0,
				// and any other value keeps markers.Length.
				switch((UI_PillBugs_DifficultySelect.EDifficulty)_game.difficulty)
				{
					case UI_PillBugs_DifficultySelect.EDifficulty.EASY: 
						_maxMarkers = markers.Length;
						break;
					case UI_PillBugs_DifficultySelect.EDifficulty.MEDIUM: 
						_maxMarkers = Mathf.RoundToInt(markers.Length / 2.0f);
						break;
					case UI_PillBugs_DifficultySelect.EDifficulty.HARD: 
						_maxMarkers = 0;
						break;
				}
			}
		}
		
		/// <summary>
		/// Each step uses time = _segmentLength / speed, so markers sit about one segment apart.
		/// Gravity is applied before a marker is placed from the previous marker, or from the
		/// launch point for the first. Markers past _maxMarkers or after the first hit are
		/// deactivated.
		/// </summary>
		public void UpdateTrajectory()
		{
			Vector2 velocity = _launchPoint.forward * _launchVelocity;
			Collider2D prevCollider = null;
			
			int collisionCount = 0;
			
			for(int i = 0; i < markers.Length; i++)
			{
				if(i >= _maxMarkers)
				{
					CoreSharedUtils.SetActive(markers[i], false);
				}
				else
				{
					// disable markers if we hit one
					if(collisionCount >= 1)
					{
						CoreSharedUtils.SetActive(markers[i], false);
					}
					else
					{
						CoreSharedUtils.SetActive(markers[i], true);
						
						// calculate how long to take
						float newtime 			= 0.0f;
						
						if(velocity.sqrMagnitude != 0.0f) 
							newtime = _segmentLength / velocity.magnitude;
						
						// draw the new marker
						velocity += Physics2D.gravity * newtime;
						
						Vector2 prev 			= (Vector2)((i == 0) ? _launchPoint.position : markers[i - 1].transform.position);
						// Only colliders on the layer named "MiniGame" are considered.
						RaycastHit2D castHit 	= Physics2D.CircleCast(prev, projectRadius, velocity, _segmentLength, 1 << LayerMask.NameToLayer("MiniGame"));
						
						if(castHit && castHit.collider != null && castHit.collider != prevCollider)
						{
							collisionCount++;
							
							// Handing off to the fake pill bug happens only when every marker is
							// allowed and the hit is before the last marker. Otherwise the markers
							// simply stop at the hit.
							if(_maxMarkers == markers.Length && i < (markers.Length - 1))
							{
								ResetAimer(0.25f, false);
								_state = PillBugsAimer.AimState.LaunchFakePillBug;	
							}
								
							// disable markers if we hit one
							if(collisionCount >= 1)
							{
								CoreSharedUtils.SetActive(markers[i], false);
							}
							else
							{
								prevCollider = castHit.collider;
							}
						}
						else
						{
							markers[i].transform.position = prev + velocity * newtime;
						}
					}
					
				}
			}
		}
	}
}
