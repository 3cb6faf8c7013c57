/*
 * Adds a jump trigger to this ground piece at start. Its box collider is as wide as the piece's x
 * scale and as tall as its y scale times jumpTriggerScale. The collider is offset upward by half
 * its height so it rises from the piece's origin.
 */
using UnityEngine;

namespace MiniGames.LongShot
{
	public class LongShotGround : MiniGameObject 
	{
		public GameObject jumpTrigger;
		public float jumpTriggerScale;

		public override void MStart ()
		{
			base.MStart();

			float newJumpTriggerSize = transform.localScale.y * jumpTriggerScale;
			GameObject newJumpTrigger = Instantiate(jumpTrigger, transform.position, Quaternion.identity) as GameObject;
			newJumpTrigger.transform.parent = transform;
			newJumpTrigger.GetComponent<BoxCollider2D>().size = new Vector2(transform.localScale.x, newJumpTriggerSize);
			newJumpTrigger.GetComponent<BoxCollider2D>().offset = new Vector2(0f, newJumpTriggerSize * 0.5f);
		}
	}
}
