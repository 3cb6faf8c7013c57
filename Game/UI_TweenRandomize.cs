/*
 * Every time the object is enabled, collects the child tweeners of the in and out groups and gives
 * each a random start delay between delayMin and delayMax. It can also set their scale to zero
 * first. With both bounds at 0, every delay is 0.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_TweenRandomize : ManagedBehaviour {

	public float					delayMin 				= 0;
	public float 					delayMax				= 0;
	public bool						startAtScaleZero		= true;
	
	public int						inTweenGroup			= 0;		// tween group for open
	public int						outTweenGroup			= 0;		// tween group for close
	
	private List<UITweener>			tweensIn				= new List<UITweener>();
	private List<UITweener>			tweensOut				= new List<UITweener>();
	
	public override void MOnEnable()
	{
		base.MOnEnable();
		
		tweensIn = transform.GetAllChildUITweeners(inTweenGroup);
		tweensOut = transform.GetAllChildUITweeners(outTweenGroup);
		
		Randomize(tweensIn);
		Randomize(tweensOut);
		
	}
	
	private void Randomize(List<UITweener> tweens)
	{
		// This reseeds Unity's global generator from the current millisecond, a value from 0 to
		// 999. Calls within the same millisecond draw the same sequence of delays.
		UnityEngine.Random.InitState(DateTime.Now.Millisecond);
		for (int i = 0; i < tweens.Count; i++)
		{
			if (tweens[i] != null)
			{
				if (startAtScaleZero)
				{
					tweens[i].transform.localScale = CoreSharedUtils.Zero;
				}
				
				// Both bounds are inclusive. For example, 0.1 and 0.3 give delays anywhere from
				// 0.1 to 0.3 seconds.
				float randDelay = UnityEngine.Random.Range(delayMin, delayMax);
				tweens[i].delay = randDelay;
				
			}
		}
		
	}





}
