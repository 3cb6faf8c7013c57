/*
 * Difficulty menu. While enabled, it loops a randomly chosen animation on the pill bug model and
 * plays a matching sound for clip indexes 0 and 1. Each difficulty button plays the select sound
 * and passes the difficulty to the game manager as an int.
 */
using UnityEngine;
using System.Collections;

namespace MiniGames.PillBugs
{
	public class UI_PillBugs_DifficultySelect : MiniGameObject
	{
		/// <summary>
		/// Values start at 1, so the difficulty passed on is 1, 2 or 3.
		/// </summary>
		public enum EDifficulty
		{
			EASY = 1,
			MEDIUM,
			HARD
		}

		public Animation pillBugAnimation;
		public string[] pillBugAnimations;
		int _animIdx;

		PillBugsGameManager gameManager;

		void OnEnable()
		{
			StartCoroutine(PlayPillBugAnimation());
		}

		void OnDisable()
		{
			StopCoroutine(PlayPillBugAnimation());
		}

		IEnumerator PlayPillBugAnimation()
		{
			int idx = SharedUtils.Randomize(0, pillBugAnimations.Length - 1);
			var anim = pillBugAnimations[idx];

			// Waits for any clip still playing so the new one doesn't cut it off.
			while(pillBugAnimation.isPlaying)
			{
				yield return null;
			}

			pillBugAnimation.Play(anim);

			switch(idx)
			{
				case(0):
				{
					PillBugsAudio.PlayStandUp();
				}
				break;
				case(1):
				{
					PillBugsAudio.PlayFlip();
				}
				break;
			}

			yield return new WaitForSeconds(pillBugAnimation[anim].length);

			// Restarts itself rather than looping, so a fresh random clip is drawn each round.
			StartCoroutine(PlayPillBugAnimation());
		}

		public override void MAwake()
		{
			base.MAwake();

			gameManager = MiniGameBase<PillBugsGameManager, PillBugsGameData>.instance;
		}

		public void BtnClicked_Easy()
		{
			PillBugsAudio.PlaySelectButton();
			gameManager.SetDifficulty((int)EDifficulty.EASY);
		}

		public void BtnClicked_Medium()
		{
			PillBugsAudio.PlaySelectButton();
			gameManager.SetDifficulty((int)EDifficulty.MEDIUM);
		}

		public void BtnClicked_Hard()
		{
			PillBugsAudio.PlaySelectButton();
			gameManager.SetDifficulty((int)EDifficulty.HARD);
		}
		
		public void BtnClicked_Close()
		{
			gameManager.ExitGame();
		}
	}
}
