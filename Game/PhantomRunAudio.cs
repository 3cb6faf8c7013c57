/*
 * Static wrapper over AudioManager.instance that maps game events to fixed music and sound define
 * strings. Most calls do nothing when the manager is missing, and the sound helpers go through
 * PlaySound or StopSound, which log a warning in that case. Helpers returning a RuntimeAudioObject
 * hand the playing object to their caller; the checkpoint chant is kept in a static field instead,
 * and the eye popper and follower loops are stopped by define rather than by reference.
 */
using UnityEngine;
using MiniGames;

public static class PhantomRunAudio
{
	#region Audio

	/// <summary>
	/// Set by StartCheckpointGoLoop and stopped by StopCheckpointGoLoop; null until the first
	/// start.
	/// </summary>
	static RuntimeAudioObject _goChant = null;

	/// <summary>
	/// Ends both active sound objects and active music objects; with no manager it does nothing.
	/// </summary>
	public static void StopAllAudio()
	{
		if (AudioManager.instance == null)
		{
			return;
		}

		AudioManager.instance.KillAllActiveAudioObjects();
		AudioManager.instance.KillAllActiveMusicObjects(true);
	}

	// music control

	public static void PlayIntroMusic()
	{
		// Calls made before the manager exists are ignored rather than failing.
		if (AudioManager.instance == null)
		{
			return;
		}

		AudioManager.instance.PlayMusic("20213");
	}

	public static void PlayTutorialMusic()
	{
		if (AudioManager.instance == null)
		{
			return;
		}

		AudioManager.instance.PlayMusic("20210");
	}

	public static void PlayMainTheme()
	{
		if (AudioManager.instance == null)
		{
			return;
		}

		AudioManager.instance.PlayMusic("19030");
	}

	/// <summary>
	/// Pauses the main define and resumes the tension define; CrossFadeFromTensionToMainMusic
	/// pauses and resumes the same two defines the other way round, so the pair toggles between
	/// them.
	/// </summary>
	public static void CrossFadeFromMainToTensionMusic()
	{
		if (AudioManager.instance == null)
		{
			return;
		}

		AudioManager.instance.PauseMusicWithDefID("19030");
		AudioManager.instance.ResumeMusicWithDefID("20448");
	}

	public static void CrossFadeFromTensionToMainMusic()
	{
		if (AudioManager.instance == null)
		{
			return;
		}

		AudioManager.instance.PauseMusicWithDefID("20448");
		AudioManager.instance.ResumeMusicWithDefID("19030");
	}

	/// <summary>
	/// Pauses the tension define only; no other music is resumed.
	/// </summary>
	public static void StopTensionMusic()
	{
		AudioManager.instance.PauseMusicWithDefID("20448");
	}

	// general sounds

	public static RuntimeAudioObject PlaySound(string inDefine, Vector3 inPosition = new Vector3(), Transform inParent = null, float inDelay = 0f)
	{
		// Central helper for every sound below: with a manager and a non-empty define it forwards
		// position, parent and delay to AudioManager.PlaySound with the remaining arguments fixed,
		// and returns the object; otherwise it logs a warning and returns null. The default
		// position is the zero vector, so PlaySound with one argument plays at (0,0,0) with no
		// parent.
		RuntimeAudioObject result = null;

		if (AudioManager.instance != null)
		{
			if (!string.IsNullOrEmpty(inDefine))
			{
				result = AudioManager.instance.PlaySound(inDefine, inPosition, inParent, inDelay, true, null, null, true);
			}
			else
			{
				Dbg.LogWarning("Phantom Runner: SFX is null: " + inDefine);
			}
		}
		else
		{
			Dbg.LogWarning("Phantom Runner: AudioManager.instance is null");
		}

		return result;
	}

	public static void StopSound(string inDefine)
	{
		// Stops just the oldest active object with this define, so if a loop was started twice,
		// one call leaves the newer one playing and a second call is needed. An empty define is
		// ignored with no warning, unlike PlaySound.
		if (AudioManager.instance != null)
		{
			if (!string.IsNullOrEmpty(inDefine))
			{
				AudioManager.instance.KillOldestActiveAudioObjectWithDefID(inDefine);
			}
		}
		else
		{
			Dbg.LogWarning("Phantom Runner: AudioManager.instance is null");
		}
	}

	// Ambience

	public static RuntimeAudioObject StartAmbience()
	{
		// Returns the playing object; this class keeps no reference to it.
		return PlaySound("19600");
	}

