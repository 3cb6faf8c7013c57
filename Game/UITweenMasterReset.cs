/*
 * On each enable, rewinds every listed position, rotation, scale, alpha and transform tween and
 * plays it forward, so these animations restart whenever the object is shown again. Each list is
 * skipped when null, and the scale, alpha and transform lists also skip null entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITweenMasterReset : MonoBehaviour {

	public List<TweenPosition> m_posTweens = new List<TweenPosition>();
	public List<TweenRotation> m_rotTweens = new List<TweenRotation>();
	public List<TweenScale> m_scaleTweens = new List<TweenScale>();
	public List<TweenAlpha> m_alphaTweens = new List<TweenAlpha>();
	public List<TweenTransform> m_transTweens = new List<TweenTransform>();

	public void OnEnable()
	{
		if( m_posTweens != null )
		{
			foreach( TweenPosition tween in m_posTweens )
			{
				tween.ResetToBeginning();
				// Play(true) runs the tween forward from the start it was just reset to.
				tween.Play(true);
			}
		}
		if( m_rotTweens != null )
		{
			foreach( TweenRotation tween in m_rotTweens )
			{
				tween.ResetToBeginning();
				tween.Play(true);
			}
		}
		if( m_scaleTweens != null )
		{
			foreach( TweenScale tween in m_scaleTweens )
			{
				if( tween != null )
				{
					tween.ResetToBeginning();
					tween.Play(true);
				}
			}
		}
		if( m_alphaTweens != null )
		{
			foreach( TweenAlpha tween in m_alphaTweens )
			{
				if( tween != null )
				{
					tween.ResetToBeginning();
					tween.Play(true);
				}
			}
		}
		if( m_transTweens != null )
		{
			foreach( TweenTransform tween in m_transTweens )
			{
				if( tween != null )
				{
					tween.ResetToBeginning();
					tween.Play(true);
				}
			}
		}
	}
}
