/*
 * Marks a distance goal: it holds the line's label, and GoalComplete swaps the line effect for a
 * completion effect that turns off after fxDuration and plays a sound chosen by isPersonalBest.
 */
using UnityEngine;
using System.Collections;

namespace MiniGames.FingerDodge
{
	public class FingerDodgeGoalLine : MiniGameObject
	{
		public UILabel distanceGoalLabel;
		
		public GameObject goalCompleteFX;
		public GameObject lineObjectFX;
		public float fxDuration;
		
		public bool isPersonalBest;

		public override void MStart ()
		{
			base.MStart ();
		}
		
		public void SetText(string inText)
		{
			distanceGoalLabel.text = inText;
		}
		
		public void GoalComplete()
		{
			// lineObjectFX and the label are used only in this branch, so lineObjectFX must be
			// assigned whenever goalCompleteFX is.
			if (goalCompleteFX != null)
			{
				goalCompleteFX.SetActive(true);
				lineObjectFX.SetActive(false);
				// The coroutine is started by name, so the method must keep the name TurnOffFX.
				StartCoroutine("TurnOffFX");
				
				distanceGoalLabel.gameObject.SetActive(true);
			}
			
			if (isPersonalBest)
			{
				FingerDodgeAudio.PlayGoalCompleteSFX();
			}
			else
			{
				FingerDodgeAudio.PlayMeterMarker();
			}
		}
		
		System.Collections.IEnumerator TurnOffFX()
		{
			yield return new WaitForSeconds(fxDuration);
			goalCompleteFX.SetActive(false);
		}

	}
}
