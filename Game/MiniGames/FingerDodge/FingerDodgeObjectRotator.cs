/*
 * Spins a set of transforms about the z axis every frame, in place or around a pivot, at
 * roateSpeed scaled by speedScaleMultiplier, and stops them while pauseMovement is set.
 */
using UnityEngine;

namespace MiniGames.FingerDodge
{
	public class FingerDodgeObjectRotator : FingerDodgeObstructions 
	{
		public enum StartMode
		{
			Beginning,
			Random
		}
			
		public Transform[] rotateObjectList;
		
		public Transform pivot;
		public float roateSpeed;
		
		public bool counterClockwise;
		
		public StartMode startMode;
		
		public bool rotateObjectAround;

		private Transform moveTrans;
		private float moveSpeed;
		private int rotateDir;
	
		public override void MStart ()
		{
			base.MStart ();
			
			if (counterClockwise)
			{
				rotateDir = 1;
			}
			else
			{
				rotateDir = -1;
			}
			
			// Speed and direction are fixed here, so later changes to speedScaleMultiplier have no
			// effect; counterClockwise gives a positive rate.
			moveSpeed = roateSpeed * rotateDir * speedScaleMultiplier;
			
			if (startMode == StartMode.Random)
			{
				// One angle from 0 to 359 is shared by all objects.
				int rand = Random.Range(0, 360);
				
				for (int i = 0; i < rotateObjectList.Length; i++)
				{
					moveTrans = rotateObjectList[i];
					if (pivot == null)
					{
						moveTrans.Rotate(0f, 0f, rand);
					}
					else
					{
						moveTrans.RotateAround(pivot.position, new Vector3(0f, 0f, 1f), rand);
					}
					
					// Zeroing the euler angles after orbiting keeps the object upright while it
					// circles the pivot, unless rotateObjectAround is set.
					if (pivot != null && !rotateObjectAround)
					{
						moveTrans.eulerAngles = Vector3.zero;
					}
				}
			}
		}
		
		public override void MUpdate ()
		{
			base.MUpdate ();
			
			for (int i = 0; i < rotateObjectList.Length; i++)
			{
				moveTrans = rotateObjectList[i];
				if(!pauseMovement)
				{
					if (pivot == null)
					{
						moveTrans.Rotate(0f, 0f, moveSpeed * Time.deltaTime);
					}
					else
					{
						moveTrans.RotateAround(pivot.position, new Vector3(0f, 0f, 1f), moveSpeed * Time.deltaTime);
						
						if (!rotateObjectAround)
						{
							moveTrans.eulerAngles = Vector3.zero;
						}
					}
				}
			}
		}
	}
}
