using UnityEngine;

/// <summary>
/// The spinner shown over an actor while its model and clothes are loading.
/// </summary>
public class UI_Actor_LoadingSpiral : MonoBehaviour
{
	public GameObject groupLoadingSpiral;
	public float spinSpeed = 360f;

	private void Awake()
	{
		if (groupLoadingSpiral == null)
		{
			groupLoadingSpiral = gameObject;
		}
	}

	public void SetLoadingSpiralActive(bool inActive)
	{
		if (groupLoadingSpiral != null)
		{
			groupLoadingSpiral.SetActive(inActive);
		}
	}

	private void Update()
	{
		if (groupLoadingSpiral != null && groupLoadingSpiral.activeSelf)
		{
			groupLoadingSpiral.transform.Rotate(0f, 0f, -spinSpeed * Time.deltaTime);
		}
	}
}
