using System.Collections;
using UnityEngine;

/// <summary>
/// A label that flashes up over a point of the game (a score, gems won): it is placed over the
/// world position as the game camera sees it, rises and fades out over displayTime, and then hides
/// itself, or destroys itself when autoDestruct is set.
/// </summary>
public class UILabel_Flashup : MonoBehaviour
{
	/// <summary>
	/// The UI root the flashup is parented under by the games that spawn it.
	/// </summary>
	public GameObject uiRoot;

	/// <summary>
	/// The camera that sees the world position; none means the position is already a UI one.
	/// </summary>
	public Camera gameCamera;

	public bool autoDestruct;
	public float displayTime = 1f;
	public float riseDistance = 0.1f;

	private UILabel _label;

	private void Awake()
	{
		_label = GetComponent<UILabel>();
		if (uiRoot == null)
		{
			UIRoot root = GetComponentInParent<UIRoot>();
			if (root != null) { uiRoot = root.gameObject; }
		}
	}

	/// <summary>
	/// Shows inText (null keeps the label's own text) where the flashup stands.
	/// </summary>
	public void ShowFlashup(string inText)
	{
		Show(inText, transform.position);
	}

	/// <summary>
	/// Shows inText (null keeps the label's own text) over inWorldPosition.
	/// </summary>
	public void ShowFlashup(string inText, Vector3 inWorldPosition)
	{
		Vector3 position = inWorldPosition;
		if (gameCamera != null)
		{
			Camera uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
			if (uiCamera != null)
			{
				Vector3 screen = gameCamera.WorldToScreenPoint(inWorldPosition);
				position = uiCamera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
				position.z = transform.position.z;
			}
		}
		Show(inText, position);
	}

	private void Show(string inText, Vector3 inPosition)
	{
		if (_label == null) { _label = GetComponent<UILabel>(); }
		if (inText != null && _label != null) { _label.text = inText; }

		gameObject.SetActive(true);
		transform.position = inPosition;
		StopAllCoroutines();
		StartCoroutine(Flash(inPosition));
	}

	private IEnumerator Flash(Vector3 inStart)
	{
		float time = 0f;
		while (time < displayTime)
		{
			float t = displayTime > 0f ? time / displayTime : 1f;
			transform.position = inStart + Vector3.up * (riseDistance * t);
			if (_label != null) { _label.alpha = 1f - t; }
			yield return null;
			time += Time.deltaTime;
		}

		if (_label != null) { _label.alpha = 0f; }
		if (autoDestruct)
		{
			Destroy(gameObject);
		}
		else
		{
			gameObject.SetActive(false);
			if (_label != null) { _label.alpha = 1f; }
		}
	}
}