	// Boulder
	
	public static void PlayBoulderExplode(Vector3 inPosition)
	{
		PlaySound("19036", inPosition);
	}

	// Checkpoint

	public static void PlayCheckpointBalloons()
	{
		PlaySound("19044");
	}

	public static void PlayCheckpointCheer()
	{
		PlaySound("19049");
	}

	public static void PlayCheckpointGo()
	{
		PlaySound("19632");
	}

	public static void StartCheckpointGoLoop()
	{
		// Stores null when the manager is missing, since PlaySound then returns null.
		_goChant = PlaySound("19048");
	}

	public static void StopCheckpointGoLoop()
	{
		// Skips the stop when no chant was ever stored.
		if (_goChant != null)
		{
			_goChant.Stop(false);
		}
	}

	// Gem

	public static void PlayGemCounter()
	{
		PlaySound("19040");
	}

	// LightningBooster

	public static void PlayLightningBoost()
	{
		PlaySound("19038");
	}

	public static RuntimeAudioObject StartLightningLoop(Transform inParent)
	{
		// Zero position plus a parent transform; the object is returned so the caller can stop it,
		// as no stop helper exists here for this define.
		return PlaySound("19041", Vector3.zero, inParent);
	}

	// Player

	public static void PlayCageBreaking(Vector3 inPosition)
	{
		PlaySound("19045", inPosition);
	}

	// Watcher

	public static RuntimeAudioObject StartWatcherLoop(Transform inParent)
	{
		// Like StartLightningLoop, stopping is left to the returned object.
		return PlaySound("19042", Vector3.zero, inParent);
	}

	public static RuntimeAudioObject StartWatcherBlockedLoop(Transform inParent)
	{
		return PlaySound("19588", Vector3.zero, inParent);
	}

	// Treasures

	public static void PlayTreasureChestOpen(Vector3 inPosition)
	{
		PlaySound("19035", inPosition);
	}

	public static void PlayTreasureChestGems(Vector3 inPosition, float inDelay)
	{
		// inDelay is forwarded as PlaySound's delay argument; helpers without a delay parameter
		// use 0.
		PlaySound("19783", inPosition, null, inDelay);
	}

	// Player Actions

	// Bridge

	public static void PlayBridgeDropped(Vector3 inPosition)
	{
		PlaySound("19039", inPosition);
	}

	public static void PlayBridgeLowered(Vector3 inPosition)
	{
		PlaySound("19043", inPosition);
	}

	public static void PlayBridgeRaised(Vector3 inPosition)
	{
		PlaySound("19050", inPosition);
	}

	public static void PlayBridgeRopeCut(Vector3 inPosition)
	{
		PlaySound("19037", inPosition);
	}

	// Boomseed

	public static void PlayBoomseedPluck(Vector3 inPosition)
	{
		PlaySound("19034", inPosition);
	}

	public static void PlayBoomseedExplode(Vector3 inPosition)
	{
		PlaySound("19033", inPosition);
	}

	public static void PlayBoomseedDropped(Vector3 inPosition)
	{
		PlaySound("19586", inPosition);
	}

	public static void PlayBoomseedTossed(Vector3 inPosition)
	{
		PlaySound("19584", inPosition);
	}

	// Boomseed stretch

	public static RuntimeAudioObject PlayBoomseedStretch(Transform inTransform)
	{
		// Returns the playing object, parented to inTransform at zero position.
		return PlaySound("19751", Vector3.zero, inTransform);
	}


	public static void PlayBoomseedTreeShake(Vector3 inPosition)
	{
		PlaySound("19595", inPosition);
	}

	// Proto flick

	public static void PlayProtoFlick(Vector3 inPosition)
	{
		PlaySound("19585", inPosition);
	}

	// Proto death

	public static void PlayProtoDeath(Vector3 inPosition)
	{
		PlaySound("19587", inPosition);
	}

	// Phantom wall break

	public static void PlayPhantomWallBreak(Vector3 inPosition)
	{
		PlaySound("19596", inPosition);
	}

	public static RuntimeAudioObject StartProtoLoop(Transform inParent)
	{
		return PlaySound("20218", Vector3.zero, inParent);
	}

	// Squid

	public static RuntimeAudioObject StartPhantomSquidIdleLoop(Transform inParent)
	{
		return PlaySound("19614", Vector3.zero, inParent);
	}

