/*
 * Exposes the runner mini-game's sound effects, loops and music as static calls that other game
 * code can fire without holding a reference. Each static method reads the shared instance, does
 * nothing when there is none, and hands one of the CoreAudioSource fields to a private helper.
 * That helper skips unassigned sources, then starts, stops, pauses or resumes the source,
 * optionally at a world position or after a delay. Only one music track plays at a time because
 * all four are stopped before a new theme starts. Switching between main and tension music pauses
 * and resumes them instead of restarting them. A separate path stops every active CoreAudioSource
 * in the loaded scenes, not just these fields.
 */
using UnityEngine;

namespace MiniGames.PhantomRunner
{
    public class PhantomRunAudio : MiniGameAudio<PhantomRunAudio>
    {
        /// <summary>
        /// Music tracks. These four are exactly the ones StopAnyMusic stops, so any new music field
        /// must be added there too, or it will overlap the other themes.
        /// </summary>
        public CoreAudioSource mainMusic;
        public CoreAudioSource introMusic;
        public CoreAudioSource tensionMusic;
        public CoreAudioSource tutorialMusic;
        public CoreAudioSource endStinger;
        /// <summary>
        /// Start/stop pairs for the gem tallies. Both halves are one-shot PlaySound calls, so each
        /// "Stop" clip is its own sound and never calls Stop on the matching "Start" source.
        /// </summary>
        public CoreAudioSource gemTotalBlueStart;
        public CoreAudioSource gemTotalBlueStop;
        public CoreAudioSource gemTotalEarnedStart;
        public CoreAudioSource gemTotalEarnedStop;
        public CoreAudioSource bridgeLower;
        public CoreAudioSource bridgeRaise;
        /// <summary>
        /// Placed by writing its own transform in StartCheckpointGoLoop, and ended with
        /// StopCheckpointGoLoop or StopAll.
        /// </summary>
        public CoreAudioSource goLp;
        public CoreAudioSource chckPntCheer;
        public CoreAudioSource chkPntBalloons;
        /// <summary>
        /// Played by both GemCounter and PlayGemCounter.
        /// </summary>
        public CoreAudioSource gemCounter;
        public CoreAudioSource magicSymbol;
        public CoreAudioSource nearFailStinger;
        public CoreAudioSource phntmVineBreak;
        public CoreAudioSource protoDeath;
        public CoreAudioSource tutorialSuccess;
        public CoreAudioSource button1;
        public CoreAudioSource button2;
        public CoreAudioSource ambWind;
        public CoreAudioSource avatarRoll;
        public CoreAudioSource batSquish;
        public CoreAudioSource boomSeed;
        public CoreAudioSource boomSeedImp;
        public CoreAudioSource boomSeedPluck;
        public CoreAudioSource boomSeedToss;
        public CoreAudioSource boomStretch;
        public CoreAudioSource boulderExplo;
        public CoreAudioSource bridgeDropped;
        public CoreAudioSource lightningBoost;
        public CoreAudioSource playTouch;
        public CoreAudioSource protoFlick;
        public CoreAudioSource purpleFogEnter;
        public CoreAudioSource purpleFogLP;
        public CoreAudioSource purpleFogStinger;
        public CoreAudioSource ropeCut;
        public CoreAudioSource sludgeRoll;
        public CoreAudioSource treasureChestGems;
        public CoreAudioSource treasureChestOpen;
        public CoreAudioSource treeWhip;
        public CoreAudioSource tumbleWeed;
        public CoreAudioSource tutorialLP;
        public CoreAudioSource tutorialPopUp;
        public CoreAudioSource watcherLower;
        public CoreAudioSource watcherPunch;
        public CoreAudioSource watcherRise;
        public CoreAudioSource waterRoll;
        public CoreAudioSource fireworkRed;
        public CoreAudioSource fireworkBlue;
        public CoreAudioSource fireworkYellow;
        public CoreAudioSource highScore;
        public CoreAudioSource shock;
        /// <summary>
        /// Started once and then kept running muted. Later calls toggle Mute instead of Play/Stop,
        /// and its transform is moved when it is unmuted.
        /// </summary>
        public CoreAudioSource phantomWatcherBlockLP;
        /// <summary>
        /// Loops started through PlayAtPosition. protoLP and distantWatcherLP have matching stop
        /// methods below, while phntmWatcherLp is ended only by StopAll.
        /// </summary>
        public CoreAudioSource phntmWatcherLp;
        public CoreAudioSource protoLP;
        public CoreAudioSource distantWatcherLP;


		/// <summary>
		/// Leaves placement to CoreAudioSource.PlayAtPosition instead of moving the field's
		/// transform, unlike the checkpoint and boomseed-impact methods.
		/// </summary>
		public static void StartWatcherLoop( Vector3 inPos )
		{
			if( instance )
				instance.PlaySoundAtPosition( instance.phntmWatcherLp, inPos );
		}

