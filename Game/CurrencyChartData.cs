/*
 * Describes a currency's UI placement and an optional attachment prefab. SpawnAttachment is a
 * coroutine that loads the prefab from the currency's bundle, places it under a parent, and resets
 * its local position and rotation.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class CurrencyDef : BaseDef
{
	public float uiScale;
	public string bundleID;
	public bool hasAttachment;
	public Vector3 uiRotation = CoreSharedUtils.Zero;
	public Vector3 uiPosition = CoreSharedUtils.Zero;

	public override void LoadEntry()
	{
		base.LoadEntry();
		uiScale					= LoadFloat("UIScale");
		uiRotation				= LoadVector3("UIRotation");
		uiPosition				= LoadVector3("UIPosition");
		hasAttachment			= LoadBool("HasAttachment", false);
		bundleID				= LoadString("BundleID", "Missing");
	}

	public IEnumerator SpawnAttachment(GameObject parent)
	{
		// Ends at once, with nothing spawned, when the def has no attachment or no BundleManager
		// exists.
		if (!hasAttachment || BundleManager.instance == null)
		{
			yield break;
		}

		GameObject asset = null;
		string path = "";

		path = bundleID + "/Attachment/";
		// The load runs as a nested coroutine on GCR, and the callback fills asset with the
		// instantiated object.
		yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<GameObject>(path, loadedAsset => asset = loadedAsset, BundleLoadType.InstantiateAsset, queue: BundleQueue.UI));

		if (asset == null)
		{
			yield break;
		}

		if (parent != null)
		{
			// With no parent the object stays at the scene root, and the zeroed local values below
			// act as world values.
			asset.transform.parent = parent.transform;
		}

		asset.transform.localPosition = CoreSharedUtils.Zero;
		asset.transform.localRotation = CoreSharedUtils.Identity;
	}
}

public class CurrencyChartData : ChartDataObject<CurrencyDef, CurrencyChartData>
{

}
