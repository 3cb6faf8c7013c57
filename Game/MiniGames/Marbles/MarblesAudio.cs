/*
 * Provides static sound cues for the marbles mini game, played through the shared audio manager
 * from clips assigned on the scene's singleton. Every Play method first checks that the singleton
 * exists, so a call made while no instance is loaded plays nothing instead of throwing. Music
 * control passes straight to the scene music player. The environment-hit cue picks its clip from
 * the world of the level currently selected in the game manager.
 */
using UnityEngine;

namespace MiniGames.Marbles
{
	public class MarblesAudio : MiniGameAudio< MarblesAudio >
	{
		/// <summary>
		/// Each source is set in the inspector, and one Play method plays each field; readyText is
		/// played by PlayReadText.
		/// </summary>
		[Header( "Gameplay Audio" )]
		public CoreAudioSource	levelSelected;
		public CoreAudioSource	levelSelectPopup;
		public CoreAudioSource	mapRotation;
		public CoreAudioSource	playerEnter;
		public CoreAudioSource	stingerSuccess;
		public CoreAudioSource	stingerFail;
		public CoreAudioSource	marbleHit;
		public CoreAudioSource	arrowPull;
		public CoreAudioSource	iceImpact;
		public CoreAudioSource	rockImpact;
		public CoreAudioSource	marbleCollected;
		public CoreAudioSource	opponentMarbleCollected;
		public CoreAudioSource	marbleShot;
		public CoreAudioSource	timerTic;
		public CoreAudioSource	ambientWind;
		public CoreAudioSource	placementText;
		public CoreAudioSource	readyText;
		public CoreAudioSource	highlightChime;
		public CoreAudioSource	highlightPulse;
		public CoreAudioSource	emoteSelect;
		public CoreAudioSource	emotePopup;
		public CoreAudioSource	hurryUp;
		public CoreAudioSource	timerUp;
		public CoreAudioSource	timesUp;


		/// <summary>
		/// Stop and restart act on the scene music rather than on instance fields, so they need no
		/// instance check.
		/// </summary>
		public static void StopMarblesMusic()
		{
			CoreSceneMusic.Stop();
		}

		public static void RestartMarblesMusic()
		{
			CoreSceneMusic.Restart();
		}


		public static void PlayLevelSelected()
		{
			// This check uses Unity's object truth test, which also fails for a destroyed
			// instance.
			if( instance )
				CoreAudioManager.PlaySound( instance.levelSelected );
		}

		public static void PlayLevelSelectPopup()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.levelSelectPopup );
		}

		public static void PlayMapRotation()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.mapRotation );
		}

		public static void PlayPlayerEnter()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.playerEnter );
		}

		public static void PlayStingerSuccess()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.stingerSuccess );
		}

		public static void PlayStingerFail()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.stingerFail );
		}

		public static void PlayMarbleHit()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.marbleHit );
		}

		public static void PlayMarbleEnvirHit()
		{
			if( instance )
			{
				// The world index is read from the game manager's level list at the selected
				// index. An index outside that list throws before any sound plays.
				int worldIndex = MiniGameBase< MarblesGameManager, PhantomBlastData >.instance.Levels[ MiniGameBase< MarblesGameManager, PhantomBlastData >.instance.SelectedLevelIndex ].WorldIndex;
				// Worlds 0 and 1 use the rock impact, and every other world index uses ice.
				if( worldIndex == 0 || worldIndex == 1 )
					CoreAudioManager.PlaySound( instance.rockImpact );
				else
					CoreAudioManager.PlaySound( instance.iceImpact );
			}
		}

		public static void PlayArrowPull()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.arrowPull );
		}

		public static void PlayMarbleShot()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.marbleShot );
		}

		public static void PlayMarbleCollected()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.marbleCollected );
		}

		public static void PlayOpponentMarbleCollected()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.opponentMarbleCollected );
		}

		public static void PlayTimerTic()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.timerTic );
		}

		public static void PlayAmbientWind()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.ambientWind );
		}

		public static void PlayPlacementText()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.placementText );
		}

		public static void PlayReadText()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.readyText );
		}

		public static void PlayHighlightChime()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.highlightChime );
		}

		public static void PlayHighlightPulse()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.highlightPulse );
		}

		public static void PlayEmoteSelect()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.emoteSelect );
		}
		
		public static void PlayHurryUp()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.hurryUp );
		}

		public static void PlayTimerUp()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.timerUp );
		}

		public static void PlayTimesUp()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.timesUp );
		}

		public static void PlayEmotePopup()
		{
			if( instance )
				CoreAudioManager.PlaySound( instance.emotePopup );
		}
	}
}
