/*
 * Plays Idle on enable; Fire plays Fire, then queues Idle to resume after it.
 */
using UnityEngine;

namespace MiniGames.PillBugs{
	public class PillBugs_Launcher : MiniGameObject
	{
		private string animIdle = "Idle";
		private string animFire = "Fire";
		
		public Animation animComp	= null;
		
		private void OnEnable ()
		{
			animComp.Play (animIdle);
		}
		
		public void Fire ()
		{
			animComp.Play(animFire);
			animComp.PlayQueued(animIdle);
		}
	}
}
