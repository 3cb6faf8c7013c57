/*
 * On start, hides its object in fake server mode unless isDisabled is false, then asks a parent
 * UIGrid to reposition.
 */
using UnityEngine;

public class DisableOnFakeServer : MonoBehaviour
{
	public bool isDisabled = true;

	private void Start()
	{
		if (NetworkManager.IsFakeServerMode)
		{
			SharedUtils.SetActiveUI(base.gameObject, !isDisabled);
		}
		UIGrid componentInParent = GetComponentInParent<UIGrid>();
		if (componentInParent != null)
		{
			componentInParent.repositionNow = true;
		}
	}
}
