/*
 * Static sound helpers for the FourGem mini game. Each helper plays or stops one of the scene's
 * audio sources through CoreAudioManager, using the shared instance from the MiniGameAudio base.
 * Every helper that uses a source does nothing while no instance exists, so calls made before the
 * scene's audio object exists have no effect. Music goes through CoreSceneMusic instead and does
 * not need an instance.
 */
namespace MiniGames.FourGem {
using UnityEngine;

public class FourGemAudio : MiniGameAudio<FourGemAudio>
{
    /// <summary>
    /// Each source is assigned in the Inspector; the helpers below pass whatever is set here to
    /// CoreAudioManager.
    /// </summary>
    [Header("Scene Audio Sources")]

    public CoreAudioSource channelSelect;
    public CoreAudioSource ladyBugAppear;
    public CoreAudioSource ladyBugBnceUp;
    public CoreAudioSource ladyBugJump;
    public CoreAudioSource ladyBugVictryHop;
    public CoreAudioSource playerTurn;
    public CoreAudioSource turnStinger;
    public CoreAudioSource bugDiveT1;
    public CoreAudioSource bugDiveT2;
    public CoreAudioSource bugDiveT3;
    public CoreAudioSource bugDiveT4;
    public CoreAudioSource bugDiveT5;
    public CoreAudioSource bugDiveT6;
    public CoreAudioSource ladyBugLp;
    public CoreAudioSource niceTry;
    public CoreAudioSource youWin;
    public CoreAudioSource howToPlay;
    public CoreAudioSource fireworks;

	#region Background Sound
	
	/// <summary>
	/// Restarts the scene music rather than resuming it; RestartMusic makes the same call.
	/// </summary>
	public static void PlayFGMusic()
	{
		CoreSceneMusic.Restart();
	}
	
	public static void  StopFGMusic()
    {
		CoreSceneMusic.Stop();
	}
	
	#endregion
	
	#region Fourgem Interactions - Slots
	
	public static void PlayChannelSelect()
	{
			// instance comes from the MiniGameAudio<FourGemAudio> base and is checked on every
			// call.
			if (instance != null)
			{
				CoreAudioManager.PlaySound(instance.channelSelect);
			}
	}
	
	#endregion

    #region Fourgem LadyBug

    public static void PlayLadyBugAppear()
    {
        if (instance != null)
        {
            CoreAudioManager.PlaySound(instance.ladyBugAppear);
        }
    }
    public static void PlayLadyBugBnceUp()
    {
        if (instance != null)
        {
            CoreAudioManager.PlaySound(instance.ladyBugBnceUp);
        }
    }
    public static void PlayLadyBugJump()
    {
        if (instance != null)
        {
            CoreAudioManager.PlaySound(instance.ladyBugJump);
        }
    }
    public static void PlayLadyBugVictryHop()
    {
        if (instance != null)
        {
            CoreAudioManager.PlaySound(instance.ladyBugVictryHop);
        }
    }

    public static void PlayPlayerTurn()
    {
        if (instance != null)
        {
            CoreAudioManager.PlaySound(instance.playerTurn);
        }
    }

    public static void PlayTurnStinger()
    {
        if (instance != null)
        {
            CoreAudioManager.PlaySound(instance.turnStinger);
        }
    }

    /// <summary>
    /// Each of the six dive sounds has its own source and method, so callers choose one by name.
    /// </summary>
    public static void PlayBugDiveT1()
    {
        if (instance != null)
        {
            CoreAudioManager.PlaySound(instance.bugDiveT1);
        }
    }

    public static void PlayBugDiveT2()
    {
        if (instance != null)
        {
            CoreAudioManager.PlaySound(instance.bugDiveT2);
        }
    }
    public static void PlayBugDiveT3()
    {
        if (instance != null)
        {
            CoreAudioManager.PlaySound(instance.bugDiveT3);
        }
    }
    public static void PlayBugDiveT4()
    {
        if (instance != null)
        {
            CoreAudioManager.PlaySound(instance.bugDiveT4);
        }
    }

    public static void PlayBugDiveT5()
    {
        if (instance != null)
        {
            CoreAudioManager.PlaySound(instance.bugDiveT5);
        }
    }

    public static void PlayBugDiveT6()
    {
        if (instance != null)
        {
            CoreAudioManager.PlaySound(instance.bugDiveT6);
        }
    }
    /// <summary>
    /// Treated as a loop: StopLadyBugLp or StopLoops stops it.
    /// </summary>
    public static void PlayLadyBugLp()
    {
        if (instance != null)
        {
            CoreAudioManager.PlaySound(instance.ladyBugLp);
        }
    }

    public static void StopLadyBugLp()
    {
        if (instance != null)
        {
            CoreAudioManager.StopSound(instance.ladyBugLp);
        }
    }
    #endregion

    #region Fourgem ResultScreen

    public static void PlayNiceTry()
    {
        if (instance != null)
        {
            CoreAudioManager.PlaySound(instance.niceTry);
        }
    }

    public static void PlayYouWin()
    {
        if (instance != null)
        {
            CoreAudioManager.PlaySound(instance.youWin);
        }
    }

    public static void PlayFireworks()
    {
        if (instance != null)
        {
            CoreAudioManager.PlaySound(instance.fireworks);
        }
    }
    #endregion

    #region Fourgem Instructions Screen
    /// <summary>
    /// Also stopped by StopLoops.
    /// </summary>
    public static void PlayHowToPlay()
    {
        if (instance != null)
        {
            CoreAudioManager.PlaySound(instance.howToPlay);
        }
    }

    public static void StopHowToPlay()
    {
        if (instance != null)
        {
            CoreAudioManager.StopSound(instance.howToPlay);
        }
    }

    #endregion


    #region General Methods

    /// <summary>
    /// Stops only the two sources that have stop helpers; other sounds keep playing.
    /// </summary>
    public static void StopLoops()
    {
        StopHowToPlay();
        StopLadyBugLp();
    }
    /// <summary>
    /// Same call as PlayFGMusic.
    /// </summary>
    public static void RestartMusic()
    {
        CoreSceneMusic.Restart();
    }

    #endregion
    

}
}