		/// <summary>
		/// Starts the blocked loop and mutes it right away, so it runs silently.
		/// UnMuteWatcherBlockedLoop later makes it audible at a chosen spot without restarting
		/// playback.
		/// </summary>
		public static void StartWatcherBlockedLoop()
		{
			if( instance )
			{
				instance.PlaySound( instance.phantomWatcherBlockLP );
				MuteWatcherBlockedLoop();
			}

		}

		public static void StartProtoLoop( Vector3 inPos )
		{
			if( instance )
				instance.PlaySoundAtPosition( instance.protoLP, inPos );
		}

		public static void StopProtoLoop()
		{
			if( instance )
				instance.StopSound( instance.protoLP );
		}

		/// <summary>
		/// The delay goes through to PlayAtPosition, which defers the start of the distant loop.
		/// </summary>
		public static void StartEyePopperLoop( Vector3 inPos, float delay )
		{
			if( instance )
				instance.PlaySoundAtPosition( instance.distantWatcherLP, inPos, delay );
		}

		public static void StopEyePopperLoop()
		{
			if( instance )
				instance.StopSound( instance.distantWatcherLP );
		}

		/// <summary>
		/// Moves the source's own transform before unmuting, so the loop is heard from inPos. The
		/// null check is needed because this path writes the source directly instead of going
		/// through a null-safe helper.
		/// </summary>
		public static void UnMuteWatcherBlockedLoop( Vector3 inPos )
		{
			if( instance && instance.phantomWatcherBlockLP != null )
			{
				instance.phantomWatcherBlockLP.transform.position = inPos;
				instance.phantomWatcherBlockLP.Mute( false );
			}
		}

		public static void MuteWatcherBlockedLoop()
		{
			if( instance && instance.phantomWatcherBlockLP != null )
				instance.phantomWatcherBlockLP.Mute( true );
		}
		
		/// <summary>
		/// Passes a delay of 0, which is the same as PlaySound's default.
		/// </summary>
		public static void PlayTutorialSwipe()
		{
			if( instance )
				instance.PlaySound( instance.tutorialLP, 0 );
		}

		public static void Button1Clicked()
		{
			if( instance )
				instance.PlaySound( instance.button1 );
		}

		public static void Button2Clicked()
		{
			if( instance )
				instance.PlaySound( instance.button2 );
		}

		public static void StopLoopingAudio()
        {
			if( instance )
				StopMusic();
		}

		/// <summary>
		/// Same source as PlayTutorialSuccess.
		/// </summary>
		public static void TutorialSuccess()
		{
			if( instance )
				instance.PlaySound( instance.tutorialSuccess );
		}

		/// <summary>
		/// Same source as PlayProtoDeath.
		/// </summary>
		public static void ProtoDeath()
		{
			if( instance )
				instance.PlaySound( instance.protoDeath );
		}

		/// <summary>
		/// Same source as PlayMagicSymbol.
		/// </summary>
		public static void MagicSymbol()
		{
			if( instance )
				instance.PlaySound( instance.magicSymbol );
		}

		/// <summary>
		/// Same source as PlayGemCounter.
		/// </summary>
		public static void GemCounter()
		{
			if( instance )
				instance.PlaySound( instance.gemCounter );
		}

		public static void GemTotalEarnedStop()
		{
			if( instance )
				instance.PlaySound( instance.gemTotalEarnedStop );
		}

		public static void GemTotalEarnedStart()
		{
			if( instance )
				instance.PlaySound( instance.gemTotalEarnedStart );
		}

		public static void GemTotalBlueStop()
		{
			if( instance )
				instance.PlaySound( instance.gemTotalBlueStop );
		}

		public static void GemTotalBlueStart()
		{
			if( instance )
				instance.PlaySound( instance.gemTotalBlueStart );
		}

		/// <summary>
		/// Pauses main music instead of stopping it, so CrossFadeFromTensionToMainMusic can resume
		/// it from the same point. If tensionMusic reports IsPlaying it is resumed; otherwise Play
		/// starts it.
		/// </summary>
		public static void CrossFadeFromMainToTensionMusic()
        {
			instance.PauseSound( instance.mainMusic );

			if( instance.tensionMusic.IsPlaying )
				instance.UnPauseSound( instance.tensionMusic );
			else
				instance.PlaySound( instance.tensionMusic );
		}

		/// <summary>
		/// Only resumes mainMusic and never calls Play on it, so this relies on main music having
		/// been started by PlayMainTheme and then paused.
		/// </summary>
		public static void CrossFadeFromTensionToMainMusic()
		{
			instance.PauseSound( instance.tensionMusic );
			instance.UnPauseSound( instance.mainMusic );
		}

		public static void PlayAvatarRoll()
        {
			if( instance )
				instance.PlaySound( instance.avatarRoll );
		}

