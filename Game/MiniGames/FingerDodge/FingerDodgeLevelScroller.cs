/*
 * Moves the level upward in local space while a run is on, raising its speed toward
 * NewScrollSpeed; it registers itself with the game manager in MAwake, and Reset restores only its
 * start position, not its speed.
 */
using UnityEngine;

namespace MiniGames.FingerDodge
{
	public class FingerDodgeLevelScroller : MiniGameObject
	{
		private FingerDodgeGameManager gameManager;
	
		private float scrollSpeed;
		public float ScrollSpeed
		{
			set{scrollSpeed = value;}
		}
		
		private float newScrollSpeed;
		public float NewScrollSpeed
		{
			set{newScrollSpeed = value;}
		}
		
		private Vector3 startPos;

		public override void MAwake ()
		{
			base.MAwake ();

			gameManager = MiniGameBase<FingerDodgeGameManager, FingerDodgeData>.instance;
			gameManager.LevelScroller = this;

			startPos = transform.position;
		}

		public void Reset()
		{
			transform.position = startPos;
		}
	
		public override void MUpdate ()
		{
			base.MUpdate ();
			
			if (gameManager.GameStart)
			{
				// Speed climbs by 0.01 per frame and never falls here, so going from 2 to a target
				// of 2.05 takes about five frames.
				if (newScrollSpeed > scrollSpeed)
				{
					scrollSpeed += 0.01f;
				}
				transform.Translate(0f, scrollSpeed * Time.deltaTime, 0f);
			}
		}
	}
}
