/*
 * Base for hittable objects. A hit is handled two frames later in a coroutine. That coroutine
 * makes the shared game manager play the sound and add score, spawns the optional end effect for
 * one second, then destroys this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MiniGames.PillBugs
{
	public class PillBugsObject : MiniGameObject
	{
		protected PillBugsGameManager gameManager;
		public GameObject endEvent;
		
		public override void MStart()
		{
			base.MStart();
			gameManager = MiniGameBase<PillBugsGameManager, PillBugsGameData>.instance;
		}
		
		public virtual void Hit(PillBug inPillbug)
		{
			StartCoroutine(DelayedHit(inPillbug));
		}

		IEnumerator DelayedHit(PillBug inPillbug)
		{
			// delay a frame to avoid multi-hit sfx
			yield return null;

			yield return null;
			// The manager is only fetched in MStart, so a hit before then is dropped and the
			// object stays alive.
			if(gameManager == null)
			{
				yield break;
			}

			gameManager.Sfx(this, inPillbug);
			gameManager.AddScore(this);

			if(endEvent != null)
			{
				var endObject = SharedUtils.Instance(endEvent, gameObject.transform.position) as GameObject;
				Destroy(endObject, 1);
			}

			Destroy(this.gameObject);
		}
	}
}
