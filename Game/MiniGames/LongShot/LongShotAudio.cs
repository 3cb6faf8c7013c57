/*
 * Gives the LongShot mini-game one-line static calls for each of its sounds, with the clips
 * assigned in the inspector on the single shared instance. Each Play or Stop call checks that
 * instance exists and returns quietly if it does not, so callers need no checks of their own. Some
 * calls also stop or restart the scene music, and those music calls run even when no instance
 * exists. The looping sources are started and stopped in pairs, and StopLoops ends all four along
 * with the music. Gem pickup sounds share a cooldown that PlayPickupGem sets and Update counts
 * down.
 */
using UnityEngine;

namespace MiniGames.LongShot 
{
	public class LongShotAudio : MiniGameAudio<LongShotAudio> 
	{	
		#region types
		/// <summary>
		/// Picks which level-object clip PlayHit plays; each value matches one field under Level
		/// Objects.
		/// </summary>
		public enum ObjectSoundType
		{
			Crab,
			Fissure,
			GroundHog,
			Spout,
			Snowman,
			Cactus,
			TreeStump
		}
		#endregion
		
		#region inspector
		[Header("UI Prefabs")]
		public CoreAudioSource button1Prefab;
		[Header("Local Audio Sources")]
		public CoreAudioSource dustBounce;
    public CoreAudioSource rollingStop;
		public CoreAudioSource crashImp;
		public CoreAudioSource bounce;
		public CoreAudioSource introMusic;
		public CoreAudioSource introAnim;
		public CoreAudioSource outro;
		public CoreAudioSource superManOpen;
		public CoreAudioSource superManClose;
		public CoreAudioSource endStab;
		public CoreAudioSource passBy;
		public CoreAudioSource launch;
		public CoreAudioSource swingShorter;
		public CoreAudioSource ready;
		public CoreAudioSource stingerSuccess;
		public CoreAudioSource stingerFail;
		public CoreAudioSource gemMeterApp;
		public CoreAudioSource gemMeterDisapp;
		public CoreAudioSource gemMeterFull;
		public CoreAudioSource wonderWoman;
		public CoreAudioSource starSplash;
		public CoreAudioSource gemCounter;
		
		[Header("Level Objects")]
		public CoreAudioSource crab;
		public CoreAudioSource fissure;
		public CoreAudioSource groundHog;
		public CoreAudioSource spout;
		public CoreAudioSource snowman;
		public CoreAudioSource cactus;
		public CoreAudioSource treeStump;
		
		[Header("Gem Pickups")]
		public CoreAudioSource gemPickupGreen;
		public CoreAudioSource gemPickupRed;
		/// <summary>
		/// Shortest gap in seconds between two gem pickup sounds; calls made inside the gap are
		/// dropped, not queued.
		/// </summary>
		public float minTimeBetweenGemSounds = 0.1f;
		
		[Header("Looping Audio Sources")]
		public CoreAudioSource windLoop;
		public CoreAudioSource rollLoop;
		public CoreAudioSource trickMeterLoop;
		public CoreAudioSource gearsLoop;
		
		/// <summary>
		/// Seconds left before another gem sound may play. It starts at 0, so the first pickup
		/// always plays.
		/// </summary>
		private float _timeBetweenGemSoundsCur;
		#endregion
		
		#region public methods
		public static void PlayButton1()
		{
			if (instance)
			{
				CoreAudioManager.PlayUISound(instance.button1Prefab);
			}
		}
		
