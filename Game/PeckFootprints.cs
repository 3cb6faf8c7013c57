/*
 * Plays a staggered entrance on a set of footprint textures, then fades them out on demand. On
 * enable it takes the TweenColor and TweenScale on its own object as templates and copies them
 * onto every footprint, each delayed by its index times fadeDelay. It also gives each footprint an
 * endless alpha pulse between 0.5 and 1. FadeSteps walks the alpha tweens collected during enable,
 * turns each pulse into a single fade to zero and hides both glimmer objects.
 */
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class PeckFootprints : ManagedBehaviour
{
	public GameObject glimmer;
	public GameObject glimmerBlocker;
	public UITexture[] footPrints;

	private TweenColor masterColorTween;
	private TweenScale masterScaleTween;

	/// <summary>
	/// Seconds between successive footprints; with 0.1 the footprint at index 2 starts its tweens
	/// 0.2 s after the first.
	/// </summary>
	public float fadeDelay = 0.1f;

	/// <summary>
	/// Filled by CreateSteps and read by FadeSteps, so FadeSteps only reaches footprints set up by
	/// an earlier enable.
	/// </summary>
	private List<TweenAlpha> allAlphaTweens = new List<TweenAlpha>();

	public override void OnEnable()
	{
		base.OnEnable();

		// Unity's overloaded bool treats a missing or destroyed component as false, so the lookup
		// runs only while the field is unset.
		if (!masterColorTween)
		{
			masterColorTween = gameObject.GetComponent<TweenColor>();
		}
		if (!masterScaleTween)
		{
			masterScaleTween = gameObject.GetComponent<TweenScale>();
		}

		// CreateSteps copies from the master tweens, so it has to run after they are fetched.
		CreateSteps();
	}

	void CreateSteps()
	{
		for (int i = 0; i < footPrints.Length; i++)
		{
			float delay = i * fadeDelay;
			GameObject footPrintObj = footPrints[i].gameObject;

			TweenColor colorTween = footPrintObj.GetComponent<TweenColor>();
			TweenScale scaleTween = footPrintObj.GetComponent<TweenScale>();
			// Tweens left on a footprint by an earlier enable are reused instead of adding another
			// component.
			if (colorTween == null)
			{
				colorTween = footPrintObj.AddComponent<TweenColor>();
			}
			if (scaleTween == null)
			{
				scaleTween = footPrintObj.AddComponent<TweenScale>();
			}

			//copy the master color tween
			colorTween.from = masterColorTween.from;
			colorTween.to = masterColorTween.to;
			colorTween.duration = masterColorTween.duration;
			colorTween.animationCurve = masterColorTween.animationCurve;
			colorTween.delay = delay;
			// The start color is applied at once so the footprint does not show its old color
			// while it waits out its delay.
			footPrints[i].color = colorTween.from;

			//copy the master scale tween
			scaleTween.from = masterScaleTween.from;
			scaleTween.to = masterScaleTween.to;
			scaleTween.duration = masterScaleTween.duration;
			scaleTween.animationCurve = masterScaleTween.animationCurve;
			scaleTween.delay = delay;
			footPrints[i].transform.localScale = scaleTween.from;

			// Rewinding before Play makes a later enable replay each tween from its from value.
			scaleTween.ResetToBeginning();
			scaleTween.Play(true);
			colorTween.ResetToBeginning();
			colorTween.Play(true);

			//pulsing alpha
			TweenAlpha alphaTween = footPrintObj.GetComponent<TweenAlpha>();
			if (alphaTween == null)
			{
				alphaTween = footPrintObj.AddComponent<TweenAlpha>();
			}
			alphaTween.delay = delay;
			// PingPong swings the alpha 0.5 to 1 and back again for as long as the tween runs,
			// each half taking 0.5 s.
			alphaTween.style = UITweener.Style.PingPong;
			alphaTween.duration = 0.5f;
			alphaTween.from = 0.5f;
			alphaTween.to = 1f;
			alphaTween.Play(true);

			allAlphaTweens.Add(alphaTween);
		}
	}

	public void FadeSteps()
	{
		for (int i = 0; i < allAlphaTweens.Count; i++)
		{
			// Once ends the pulse after a single pass.
			allAlphaTweens[i].style = UITweener.Style.Once;
			UITexture footPrint = allAlphaTweens[i].gameObject.GetComponent<UITexture>();
			// Fading from the alpha now shown avoids a jump; a footprint caught at 0.75 fades from
			// 0.75 to 0 over 1 s.
			allAlphaTweens[i].from = footPrint.color.a;
			allAlphaTweens[i].to = 0f;
			// With no delay every footprint fades together rather than staggered.
			allAlphaTweens[i].delay = 0f;
			allAlphaTweens[i].duration = 1f;
			allAlphaTweens[i].Play(true);
		}

		glimmer.SetActive(false);
		glimmerBlocker.SetActive(false);
	}
}
