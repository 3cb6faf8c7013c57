/*
 * Helpers that play, stop or rewind NGUI tweens picked by group number among a GameObject and its
 * children, plus a hover test and a DOTween player keyed by group ID. Each GameObject overload
 * first gathers the matching tweeners with GetComponentsInChildren, then applies its change to
 * that list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

// Similar to our SharedUtils contents, but for functionality specific to being UI controls.
public static class UIUtils
{
	/// <summary>
	/// Tween groups that generic windows share; 0 is every tween's default group, so these start at 1.
	/// </summary>
	public enum GENERIC_TWEEN_GROUP
	{
		FLYIN = 1,
		FLYOUT_IN_ONLY
	}

	/// <summary>
	/// Tween groups of a single list item: entering, and the completed flourish.
	/// </summary>
	public enum TWEEN_ID
	{
		SINGLE_ITEM_ENTER = 1,
		SINGLE_ITEM_COMPLETE
	}

	/// <summary>
	/// Uses the tween's own GameObject and group, so every tween under that object sharing the
	/// group plays with it.
	/// </summary>
	public static void PlayTweenGroup( UITweener tween, bool forward = true, bool startOver = true, float delay = -1, bool logVerbose = false )
	{
		PlayTweenGroup( tween.gameObject, tween.tweenGroup, forward, startOver, delay, logVerbose );
	}

	public static void PlayTweenGroup( GameObject gameObject, int tweenGroup, bool forward = true, bool startOver = true, float delay = -1, bool logVerbose = false, float randMin = -1, float randMax = -1 )
	{
		// Find the tweens
		List<UITweener> allTweens = new List<UITweener>();
		UITweener[] aTweens = gameObject.GetComponentsInChildren<UITweener>();
		foreach( UITweener tween in aTweens )
		{
			if( tween.tweenGroup == tweenGroup )
			{
				allTweens.Add( tween );
			}
		}

		// startOver sets tweenFactor to 0 when playing forward or 1 when playing backward, so each
		// tween restarts from the matching end; a negative delay keeps each tween's existing
		// delay.
		if( startOver )
		{
			float factor = 0;
			if ( !forward )
			{
				factor = 1;
			}
			
			// Setup and play them
			for( int tIndex = 0; tIndex < allTweens.Count; ++tIndex )
			{
				UITweener tween = allTweens[ tIndex ];
				if (delay >= 0)
				{
					tween.delay = delay;
				}
				tween.tweenFactor = factor;
				tween.Play( forward );
			}
		}
		else
		{
			for( int tIndex = 0; tIndex < allTweens.Count; ++tIndex )
			{
				UITweener tween = allTweens[tIndex];
				tween.Play( forward );

				// Without startOver, tweens carry on from their current factor; when both randMin
				// and randMax are given, each tween gets a random duration in that range, set
				// after Play.
				if ( randMin != -1 && randMax != -1 )
				{
					tween.duration = UnityEngine.Random.Range(randMin, randMax);
				}
			}
		}
	}

	public static void StopTweenGroup( GameObject gameObject, int tweenGroup, bool resetToFrom = false )
	{
		// Find the tweens
		List<UITweener> allTweens = new List<UITweener>();
		UITweener[] aTweens = gameObject.GetComponentsInChildren<UITweener>();
		foreach( UITweener tween in aTweens )
		{
			if( tween.tweenGroup == tweenGroup )
			{
				allTweens.Add( tween );
			}
		}

		for( int tIndex = 0; tIndex < allTweens.Count; ++tIndex )
		{
			UITweener tween = allTweens[ tIndex ];
			// Rewinding before disabling leaves the stopped tween showing its starting state.
			if ( resetToFrom )
			{
				tween.ResetToBeginning();
			}
			tween.enabled = false;
		}
	}

	public static void ResetTweenGroupToBeginning( GameObject gameObject, int tweenGroup )
	{
		UITweener[] aTweens = gameObject.GetComponentsInChildren<UITweener>();
		foreach( UITweener tween in aTweens )
		{
			if( tween.tweenGroup == tweenGroup )
			{
				tween.ResetToBeginning();
			}
		}
	}

	public static bool InputOverUI{
		get{
			// True whenever the hovered object differs from UICamera.fallThrough.
			return ((UICamera.hoveredObject != UICamera.fallThrough));
		}
	}

	public static void PlayTweenGroup( object groupID, bool forward = true, bool startOver = false )
	{
		// Rewinding first makes the group restart from the beginning instead of resuming.
		if (startOver)
			DOTween.Rewind(groupID);

		if(forward)
			DOTween.PlayForward(groupID);
		else
			DOTween.PlayBackwards(groupID);

	}

}
