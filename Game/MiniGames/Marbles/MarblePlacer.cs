/*
 * Lets the local player drag to aim the marble placer around the board during their turn, and
 * eases its yaw toward a target yaw on every client. A press near the shooter marble arms a drag.
 * The first qualifying drag moves the shooter visual into the holder, and later frames set the
 * target yaw from the cursor. Release ends placement through FinishPlacingMable. While it is the
 * local player's turn, the current yaw is sent out about once per interval.
 */
using System;
using UnityEngine;

namespace MiniGames.Marbles
{
	public class MarblePlacer : MonoBehaviour
	{
		public		MarblesGameManager	gameManager;
		public      Action              OnMarblePlaced;
		
		public		Transform	marbleHolder;
		public		LayerMask	raycastLayerMask;
		public		GameObject	finishPlacingButton;

		float		_sendRotationInterval	= 1.0f;
		float		_targetRot;
		float		_sendRotationTimer;
		bool		_rotationStarted		= false;
		bool		_marbleTouched;
		bool		_firstTouch			= true;
		bool		_isMyTurn;
		float		_pullRange;
		float		_minAngleCheckDist;

		public float TargetRotation
		{
			set { _targetRot = value; }
		}

		public bool RotationStarted
		{
			get { return _rotationStarted; }
		}

		void Start()
		{
			// The pull range is a full cone width in degrees around the outward direction, and
			// half of it is tested on each side.
			_pullRange = ChartDataObject< MiniGameBalanceDef, MiniGameBalanceChartData >.GetDefWithDefID( "32883" ).Float;
			_minAngleCheckDist = ChartDataObject< MiniGameBalanceDef, MiniGameBalanceChartData >.GetDefWithDefID( "32912" ).Float;
        }

		void OnEnable()
		{
			// A target of zero counts as unset, so on enable the placer keeps its current yaw
			// rather than snapping to zero.
			if( _targetRot == 0.0f )
				_targetRot = transform.rotation.eulerAngles.y;

			_firstTouch = true;
		}

		void Update()
		{
			if( _isMyTurn )
			{ 
				if( Input.GetMouseButtonDown( 0 ) )
				{
					RaycastHit hit;
					Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
					if( Physics.Raycast( ray, out hit, Mathf.Infinity, raycastLayerMask ) )
					{
						Vector3 point = hit.point;
						Vector3 shooterPos = gameManager.Shooter.marbleVisual.transform.position;
						// Heights are flattened so the reach test is horizontal. A hit at (3, y,
						// 4) from a shooter at the origin is 5 away, which is within 6 and arms
						// the drag.
						point.y = shooterPos.y;

						_marbleTouched = Vector3.Distance( point, shooterPos ) <= 6.0f;
					}
				}
				else if( Input.GetMouseButton( 0 ) && _marbleTouched )
				{
					RaycastHit hit;
					Vector3 point = Vector3.zero;
					Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
					if( Physics.Raycast( ray, out hit, Mathf.Infinity, raycastLayerMask ) )
					{
						point = hit.point;
					}

					if( !_rotationStarted && !gameManager.Flicker.DraggingArrow )
					{
						Vector3 shooterPos = MarblesGameManager.instance.Shooter.marbleVisual.transform.position;
						point.y = shooterPos.y;
						Vector3 center = Vector3.zero;
						center.y = shooterPos.y;

						// Drags closer than the minimum distance are ignored, so small movements
						// near the marble do not start placement.
						if( Vector3.Distance( point, shooterPos ) >= _minAngleCheckDist )
						{
							// An angle of 180 means the cursor lies straight outward from the
							// board center, beyond the marble. With a pull range of 60, a drag at
							// 140 degrees is 40 off, which is more than 30 and starts placement.
							// The first touch and split controls skip this test.
							float currentAngle = Vector3.Angle( shooterPos - point, shooterPos - center );
							if( Mathf.Abs( 180 - currentAngle ) > _pullRange / 2 || _firstTouch || MarblesGameManager.instance.SplitControls )
							{
								_firstTouch = false;
								_rotationStarted = true;
								gameManager.Shooter.gameObject.SetActive( true );
								gameManager.Shooter.DetachVisual();
								gameManager.Shooter.marbleVisual.angularVelocity = Vector3.zero;
								gameManager.Shooter.marbleVisual.rotation = Quaternion.identity;
								gameManager.Shooter.marbleVisual.transform.SetParent( gameManager.Placer.marbleHolder );
								gameManager.Shooter.marbleVisual.transform.localPosition = Vector3.zero;
								gameManager.Shooter.marbleVisual.transform.localRotation = Quaternion.identity;

								gameManager.SetMarbleHighlights( false );
							}
						}
					}
					else if( _rotationStarted )
					{
						// Zeroing the height makes the target yaw the direction from the world
						// origin to the cursor.
						point.y = 0.0f;
						_targetRot = Quaternion.LookRotation( point ).eulerAngles.y;
						point.y = gameManager.Shooter.marbleVisual.transform.position.y;
					}
				}

				// Release only ends placement when this press armed the drag and rotation has
				// begun.
				if( Input.GetMouseButtonUp( 0 ) && _marbleTouched && _rotationStarted )
				{
					// Placed!
					FinishPlacingMable();
				}

				_sendRotationTimer += Time.deltaTime;
				if( _sendRotationTimer > _sendRotationInterval )
				{
					_sendRotationTimer = 0.0f;
					MinigameXtHandler.SendMessage( gameManager.miniGameID, "updatePlacePosition", transform.rotation.eulerAngles.y.ToString(System.Globalization.CultureInfo.InvariantCulture) );
				}
			}

            // Rotate toward target direction
			if( transform.rotation.eulerAngles.y != _targetRot )
			{
				if( _isMyTurn )
				{
					// The step is in degrees per frame. A 90 degree gap closes in 18 frames on the
					// local turn and in 45 frames when following the opponent.
					transform.rotation = Quaternion.RotateTowards( transform.rotation, Quaternion.Euler( 0.0f, _targetRot, 0.0f ), 5.0f );
				}
				else
				{
					transform.rotation = Quaternion.RotateTowards( transform.rotation, Quaternion.Euler( 0.0f, _targetRot, 0.0f ), 2.0f );
				}
			}
		}

		void DrawDragRange()
		{
			Vector3 marblePos = MarblesGameManager.instance.Shooter.marbleVisual.transform.position;
			Vector3 center = Vector3.zero;
			center.y = marblePos.y;

			// Draws the two edges of the pull cone by rotating the outward center-to-marble vector
			// by half the pull range each way.
			Quaternion rot = Quaternion.AngleAxis( -_pullRange / 2, Vector3.up );
			Debug.DrawRay( marblePos, rot * ( marblePos - center ), Color.green );

			rot = Quaternion.AngleAxis( _pullRange / 2, Vector3.up );
			Debug.DrawRay( marblePos, rot * ( marblePos - center ), Color.green );
		}

		public void FinishPlacingMable() 
		{
			if( _isMyTurn )
			{
				// With split controls the event is raised and the drag flags stay set. Otherwise
				// the flags are cleared, so the next press must arm the drag again.
				if( MarblesGameManager.instance.SplitControls )
				{
					if( OnMarblePlaced != null )
						OnMarblePlaced();
				}
				else
				{
					_rotationStarted = false;
					_marbleTouched = false;
				}
			}
		}

		public void SetIsMyTurn( bool myTurn )
		{
			_isMyTurn = myTurn;
			if( _isMyTurn )
			{
				// Resetting the timer delays the first yaw update by a full interval after the
				// turn begins.
				_sendRotationTimer = 0.0f;
			}
		}
	}
}
