/*
 * Drives a photo card that downloads an image by def ID, slides horizontally on and off screen,
 * and opens a focus window on demand. Setup creates the position tween once, then starts the
 * download plus a coroutine that resizes the photo after it arrives. Each Tween method sets
 * from/to around zero with a 1200-unit horizontal offset and marks the card busy through canTween.
 * It also starts coroutines that re-enable tweening after the 0.3-second duration and, for
 * outgoing slides, drop the texture at that time.
 */
using System.Collections;
using UnityEngine;

public class UI_Btn_FactPhoto : ManagedBehaviour
{
	public UI_DownloadAndAssignImage imageDownloader;

	public bool isShowing;

	private TweenPosition _tween;

	/// <summary>
	/// False while a slide is playing, and set back to true by WaitAndEnableTween once the duration
	/// has passed.
	/// </summary>
	private bool _canTween = true;

	private Vector3 _tweenDistance = new Vector3(1200f, 0f);

	private float _tweenTime = 0.3f;

	public bool canTween
	{
		get
		{
			return _canTween;
		}
	}

	public override void MOnEnable()
	{
		base.MOnEnable();
	}

	public void Setup(string imageDefID)
	{
		// The tween is only added on the first Setup, so later calls reuse it with the same
		// duration.
		if (_tween == null)
		{
			_tween = gameObject.AddComponent<TweenPosition>();
			_tween.duration = _tweenTime;
		}
		imageDownloader.textureToAssign = imageDefID;
		imageDownloader.MOnEnable();
		GCR.instance.StartCoroutine(ResizePhoto());
	}

	private IEnumerator ResizePhoto()
	{
		// Polls each frame until the downloaded texture is assigned, waits one more frame, then
		// forces the size to 418 by 247.
		while (imageDownloader.texture.mainTexture == null)
		{
			yield return null;
		}
		yield return null;
		imageDownloader.texture.width = 418;
		imageDownloader.texture.height = 247;
	}

	public void FocusPhoto()
	{
		// Nothing opens until a texture has loaded.
		if (imageDownloader.texture.mainTexture != null)
		{
			AJPWWindowManager.OpenWindow<UI_Window_PhotoFocus>("UI_Window_PhotoFocus", delegate(UI_Window_PhotoFocus window)
			{
				if ((bool)window)
				{
					window.SetupPhoto(imageDownloader.texture.mainTexture);
				}
			});
		}
	}

	public void TweenOutRight()
	{
		isShowing = false;
		_tween.from = Vector3.zero;
		_tween.to = _tweenDistance;
		_tween.ResetToBeginning();
		_tween.PlayForward();
		_canTween = false;
		GCR.instance.StartCoroutine(WaitAndCleanupTexture());
		GCR.instance.StartCoroutine(WaitAndEnableTween());
	}

	public void TweenOutLeft()
	{
		isShowing = false;
		_tween.from = Vector3.zero;
		// The negated offset sends the card to -1200 on x.
		_tween.to = _tweenDistance * -1f;
		_tween.ResetToBeginning();
		_tween.PlayForward();
		_canTween = false;
		GCR.instance.StartCoroutine(WaitAndCleanupTexture());
		GCR.instance.StartCoroutine(WaitAndEnableTween());
	}

	public void TweenInLeft()
	{
		isShowing = true;
		_tween.from = _tweenDistance;
		_tween.to = Vector3.zero;
		_tween.ResetToBeginning();
		_tween.PlayForward();
		_canTween = false;
		GCR.instance.StartCoroutine(WaitAndEnableTween());
	}

	public void TweenInRight()
	{
		isShowing = true;
		_tween.from = _tweenDistance * -1f;
		_tween.to = Vector3.zero;
		_tween.ResetToBeginning();
		_tween.PlayForward();
		_canTween = false;
		GCR.instance.StartCoroutine(WaitAndEnableTween());
	}

	private IEnumerator WaitAndCleanupTexture()
	{
		yield return new WaitForSeconds(_tweenTime);
		imageDownloader.texture.mainTexture = null;
	}

	private IEnumerator WaitAndEnableTween()
	{
		yield return new WaitForSeconds(_tweenTime);
		_canTween = true;
	}
}
