/*
 * OverflowAudio exposes static calls that each check that the singleton instance exists, then play
 * or stop one CoreAudioSource, so callers need no instance reference. If no instance is present,
 * each call does nothing. Music goes through CoreSceneMusic instead and needs no instance.
 * OverflowConsole gets the Overflow game manager in Start and uses it to build a text report of
 * the current level.
 */
using UnityEngine;

namespace MiniGames.Overflow
{
	public class OverflowAudio : MiniGameAudio<OverflowAudio>
	{
		[ Header("UI Audio") ]
		public CoreAudioSource mgfunfact;

		[ Header("Gameplay Audio") ]
		public CoreAudioSource diffSelect;
		public CoreAudioSource greatJob;
		public CoreAudioSource oops;
		public CoreAudioSource tileLift;
		public CoreAudioSource tileDrop;
		public CoreAudioSource tileRotate;
		public CoreAudioSource waterReleaseValve;
		public CoreAudioSource stingerSuccess;
		public CoreAudioSource stingerFail;
		public CoreAudioSource gateOpen;
		public CoreAudioSource waterLp;
		public CoreAudioSource gemNew;
		public CoreAudioSource bucketCrabApp;
		public CoreAudioSource bucketCrabDisapp;
		public CoreAudioSource bucketCrabGems;

		/// <summary>
		/// Restarts the scene music through CoreSceneMusic, which is why there is no instance check
		/// here.
		/// </summary>
		public static void PlayOFMusic()
		{
			CoreSceneMusic.Restart();
		}
		
		public static void StopOFMusic()
		{
			CoreSceneMusic.Stop();
		}

		public static void PlayMgfunfact()
		{
			if(MiniGameAudio<OverflowAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<OverflowAudio>.instance.mgfunfact);
			}
		}
		
		public static void PlayDiffSelect()
		{
			if(MiniGameAudio<OverflowAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<OverflowAudio>.instance.diffSelect);
			}
		}

		public static void PlayGreatJob()
		{
			if(MiniGameAudio<OverflowAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<OverflowAudio>.instance.greatJob);
			}
		}

		public static void PlayOops()
		{
			if(MiniGameAudio<OverflowAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<OverflowAudio>.instance.oops);
			}
		}

		public static void PlayTileLift()
		{
			if(MiniGameAudio<OverflowAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<OverflowAudio>.instance.tileLift);
			}
		}

		public static void PlayTileDrop()
		{
			if(MiniGameAudio<OverflowAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<OverflowAudio>.instance.tileDrop);
			}
		}

		public static void PlayTileRotate()
		{
			if(MiniGameAudio<OverflowAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<OverflowAudio>.instance.tileRotate);
			}
		}

		public static void PlayWaterReleaseValve()
		{
			if(MiniGameAudio<OverflowAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<OverflowAudio>.instance.waterReleaseValve);
			}
		}

		public static void PlayStingerSuccess()
		{
			if(MiniGameAudio<OverflowAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<OverflowAudio>.instance.stingerSuccess);
			}
		}
		
		public static void PlayStingerFail()
		{
			if(MiniGameAudio<OverflowAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<OverflowAudio>.instance.stingerFail);
			}
		}

		public static void PlayGateOpen()
		{
			if(MiniGameAudio<OverflowAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<OverflowAudio>.instance.gateOpen);
			}
		}

		/// <summary>
		/// waterLp is the only sound with a stop call, so it must be ended with StopWaterLp.
		/// </summary>
		public static void PlayWaterLp()
		{
			if(MiniGameAudio<OverflowAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<OverflowAudio>.instance.waterLp);
			}
		}

		public static void StopWaterLp()
		{
			if(MiniGameAudio<OverflowAudio>.instance)
			{
				CoreAudioManager.StopSound(MiniGameAudio<OverflowAudio>.instance.waterLp);
			}
		}

		public static void PlayGemNew()
		{
			if(MiniGameAudio<OverflowAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<OverflowAudio>.instance.gemNew);
			}
		}

		public static void PlayBucketCrabApp()
		{
			if(MiniGameAudio<OverflowAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<OverflowAudio>.instance.bucketCrabApp);
			}
		}
		
		public static void PlayBucketCrabDisapp()
		{
			if(MiniGameAudio<OverflowAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<OverflowAudio>.instance.bucketCrabDisapp);
			}
		}
		
		public static void PlayBucketCrabGems()
		{
			if(MiniGameAudio<OverflowAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<OverflowAudio>.instance.bucketCrabGems);
			}
		}
	}

	public class OverflowConsole : MiniGameConsole 
	{
		private OverflowGameManager _game;

		public override void Start() 
		{
			base.Start();
			_game = MiniGameBase<OverflowGameManager, OverflowData>.instance;
		}

		/// <summary>
		/// Builds the report from five manager queries. The wrapped index is zero-based, so one is
		/// added for display. For example, effective level 12, wrapped index 1 and a count of 10
		/// show "12 (2/10)".
		/// </summary>
		private string HandleShowLevelStats() 
		{
			string message = "showing level stats...\n\tCurrent level:\t\t{0} ({1}/{2})\n\tDifficulty:\t\t\t{3}\n\tSolution Length:\t{4}";

			int actualLevel = _game.GetCurrentEffectiveLevel();
			int wrappedLevel = _game.GetWrappedEffectiveLevelIndex() + 1;
			int numLevelsInDifficulty = _game.GetCurrentLevelDifficultyLevelCount();
			OverflowGameManager.Difficulty difficulty = _game.GetCurrentLevelDifficulty();
			int solutionlength = _game.GetCurrentLevelSolutionLength();

			return string.Format(
				message,
				actualLevel,
				wrappedLevel,
				numLevelsInDifficulty,
				difficulty,
				solutionlength
			);
		}
	}

}
