/*
 * Static helpers that play or stop PopN sounds through CoreAudioManager, using sources set on the
 * single instance. Each helper does nothing when no instance exists, but the CoreSceneMusic calls
 * in the two music helpers still run.
 */
using UnityEngine;

namespace MiniGames.PopN
{
	public class PopNAudio : MiniGameAudio<PopNAudio>
	{
		[Header("UI Prefabs")]
		public CoreAudioSource button1Prefab;

		[Header("Local Audio Sources")]
		public CoreAudioSource gameOverMusic;
		public CoreAudioSource howToPlayPopup;
		public CoreAudioSource ready;
		public CoreAudioSource firstPlace;
		public CoreAudioSource secondPlace;
		public CoreAudioSource balloonEnter;
		/// <summary>
		/// Started by negative balloons entering the screen, and stopped by any accepted pop or
		/// screen exit.
		/// </summary>
		public CoreAudioSource mineLp;
		public CoreAudioSource balloonPop;
		public CoreAudioSource wrongBalloon;
		public CoreAudioSource pointLost;

		/// <summary>
		/// Main and game-over music are swapped: each helper stops the other track before starting
		/// its own.
		/// </summary>
		public static void PlayMainMusic()
		{
			if (instance != null)
				CoreAudioManager.StopSound(instance.gameOverMusic);
			CoreSceneMusic.Restart();
		}
		public static void PlayGameOverMusic()
		{	
			
			CoreSceneMusic.Stop();
			if (instance != null)
				CoreAudioManager.PlaySound(instance.gameOverMusic);
		}
		public static void PlayButton1()
		{
			if (instance != null)
				CoreAudioManager.PlayUISound(instance.button1Prefab);
		}
		public static void PlayHowToPlayPopup()
		{
			if (instance != null)
				CoreAudioManager.PlaySound(instance.howToPlayPopup);
		}
		
		public static void PlayReady()
		{
			if (instance != null)
				CoreAudioManager.PlaySound(instance.ready);
		}
		
		public static void PlayFirstPlace()
		{
			if (instance != null)
				CoreAudioManager.PlaySound(instance.firstPlace);
		}
		
		public static void PlaySecondPlace()
		{
			if (instance != null)
				CoreAudioManager.PlaySound(instance.secondPlace);
		}
		public static void PlayBalloonEnter()
		{
			if (instance != null)
				CoreAudioManager.PlaySound(instance.balloonEnter);
		}

		public static void PlayMineLoop()
		{
			if (instance != null)
				CoreAudioManager.PlaySound(instance.mineLp);
		}

		public static void StopMineLoop()
		{
			if (instance != null)
				CoreAudioManager.StopSound(instance.mineLp);
		}

		public static void PlayBalloonPop()
		{
			if (instance != null)
				CoreAudioManager.PlaySound(instance.balloonPop);
		}

		public static void PlayWrongBalloon()
		{
			if (instance != null)
				CoreAudioManager.PlaySound(instance.wrongBalloon);
		}

		public static void PlayPointLost()
		{
			if (instance != null)
				CoreAudioManager.PlaySound(instance.pointLost);
		}
	}
}