		public static void PlayBatPop()
        {
			if( instance )
				instance.PlaySound( instance.batSquish );
		}

		/// <summary>
		/// Moves the impact source's own transform to pos before an ordinary Play. The source keeps
		/// that position after the sound, until the next call moves it.
		/// </summary>
		public static void PlayBoomseedDropped( Vector3 pos )
		{
			if( instance )
			{
				instance.boomSeedImp.transform.position = pos;
				instance.PlaySound( instance.boomSeedImp );
			}
		}

		public static void PlayBoomseedExplode( Vector3 inPosition )
		{
			if( instance )
				instance.PlaySoundAtPosition( instance.boomSeed, inPosition );
		}

		public static void PlayBoomseedPluck()
		{
			if( instance )
				instance.PlaySound( instance.boomSeedPluck );
		}

		/// <summary>
		/// Stretch is the only boomseed sound with a stop call, StopBoomseedStretch.
		/// </summary>
		public static void PlayBoomseedStretch()
		{
			if( instance )
				instance.PlaySound( instance.boomStretch );
		}

		public static void StopBoomseedStretch()
		{
			if( instance )
				instance.StopSound( instance.boomStretch );
		}

		public static void PlayBoomseedTossed()
		{
			if( instance )
				instance.PlaySound( instance.boomSeedToss );
		}

		public static void PlayBoomseedTreeShake()
		{
			if( instance )
				instance.PlaySound( instance.treeWhip );
		}

		public static void PlayBoulderExplode()
		{
			if( instance )
				instance.PlaySound( instance.boulderExplo );
		}

		public static void PlayBridgeDropped()
		{
			if( instance )
				instance.PlaySound( instance.bridgeDropped );
		}

		public static void PlayBridgeLowered()
		{
			if( instance )
				instance.PlaySound( instance.bridgeLower );
		}

		public static void PlayBridgeRaised()
		{
			if( instance )
				instance.PlaySound( instance.bridgeRaise );
		}

		public static void PlayBridgeRopeCut()
		{
			if( instance )
				instance.PlaySound( instance.ropeCut );
		}

		public static void PlayCageBreaking()
        {
			if( instance )
				instance.PlaySound( instance.tumbleWeed );
		}

		public static void PlayCheckpointBalloons()
        {
			if( instance )
				instance.PlaySound( instance.chkPntBalloons );
		}

		public static void PlayCheckpointCheer()
        {
			if( instance )
				instance.PlaySound( instance.chckPntCheer );
		}

		public static void PlayDangerStinger()
		{
			if( instance )
				instance.PlaySound( instance.nearFailStinger );
		}

		public static void PlayEndGameStinger()
		{
			if( instance )
				instance.PlaySound( instance.endStinger );
		}

		public static void PlayEyePopperLower()
        {
			if( instance )
				instance.PlaySound( instance.watcherLower );
		}

		public static void PlayEyePopperPoked()
        {
			if( instance )
				instance.PlaySound( instance.watcherPunch );
		}

		public static void PlayEyePopperRise()
        {
			if( instance )
				instance.PlaySound( instance.watcherRise );
		}

		public static void PlayFireworkBlue( float delay )
        {
			if( instance )
				instance.PlaySound( instance.fireworkBlue );
		}

		public static void PlayFireworkRed( float delay )
        {
			if( instance )
				instance.PlaySound( instance.fireworkRed );
		}

		public static void PlayFireworkYellow( float delay )
        {
			if( instance )
				instance.PlaySound( instance.fireworkYellow );
		}

		public static void PlayFollowerEnter()
        {
			if( instance )
				instance.PlaySound( instance.purpleFogEnter );
		}

		public static void PlayFollowerStinger()
		{
			if( instance )
				instance.PlaySound( instance.purpleFogStinger );
		}

		public static void PlayGemCounter()
        {
			if( instance )
				instance.PlaySound( instance.gemCounter );
		}

		public static void PlayHighScoreReached()
        {
			if( instance )
				instance.PlaySound( instance.highScore );
		}

		public static void PlayIntroMusic()
        {
			if( instance )
				instance.PlaySound( instance.introMusic );
		}

		public static void PlayLightningBoost()
        {
			if( instance )
				instance.PlaySound( instance.lightningBoost );
		}

		public static void PlayMagicSymbol()
        {
			if( instance )
				instance.PlaySound( instance.magicSymbol );
		}

		/// <summary>
		/// Stops all four music tracks first, mainMusic included, so the theme restarts from the
		/// top and never overlaps intro, tutorial or tension music.
		/// </summary>
		public static void PlayMainTheme()
        {
			if( instance )
			{
				instance.StopAnyMusic();
				instance.PlaySound( instance.mainMusic );
			}
		}

