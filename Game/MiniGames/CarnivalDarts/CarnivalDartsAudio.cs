/*
 * Plays the Carnival Darts sound effects through static methods that reach the single audio
 * instance, and each one does nothing when no instance exists. Besides the sound sources, the
 * instance keeps a count of gold phantoms on screen: GoldPhantomSpawned and GoldPhantomDestroyed
 * change it, and PlayPopPhantomGold reads it to choose a stinger. PlayTicketsLoopForDuration is a
 * coroutine that starts the tickets loop after a delay and stops it once the duration has passed.
 */
using UnityEngine;
using System.Collections;

namespace MiniGames.CarnivalDarts
{
	public class CarnivalDartsAudio : MiniGameAudio<CarnivalDartsAudio>
	{
		// -------------------------------
		// -- Gameplay Audio -------------
		// -------------------------------
		[Header("Gameplay Audio"), Space(5)]
		[SerializeField] private CoreAudioSource boardImpact;
		[SerializeField] private CoreAudioSource bowFire;
		[SerializeField] private CoreAudioSource popEmpty;
		[SerializeField] private CoreAudioSource popItem;
		[SerializeField] private CoreAudioSource popLetter;
		[SerializeField] private CoreAudioSource popPhantom;
		[SerializeField] private CoreAudioSource popPhantomGold;
		[SerializeField] private CoreAudioSource tickets;
		[SerializeField] private CoreAudioSource points;
		
		// -------------------------------
		// -- Phantom Actions ----------
		// -------------------------------
		[Header("Phantom Actions"), Space(5)]
		[SerializeField] private CoreAudioSource phantomDescends;
		[SerializeField] private CoreAudioSource eatGrowl;
		[SerializeField] private CoreAudioSource phantomEat;
		

		// -------------------------------
		// -- Stingers -------------
		// -------------------------------
		[Header("Stingers"), Space(5)]
		[SerializeField] private CoreAudioSource stngrAllGold;
		[SerializeField] private CoreAudioSource stngrPhntmBlack;
		[SerializeField] private CoreAudioSource stngrPhntmGold;
        [SerializeField] private CoreAudioSource stngrFail;
        [SerializeField] private CoreAudioSource stngrWin;
		[SerializeField] private CoreAudioSource stingerLetters;
		[SerializeField] private CoreAudioSource stingerNextLevel;

		/// <summary>
		/// Not clamped, so extra destroy calls can take it below zero.
		/// </summary>
		private int _remainingGoldPhantoms;




		public static void PlayStngrFail()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound( instance.stngrFail );
			}
		}

		public static void PlayStngrWin()
		{
			if(instance)
			{
                // Scene music stops before the win stinger, so the two never overlap.
                CoreSceneMusic.Stop();
				CoreAudioManager.PlaySound( instance.stngrWin );
			}
		}

		// -------------------------------------
		// -- Sounds -------------
		// -------------------------------------


		public static void PlayBoardImpact()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound( instance.boardImpact );
			}
		}

		public static void PlayBowFire()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound( instance.bowFire );
			}
		}

		public static void PlayPhantomDescends()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound( instance.phantomDescends );
			}
		}

		public static void PlayPhantomEat()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound( instance.phantomEat);
			}
		}


		public static void PlayPopEmpty()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound( instance.popEmpty );
			}
		}


		public static void PlayPopItem()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound( instance.popItem );
			}
		}


		public static void PlayPopLetter()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound( instance.popLetter );
			}
		}

		public static void PlayStingerLetters()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound( instance.stingerLetters );
			}
		}

		public static void PlayStingerNextLevel()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound( instance.stingerNextLevel );
			}
		}


		public static void PlayPopPhantom()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound( instance.popPhantom );
				// A regular phantom pop always plays the pop and the black phantom stinger
				// together.
				CoreAudioManager.PlaySound( instance.stngrPhntmBlack );
			}
		}


		public static void PlayPopPhantomGold()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound( instance.popPhantomGold );
				// The count is read at call time, so a count of 2 gives the gold stinger and 1 or
				// less gives the all-gold stinger; calling GoldPhantomDestroyed before or after
				// this changes which one plays.
				if( instance._remainingGoldPhantoms > 1 )
				{
					CoreAudioManager.PlaySound( instance.stngrPhntmGold );
				}
				else
				{
					CoreAudioManager.PlaySound( instance.stngrAllGold );
				}
                
            }
		}

		public static void PlayEatGrowl()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound( instance.eatGrowl );
			}
		}


		public static void PlayPoints()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound( instance.points );

			}
		}


		public static void GoldPhantomSpawned()
		{
			if(instance)
			{
				instance._remainingGoldPhantoms ++;
			}
		}


		public static void GoldPhantomDestroyed()
		{
			if(instance)
			{
				instance._remainingGoldPhantoms --;
			}
		}

		public static void PlayTicketsLoop()
		{
			if(instance)
			{
				// Uses the same source as StopTicketsLoop, so the stop call ends this sound.
				CoreAudioManager.PlaySound( instance.tickets );

			}
		}

		public static void StopTicketsLoop()
		{
			if(instance)
			{
				CoreAudioManager.StopSound( instance.tickets );
			}
		}

		/// <summary>
		/// Needs to be run with StartCoroutine; WaitForSeconds uses scaled time, so a delay of 0.5
		/// and a duration of 2 start the loop at 0.5 s and stop it at 2.5 s.
		/// </summary>
		public static IEnumerator PlayTicketsLoopForDuration(float inDelay, float inDuration)
		{
			yield return new WaitForSeconds(inDelay);

			PlayTicketsLoop();

			yield return new WaitForSeconds(inDuration);

			StopTicketsLoop();
		}
	}
}
