using DG.Tweening;
using UnityEngine;

/// <summary>
/// A tween set up on an object in the editor: after delay it scales the object from its own scale
/// to targetScale over duration and back (loops times; -1 keeps going). It plays when enabled if
/// autoPlay is set, or on PlayTween; disabling the component stops it and restores the scale.
/// </summary>
public class DOTweenAnimator : MonoBehaviour
{
	public float delay;
	public float duration = 1f;
	public Vector3 targetScale = new Vector3(1.1f, 1.1f, 1f);
	public int loops = -1;
	public bool autoPlay = true;

	private Vector3 _restScale;
	private bool _hasRestScale;
	private Tween _tween;

	private void OnEnable()
	{
		if (autoPlay)
		{
			PlayTween();
		}
	}

	private void OnDisable()
	{
		StopTween();
	}

	public void PlayTween()
	{
		StopTween();
		if (!_hasRestScale)
		{
			_restScale = transform.localScale;
			_hasRestScale = true;
		}
		_tween = transform.DOScale(targetScale, duration).SetDelay(delay).SetLoops(loops, LoopType.Yoyo);
	}

	public void StopTween()
	{
		if (_tween != null)
		{
			_tween.Kill();
			_tween = null;
		}
		if (_hasRestScale)
		{
			transform.localScale = _restScale;
		}
	}
}
