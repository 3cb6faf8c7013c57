/*
 * Static entry points for every pill bug sound. Each one checks that the singleton instance exists
 * and then hands its serialized CoreAudioSource to CoreAudioManager. When no instance exists, a
 * call does nothing. Methods that take a position pass it on to CoreAudioManager with the source.
 * Others play without one.
 */
using UnityEngine;

namespace MiniGames.PillBugs
{
	public class PillBugsAudio : MiniGameAudio<PillBugsAudio>
	{
		/// <summary>
		/// Sounds for menus and the start-of-round prompts.
		/// </summary>
		[Header("UI Audio")]
		public CoreAudioSource pbReady = null;
		public CoreAudioSource pbGo = null;
		public CoreAudioSource pbHowToPlay = null;
		public CoreAudioSource pbSelectButton = null;
		
		/// <summary>
		/// Sounds for play on the board; each has one Play method below.
		/// </summary>
		[Header("Gameplay Audio")]
		public CoreAudioSource pbStandUp = null;
		public CoreAudioSource pbFlip = null;
		public CoreAudioSource pbSpider = null;
		public CoreAudioSource pbBugGreen = null;
		public CoreAudioSource pbBugGold = null;
		public CoreAudioSource pbBugSmall = null;
		public CoreAudioSource pbBugBig = null;
		public CoreAudioSource pbAppear = null;
		public CoreAudioSource pbBugGoldAward = null;
		public CoreAudioSource pbMeter = null;
		public CoreAudioSource pbAppearLeaf = null;
		public CoreAudioSource pbBallLaunch = null;
		public CoreAudioSource pbStingerFail = null;
		public CoreAudioSource pbStarExplode = null;
		public CoreAudioSource gemTotalBlueStart = null;
		public CoreAudioSource pbStingerSuccess = null;
		public CoreAudioSource pbMoth = null;
		public CoreAudioSource pbAnt = null;
		public CoreAudioSource pbPlantsImp = null;
		public CoreAudioSource pbWallImp = null;
		public CoreAudioSource pbBallOut = null;

		
		public static void PlayReady()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbReady);
			}
		}

		public static void PlayGo()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbGo);
			}
		}

		/// <summary>
		/// The one sound in this class that also has a stop call, StopHowToPlay, to cut it short.
		/// </summary>
		public static void PlayHowToPlay ()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbHowToPlay);
			}
		}

		/// <summary>
		/// Passes the same source to CoreAudioManager.StopSound; a no-op when no instance exists.
		/// </summary>
		public static void StopHowToPlay ()
		{
			if(instance)
			{
				CoreAudioManager.StopSound(instance.pbHowToPlay);
			}
		}

		public static void PlaySelectButton()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbSelectButton);
			}
		}
		
		public static void PlayStandUp()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbStandUp);
			}
		}
		
		public static void PlayFlip()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbFlip);
			}
		}
		
		/// <summary>
		/// The first of the positional calls: the caller's world position goes with the source.
		/// </summary>
		public static void PlaySpider(Vector3 inPosition)
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbSpider, inPosition);
			}
		}
		
		public static void PlayBugGreen(Vector3 inPosition)
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbBugGreen, inPosition);
			}
		}
		
		public static void PlayBugGold(Vector3 inPosition)
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbBugGold, inPosition);
			}
		}
		
		public static void PlayBugSmall(Vector3 inPosition)
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbBugSmall, inPosition);
			}
		}
		
		public static void PlayBugBig(Vector3 inPosition)
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbBugBig, inPosition);
			}
		}
		
		public static void PlayAppear(Vector3 inPosition)
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbAppear, inPosition);
			}
		}
		
		public static void PlayBugGoldAward()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbBugGoldAward);
			}
		}
		
		public static void PlayMeter()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbMeter);
			}
		}
		
		public static void PlayAppearLeaf()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbAppearLeaf);
			}
		}
		
		public static void PlayBallLaunch()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbBallLaunch);
			}
		}
		
		public static void PlayStingerFail()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbStingerFail);
			}
		}
		
		public static void PlayStarExplode()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbStarExplode);
			}
		}
		
		public static void PlayGemTotalBlueStart()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.gemTotalBlueStart);
			}
		}
		
		public static void PlayStingerSuccess()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbStingerSuccess);
			}
		}
		
		/// <summary>
		/// Used by PillBugsButterfly.Hit after the base hit handling.
		/// </summary>
		public static void PlayMoth(Vector3 inPosition)
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbMoth, inPosition);
			}
		}
		
		/// <summary>
		/// Used by PillBugsAnt.Hit with the ant's position, before the base hit runs.
		/// </summary>
		public static void PlayAnt(Vector3 inPosition)
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbAnt, inPosition);
			}
		}
		
		/// <summary>
		/// Used by PillBug when it hits an object whose name contains "flower" or "leaf".
		/// </summary>
		public static void PlayPlantsImp(Vector3 inPosition)
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbPlantsImp, inPosition);
			}
		}
		
		/// <summary>
		/// Used by PillBug for every other collision that is not with a PillBugsObject.
		/// </summary>
		public static void PlayWallImp(Vector3 inPosition)
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbWallImp, inPosition);
			}
		}
		
		/// <summary>
		/// Used by PillBug when it enters a trigger, just before it leaves the active set.
		/// </summary>
		public static void PlayBallOut()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.pbBallOut);
			}
		}
	}
}