	public static RuntimeAudioObject StartPhantomSquidGrabLoop(Transform inParent)
	{
		return PlaySound("19615", Vector3.zero, inParent);
	}

	// Hexxon

	public static RuntimeAudioObject StartPhantomSquidBridgeLoop(Transform inParent)
	{
		return PlaySound("19613", Vector3.zero, inParent);
	}

	// Player

	public static void PlayAvatarRoll(Transform inParent)
	{
		// Parented one-shots like this discard the returned object; they could be stopped only
		// through StopSound with the same define.
		PlaySound("19635", Vector3.zero, inParent);
	}

	// Avatar

	public static void PlayDangerStinger()
	{
		PlaySound("19719");
	}

	// water and slime

	public static void PlaySludgeEnter(Transform inParent)
	{
		PlaySound("19801", Vector3.zero, inParent);
	}

	public static void PlayWaterEnter(Transform inParent)
	{
		PlaySound("19802", Vector3.zero, inParent);
	}

	// UI

	// Tutorial

	public static void PlayTutorialPopup()
	{
		PlaySound("19733");
	}

	public static void PlayTutorialSuccess()
	{
		PlaySound("19643");
	}

	public static void PlayTutorialSwipe(Transform inParent)
	{
		PlaySound("19644", Vector3.zero, inParent);
	}

	// Aftergame

	public static void PlayEndGameStinger()
	{
		PlaySound("19728");
	}

	// Gui

	public static void PlayTapToPlay()
	{
		PlaySound("19730");
	}

	public static void PlayBatPop()
	{
		PlaySound("19778");
	}

	public static void PlayFireworkYellow()
	{
		PlaySound("19777");
	}

	public static void PlayFireworkRed()
	{
		PlaySound("19780");
	}

	public static void PlayFireworkBlue()
	{
		PlaySound("19781");
	}

	public static void PlayHighScoreReached()
	{
		PlaySound("19779");
	}

	// Eye popper

	/// <summary>
	/// Player pokes the eye
	/// </summary>
	public static void PlayEyePopperPoked()
	{
		PlaySound("19793");
	}

	/// <summary>
	/// When eye lowers into the ground
	/// </summary>
	public static void PlayEyePopperLower()
	{
		PlaySound("19797");
	}

	/// <summary>
	/// When eye pops back out of the ground
	/// </summary>
	public static void PlayEyePopperRise()
	{
		PlaySound("19795");
	}

	/// <summary>
	/// WHen we enter eye popper zone
	/// </summary>
	public static void StartEyePopperLoop(float inDelay)
	{
		// No reference is kept; StopEyePopperLoop finds the sound through StopSound using the same
		// define.
		PlaySound("19794", Vector3.zero, null, inDelay);
	}

	public static void StopEyePopperLoop()
	{
		StopSound("19794");
	}

	// END EYE POPPER

	// Follower

	public static void PlayFollowerStinger()
	{
		PlaySound("19799");
	}

	public static void PlayFollowerEnter(Transform inTransform)
	{
		PlaySound("19796", Vector3.zero, inTransform);
	}

	public static RuntimeAudioObject StartFollowerLoop(Transform inTransform, float inDelay)
	{
		// Returns the object and can also be stopped by define via StopFollowerLoop, which stops
		// the oldest match.
		return PlaySound("19798", Vector3.zero, inTransform, inDelay);
	}

	public static void StopFollowerLoop()
	{
		StopSound("19798");
	}

	// Features

	/// <summary>
	/// Checkpoint "Magic" sound
	/// </summary>
	public static void PlayMagicSymbol()
	{
		PlaySound("20219");
	}

	/// <summary>
	/// Boulder shock
	/// </summary>
	public static void PlayShock(Transform inParent)
	{
		PlaySound("20449", Vector3.zero, inParent);
	}

	// firework

	public static void PlayFireworkBlue(Vector3 inPosition, float inDelay)
	{
		// Same define as the parameterless PlayFireworkBlue; this overload adds a position and a
		// start delay.
		PlaySound("19781", inPosition, null, inDelay);
	}


	public static void PlayFireworkRed(Vector3 inPosition, float inDelay)
	{
		// Overload of PlayFireworkRed with the same define.
		PlaySound("19780", inPosition, null, inDelay);
	}

	public static void PlayFireworkYellow(Vector3 inPosition, float inDelay)
	{
		PlaySound("19777", inPosition, null, inDelay);
	}

	#endregion

}
