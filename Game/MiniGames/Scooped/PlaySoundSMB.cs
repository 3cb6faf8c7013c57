/*
 * Plays the Scooped how-to-play audio when an animator state starts and each time it loops, and
 * stops that audio when disabled.
 */
using UnityEngine;

namespace MiniGames.Scooped
{
	public class PlaySoundSMB : StateMachineBehaviour
	{
		private float lastTime;

		protected void OnDisable()
		{
			ScoopedAudio.StopHowToPlay();
		}

		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// Mathf.Repeat returns values below 1, so the first update after entering always plays
			// the sound.
			lastTime = 1f;
		}

		override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			var time = Mathf.Repeat(stateInfo.normalizedTime, 1);

			if (lastTime > time)
			{
				ScoopedAudio.PlayHowToPlay();
			}

			lastTime = time;
		}
	}
}
