/*
 * Each time this component is enabled, waits waitTime seconds on the shared GCR runner, then turns
 * the target off and back on.
 */
using UnityEngine;
using System.Collections;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_RefreshObj : ManagedBehaviour
{
	public GameObject target;
	public float waitTime;

	public override void MOnEnable()
	{
		base.MOnEnable();

		GCR.instance.StartCoroutine(Refresh());
	}

	private IEnumerator Refresh()
	{
		yield return new WaitForSeconds(waitTime);

		SharedUtils.SetActiveUI(target, false);
		SharedUtils.SetActiveUI(target, true);
	}
}