		public static void PlayDustBounce()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.dustBounce);
			}	
		}
		
		public static void PlayCrashImpact()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.crashImp);
			}
		}
		
		public static void PlayBounce()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.bounce);
			}
		}
		
		public static void PlayIntroAnim()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.introAnim);
			}
		}
		
		/// <summary>
		/// Scene music is stopped before the instance check, so it stops even when no LongShotAudio
		/// exists.
		/// </summary>
		public static void PlayIntroMusic()
		{
			CoreSceneMusic.Stop();
			
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.introMusic);
			}
		}
		
		public static void PlayOutro()
		{
			CoreSceneMusic.Stop();
			
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.outro);
			}
		}
		
		public static void PlaySuperManOpen()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.superManOpen);
			}
		}
		
		public static void PlaySuperManClose()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.superManClose);
			}
		}
		
		public static void PlayEndStab()
		{
			CoreSceneMusic.Stop();
			
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.endStab);
			}
		}
			
		public static void PlayPassBy()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.passBy);
			}
		}

		/// <summary>
		/// A value outside the seven enum members matches no case and plays nothing.
		/// </summary>
		public static void PlayHit(ObjectSoundType inSoundType)
		{
			if(instance == null)
			{
				return;
			}

			switch (inSoundType)
			{
				case ObjectSoundType.Crab:

					CoreAudioManager.PlaySound(instance.crab);

				break;

				case ObjectSoundType.Fissure:

					CoreAudioManager.PlaySound(instance.fissure);

				break;

				case ObjectSoundType.GroundHog:

					CoreAudioManager.PlaySound(instance.groundHog);

				break;

				case ObjectSoundType.Spout:

					CoreAudioManager.PlaySound(instance.spout);

				break;

				case ObjectSoundType.Snowman:

					CoreAudioManager.PlaySound(instance.snowman);

				break;

				case ObjectSoundType.Cactus:

					CoreAudioManager.PlaySound(instance.cactus);

				break;

				case ObjectSoundType.TreeStump:

					CoreAudioManager.PlaySound(instance.treeStump);

				break;
			}
		}
		
		/// <summary>
		/// Restarts the scene music rather than stopping it, unlike the intro, outro and end calls.
		/// </summary>
		public static void PlayLaunch()
		{
			CoreSceneMusic.Restart();
			
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.launch);
			}
		}
		
		public static void PlaySwingShorter()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.swingShorter);
			}
		}
		
		public static void PlayReady()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.ready);
			}
		}
		
		public static void PlayStingerSuccess()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.stingerSuccess);
			}
		}
		
		public static void PlayStingerFail()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.stingerFail);
			}
		}
		
		public static void PlayGemMeterApp()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.gemMeterApp);
			}
		}
		
		public static void PlayGemMeterDisapp()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.gemMeterDisapp);
			}
		}
		
		public static void PlayGemMeterFull()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.gemMeterFull);
			}
		}
		
		public static void PlayWonderWoman()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.wonderWoman);
			}
		}
		
		/// <summary>
		/// Only the first pickup in each cooldown window is heard. For example, with 0.1 seconds at
		/// 60 frames per second (about 0.0167 seconds a frame), the timer reaches zero after about
		/// six frames. Any pickups in those frames are silent whatever their colour.
		/// </summary>
		public static void PlayPickupGem(bool inGreen)
		{
			if (instance)
			{
				if (instance._timeBetweenGemSoundsCur <= 0)
				{
					// The timer is reset before the clip plays, so calls made later in the same
					// frame find it above zero and are skipped.
					instance._timeBetweenGemSoundsCur = instance.minTimeBetweenGemSounds;
				
					if (inGreen)
					{
						CoreAudioManager.PlaySound(instance.gemPickupGreen);
					}
					else
					{
						CoreAudioManager.PlaySound(instance.gemPickupRed);
					}
				}
			}
		}

        public static void PlayRollingStop()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.rollingStop);
            }
        }
		
		public static void PlayWindLoop()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.windLoop);
			}
		}
		
		public static void StopWindLoop()
		{
			if (instance)
			{
				CoreAudioManager.StopSound(instance.windLoop);
			}
		}
		
		public static void PlayRollLoop()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.rollLoop);
			}
		}
		
		public static void StopRollLoop()
		{
			if (instance)
			{
				CoreAudioManager.StopSound(instance.rollLoop);
			}
		}
		
		public static void PlayTrickMeterLoop()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.trickMeterLoop);
			}
		}
		
		public static void StopTrickMeterLoop()
		{
			if (instance)
			{
				CoreAudioManager.StopSound(instance.trickMeterLoop);
			}
		}
		
		public static void PlayGearsLoop()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.gearsLoop);
			}
		}
		
		public static void StopGearsLoop()
		{
			if (instance)
			{
				CoreAudioManager.StopSound(instance.gearsLoop);
			}
		}

		public static void PlayStarSplash()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.starSplash);
			}
		}

		public static void PlayGemCounter()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.gemCounter);
			}
		}

		/// <summary>
		/// Each Stop call it makes checks for the instance on its own, so this is safe to call when
		/// none exists.
		/// </summary>
		public static void StopLoops()
		{
			CoreSceneMusic.Stop();
			StopGearsLoop();
			StopWindLoop();
			StopRollLoop();
			StopTrickMeterLoop();
		}
		
		#endregion
		
		#region monobehaviors
		/// <summary>
		/// Counts the gem cooldown down by frame time. The value may end slightly below zero, which
		/// the &lt;= 0 test still accepts.
		/// </summary>
		void Update()
		{
			if (_timeBetweenGemSoundsCur > 0)
			{
				_timeBetweenGemSoundsCur -= Time.deltaTime;
			}
		}
		#endregion
	}
}
