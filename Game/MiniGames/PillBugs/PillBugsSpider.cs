/*
 * Spider variant of the path follower. Its model is turned once on creation. It snaps to face away
 * from its target when the path is set, slerps toward that heading while idle, and also plays the
 * spider sound when hit.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.PillBugs
{
	public class PillBugsSpider : PillBugsPathFollower
	{
		Vector3 _euler = new Vector3(0, 90, -90);

		public override void MAwake()
		{
			base.MAwake();
			_clone.transform.localEulerAngles = _euler;
		}

		public override void MUpdate()
		{
			if(_pathPoints.Count == 0)
			{
				return;
			}

			if(_currentState == PillBugsPathFollower.EState.IDLE)
			{
				Vector3 delta = gameObject.transform.position - _curPathTarget.position;
				// The heading is the angle of the target-to-self vector in the XY plane, applied
				// about z. With rotatorSpeed 1, each frame covers a deltaTime fraction of the
				// remaining turn.
				gameObject.transform.rotation = Quaternion.Slerp(gameObject.transform.rotation, Quaternion.AngleAxis(Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg, Vector3.forward), rotatorSpeed * Time.deltaTime);
			}

			// Rotation runs before the base update, so the IDLE check sees the state before it can
			// switch to MOVE.
			base.MUpdate();
		}

		public override void SetPath(List<PillBugsGameManager.Order> inPathPoints, int inOrder, Vector3 inStartLocation)
		{
			base.SetPath(inPathPoints, inOrder, inStartLocation);

			Vector3 delta = gameObject.transform.position - _curPathTarget.position;
			gameObject.transform.rotation = Quaternion.AngleAxis(Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg, Vector3.forward);
		}

		public override void Hit(PillBug inPillbug)
		{
			base.Hit(inPillbug);
			PillBugsAudio.PlaySpider(this.transform.position);
		}
	}
}
