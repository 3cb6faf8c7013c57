/*
 * A path follower that keeps facing its current path target on the horizontal plane. LookRotation
 * gets the vector from the target to the butterfly, so forward points away from the target.
 * SetPath snaps the facing at once, while IDLE turns toward it at rotatorSpeed degrees per second.
 * With an empty path the base update is skipped entirely.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.PillBugs
{
	public class PillBugsButterfly : PillBugsPathFollower
	{
		public override void MUpdate() 
		{
			if(_pathPoints.Count == 0)
			{
				return;
			}
			
			if(_currentState == EState.IDLE)
			{
				gameObject.transform.rotation = Quaternion.RotateTowards(gameObject.transform.rotation, 
					Quaternion.LookRotation(gameObject.transform.position - new Vector3(_curPathTarget.position.x, gameObject.transform.position.y, _curPathTarget.position.z)), rotatorSpeed * Time.deltaTime);
			}
			
			base.MUpdate();
		}
		
		public override void SetPath(List<PillBugsGameManager.Order> inPathPoints, int inOrder, Vector3 inStartLocation)
		{
			base.SetPath(inPathPoints, inOrder, inStartLocation);
			
			gameObject.transform.rotation = Quaternion.LookRotation(gameObject.transform.position - new Vector3(_curPathTarget.position.x, gameObject.transform.position.y, _curPathTarget.position.z));
		}
		
		public override void Hit(PillBug inPillbug)
		{
			base.Hit(inPillbug);
			
			PillBugsAudio.PlayMoth(transform.position);
		}
	}
}
