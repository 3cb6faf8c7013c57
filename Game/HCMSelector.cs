/*
 * Base for panels that slide in and out through the UITweener components on the same object, keyed
 * by a show flag that can also be flipped in the inspector. Update compares show with its last
 * value and calls Show or Hide on a change; both write lastShow themselves so they are not run
 * twice. The static Instance, set in Start, lets selection buttons reach the live panel of each
 * subclass type.
 */
using UnityEngine;

public class HCMSelector<T> : MonoBehaviour where T : MonoBehaviour
{
	public bool show = true;
	private bool lastShow = true;

	private UITweener[] _tweens;
	private static T _instance;

	public bool IsShowing { get { return show; } }
	public static T Instance { get { return _instance; } }

	// ---------------------------------------------------
	protected virtual void Start()
	{
		_instance = this as T;

		_tweens = GetComponents<UITweener> ();
		lastShow = show;
	}

	// ---------------------------------------------------
	void Update()
	{
		if (show != lastShow)
		{
			if (show)
			{
				Show ();
			}
			else
			{
				Hide ();
			}
		}

		lastShow = show;
	}

	// ---------------------------------------------------
	[ContextMenu("Show")]
	public virtual void Show()
	{
		show = true;
		lastShow = show;
		TweensPlayForward ();
	}

	// ---------------------------------------------------
	[ContextMenu("Hide")]
	public virtual void Hide()
	{
		show = false;
		lastShow = show;
		TweensPlayReverse ();
	}

	// -----------------------------------
	public void ForceHide()
	{
		show = false;
		lastShow = show;

		for (int a = 0; a < _tweens.Length; ++a)
		{
			_tweens [a].ResetToBeginning ();
		}
	}

	// ---------------------------------------------------
	private void TweensPlayForward ()
	{
		for (int a = 0; a < _tweens.Length; ++a)
		{
			_tweens [a].PlayForward ();
		}
	}

	// ---------------------------------------------------
	private void TweensPlayReverse ()
	{
		for (int a = 0; a < _tweens.Length; ++a)
		{
			_tweens [a].PlayReverse ();
		}
	}
}
