/*
 * Moves an object along a graph of ordered path points. SetPath places it beside the start
 * location and picks the first target. Each MUpdate then alternates between MOVE, which walks
 * toward the target, and IDLE, which waits idleTime seconds before the next leg. The next target
 * is the point whose order equals a running counter, picked at random when several share it and
 * restarting from order zero when none match. With exactly two points it ping-pongs between them.
 * MAwake builds the model clone whose Animation is played on each state change, so it must run
 * before MUpdate.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.PillBugs
{
	public class PillBugsPathFollower : PillBugsObject
	{
		public enum EState
		{
			NONE,
			IDLE,
			MOVE
		}

		public GameObject model;
		public RuntimeAnimatorController controller;
		public float rotatorSpeed = 1;
		public float moveSpeed = 0.5f;

		public float idleTime = 2;

		public Vector3 _scale = new Vector3(0.3f, 0.3f, 0.3f);
		/// <summary>
		/// Replaced by the list SetPath passes in; while the list is empty, MUpdate does nothing.
		/// </summary>
		protected List<PillBugsGameManager.Order> _pathPoints = new List<PillBugsGameManager.Order>();
		protected Transform _curPathTarget;
		protected GameObject _clone;
		Animation _animation;

		Transform _priorPathTarget;

		/// <summary>
		/// Order value the next lookup searches for; it is advanced after each pick and reset to
		/// zero when no point has it.
		/// </summary>
		int _order;
		float _idleTimer;
		protected EState _currentState;

		public override void MAwake()
		{
			base.MAwake();

			_clone = SharedUtils.Instance(model) as GameObject;
			_clone.transform.parent = gameObject.transform;
			_clone.transform.localPosition = Vector3.zero;
			_clone.transform.localRotation = Quaternion.identity;
			_clone.transform.localScale = Vector3.one;

			gameObject.transform.localScale = _scale;
			gameObject.transform.SetLayer(gameObject.layer);

			_animation = _clone.GetComponent<Animation>();

			_idleTimer = idleTime;

			_currentState = PillBugsPathFollower.EState.MOVE;
		}

		public override void MUpdate()
		{
			base.MUpdate();

			if(_pathPoints.Count == 0)
			{
				return;
			}

			switch(_currentState)
			{
				case EState.MOVE:
					gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, _curPathTarget.position, moveSpeed * Time.deltaTime);

					// The arrival test uses squared distance, so 0.005 means within about 0.07
					// units.
					if((gameObject.transform.position - _curPathTarget.position).sqrMagnitude < 0.005f)
					{
						// A single-point path keeps the same target, so the object stays on that
						// point and keeps switching between idle and move.
						if(_pathPoints.Count > 1)
						{
							getNextPathTarget();
						}

						_currentState = PillBugsPathFollower.EState.IDLE;
						_animation.Play("Idle");
					}
				break;
				case EState.IDLE:
					if(_idleTimer > 0)
					{
						_idleTimer -= Time.deltaTime;
						if(_idleTimer <= 0)
						{
							_idleTimer = idleTime;
							_currentState = PillBugsPathFollower.EState.MOVE;
							_animation.Play("Move");
						}
					}
				break;
			}
		}

		public virtual void SetPath(List<PillBugsGameManager.Order> inPathPoints, int inOrder, Vector3 inStartLocation)
		{
			_pathPoints = inPathPoints;
			gameObject.transform.position = inStartLocation + new Vector3(0, 0, 0.3f);
			
			// The search starts at the order after the caller's; for example, inOrder 2 looks for
			// points with order 3.
			_order = inOrder + 1;

			// Using its own transform as the current target means the two-point branch picks point
			// 0 first.
			_curPathTarget = gameObject.transform;
			getNextPathTarget();
		}

		/// <summary>
		/// Returns the point nearest inTrans by squared distance and writes that point's order into
		/// refOrder. An empty path returns inTrans and leaves refOrder untouched. A single point is
		/// returned without measuring. On ties, the earlier point is kept.
		/// </summary>
		public static Transform GetNearestPathTransform(Transform inTrans, List<PillBugsGameManager.Order> inPath, ref int refOrder)
		{
			Transform target = null;

			if(inPath.Count == 0)
			{
				target = inTrans;
			}
			else if(inPath.Count == 1)
			{
				refOrder = inPath[0].order;
				target = inPath[0].trans;
			}
			else
			{
				float closestDist = float.MaxValue;

				for(int i = 0, count = inPath.Count; i < count; i++)
				{
					PillBugsGameManager.Order order = inPath[i];
					float sqrDist = (order.trans.position - inTrans.position).sqrMagnitude;

					if(sqrDist < closestDist)
					{
						closestDist = sqrDist;
						refOrder = order.order;
						target = order.trans;
					}
				}
			}

			return target;
		}

		void getNextPathTarget()
		{
			if(_pathPoints.Count == 2)
			{
				if(_pathPoints[0].trans == _curPathTarget)
				{
					_curPathTarget = _pathPoints[1].trans;
				}
				else
				{
					_curPathTarget = _pathPoints[0].trans;
				}
			}
			else
			{
				List<Transform> points = new List<Transform>();

				for(int i = 0; i < _pathPoints.Count; i++)
				{
					if(_pathPoints[i].order == _order)
					{
						points.Add(_pathPoints[i].trans);
					}
				}

				switch(points.Count)
				{
					case(0):
					{
						_order = 0;
						getNextPathTarget(); //if no points are found then return back to the first point
					}
					break;
					case(1):
					{
						_curPathTarget = points[0];
						_order++;
					}
					break;
					default:
					{
						Transform pickPoint = points[Random.Range(0, points.Count)];

						// Redraws until the pick differs from both the current and the previous
						// target, so the object doesn't head straight back.
						while(pickPoint == _curPathTarget || pickPoint == _priorPathTarget)
						{
							pickPoint = points[Random.Range(0, points.Count)];
						}

						_priorPathTarget = _curPathTarget;
						_curPathTarget = pickPoint;

						_order++;
					}
					break;
				}

			}
		}
	}
}
