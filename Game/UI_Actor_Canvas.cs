using UnityEngine;

/// <summary>
/// The screen-space canvas that holds every actor's name bar and chat UI (UI_Actor). Actors parent
/// their UI under it; the camera hides it in hot-spot mode.
/// </summary>
public class UI_Actor_Canvas : MonoBehaviour
{
	public static UI_Actor_Canvas instance { get; private set; }

	public Canvas canvas;

	public Canvas Canvas
	{
		get
		{
			return canvas;
		}
	}

	private void Awake()
	{
		instance = this;
		if (canvas == null)
		{
			canvas = GetComponent<Canvas>();
			if (canvas == null)
			{
				canvas = gameObject.AddComponent<Canvas>();
			}
		}
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