		public static void PlayPhantomWallBreak()
        {
			if( instance )
				instance.PlaySound( instance.phntmVineBreak );
		}

		public static void PlayProtoDeath()
        {
			if( instance )
				instance.PlaySound( instance.protoDeath );
		}

		public static void PlayProtoFlick()
        {
			if( instance )
				instance.PlaySound( instance.protoFlick );
		}

		public static void PlayShock()
        {
			if( instance )
				instance.PlaySound( instance.shock );
		}

		public static void PlaySludgeEnter()
        {
			if( instance )
				instance.PlaySound( instance.sludgeRoll );
		}

		public static void PlayTapToPlay()
		{
			if( instance )
				instance.PlaySound( instance.playTouch );
		}

		/// <summary>
		/// The delay is forwarded to Play and defers the gems sound by that amount.
		/// </summary>
		public static void PlayTreasureChestGems( float delay )
        {
			if( instance )
				instance.PlaySound( instance.treasureChestGems, delay );
		}

		public static void PlayTreasureChestOpen()
        {
			if( instance )
				instance.PlaySound( instance.treasureChestOpen );
		}

		/// <summary>
		/// Follows the same one-track rule as PlayMainTheme: the other music is stopped before the
		/// tutorial track starts.
		/// </summary>
		public static void PlayTutorialMusic()
        {
			if( instance )
			{
				instance.StopAnyMusic();
				instance.PlaySound( instance.tutorialMusic );
			}
		}

		public static void PlayTutorialPopup()
        {
			if( instance )
				instance.PlaySound( instance.tutorialPopUp );
		}

		public static void PlayTutorialSuccess()
        {
			if( instance )
				instance.PlaySound( instance.tutorialSuccess );
		}

		public static void PlayWaterEnter()
        {
			if( instance )
				instance.PlaySound( instance.waterRoll );
		}

		public static void StartAmbience()
		{
			if( instance )
				instance.PlaySound( instance.ambWind );
		}

		public static void StartFollowerLoop( float delay )
		{
			if( instance )
				instance.PlaySound( instance.purpleFogLP );
		}

		/// <summary>
		/// Reaches beyond this class. StopAll stops every active CoreAudioSource found in the
		/// scene, not only the fields listed here.
		/// </summary>
		public static void StopAllAudio()
		{
			if( instance )
				instance.StopAll();
		}

		public static void StopTensionMusic()
        {
			if( instance )
				instance.StopSound( instance.tensionMusic );
		}

		

		/// <summary>
		/// Checks goLp for null itself because it writes the transform before PlaySound. The loop
		/// keeps that position until it is moved again.
		/// </summary>
		public static void StartCheckpointGoLoop( Vector3 pos )
        {
			if( instance && instance.goLp != null )
			{
				instance.goLp.transform.position = pos;
				instance.PlaySound( instance.goLp );
			}
        }

		public static void StopCheckpointGoLoop()
        {
			if( instance )
				instance.StopSound( instance.goLp );
		}


        /// <summary>
        /// Used by most entry points. It skips unassigned sources, so an empty field just produces
        /// no sound, and it forwards the delay to CoreAudioSource.Play.
        /// </summary>
        private void PlaySound( CoreAudioSource inSrc, float inDelay = 0.0f )
        {
			if( inSrc != null )
				inSrc.Play( inDelay );
        }

        /// <summary>
        /// Passes the position to the source's PlayAtPosition instead of moving its transform here.
        /// </summary>
        private void PlaySoundAtPosition( CoreAudioSource inSrc, Vector3 inPosition, float inDelay = 0.0f)
        {
            if( inSrc != null )
                inSrc.PlayAtPosition( inPosition, inDelay );
		}

		private void StopSound( CoreAudioSource src )
        {
            if( src != null )
                src.Stop();
		}

		/// <summary>
		/// Pause and Resume are used only by the two music crossfades. Every other sound is ended
		/// with Stop.
		/// </summary>
		private void PauseSound( CoreAudioSource src )
        {
			if( src != null )
				src.Pause();
		}

		private void UnPauseSound( CoreAudioSource src )
        {
			if( src != null )
				src.Resume();
		}

		/// <summary>
		/// Covers only the four music sources. endStinger and all loops are left running, so a
		/// theme change does not cut them.
		/// </summary>
		private void StopAnyMusic()
        {
			StopSound( introMusic );
			StopSound( tutorialMusic );
			StopSound( mainMusic );
			StopSound( tensionMusic );
		}

		/// <summary>
		/// FindObjectsOfType returns only active loaded objects, so sources on inactive objects are
		/// missed and keep their state. It also searches the scene on every call.
		/// </summary>
		private void StopAll()
        {
			CoreAudioSource[] AllCoreAudio = FindObjectsOfType<CoreAudioSource>();
			foreach( var audio in AllCoreAudio )
				audio.Stop();
        }
	}
}
