/*
 * Downloads and places bundled prefabs according to calendar availability. At start, each listed
 * entry whose calendar is available starts its own load coroutine, so several can run at once. The
 * default entry is tried only when no listed entry matched and its calendar ID looks usable. Each
 * load resolves the bundle path, waits for the asset and creates a copy under the entry's parent
 * or under this object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class CalendarChartBundleDownload : ManagedBehaviour
{
	[Serializable]
	public class BundleInfo
	{
		[RootSelectorAttribute( "CalendarRef", "CalendarChartData" )]
		public string calendarID;
		[RootSelectorAttribute( "BundleIDRef", "BundleIDChartData" )]
		public string bundleID;
		public  Transform	bundleParent = null;
	}

	public BundleInfo 			defaultInfo = null;
	public List<BundleInfo> 	bundleInfos = new List<BundleInfo>();

	public override void MStart()
	{
		base.MStart();

		// This flag records whether any listed entry matched, whether or not its load later
		// succeeds.
		bool downloadedSomething = false;

		// Search through all calendar-specific calendars, and if found, download.
		for (int i = 0; i < bundleInfos.Count; i++)
		{
			// Entries whose calendarID does not resolve to a def are skipped.
			CalendarDef dDef = CalendarChartData.GetDefWithDefID(bundleInfos[i].calendarID);
			if (dDef != null
				&& dDef.IsAvailable)
			{
				downloadedSomething = true;
				StartCoroutine(DownloadBundleInfo(bundleInfos[i]));
			}
		}

		// Only download the default info if nothing else was downloaded.
		if (!downloadedSomething
			&& defaultInfo != null
			&& defaultInfo.calendarID != null
			&& defaultInfo.calendarID.Length > 0
			&& defaultInfo.calendarID != "-1"
			&& defaultInfo.calendarID != "Missing")
		{
			CalendarDef dDef = CalendarChartData.GetDefWithDefID(defaultInfo.calendarID);
			if (dDef != null
				&& dDef.IsAvailable)
			{
				StartCoroutine(DownloadBundleInfo(defaultInfo));
			}
		}
	}

	IEnumerator DownloadBundleInfo(BundleInfo inBundleInfo)
    {
		// Get the bundle path
        BundleIDDef bundleIDDef = BundleIDChartData.GetDefWithDefID(inBundleInfo.bundleID);
        // If the bundle ID does not resolve, nothing is loaded and the coroutine ends quietly.
        if (bundleIDDef != null)
        {
		    // Prepare asset callback
            GameObject asset = null;
            yield return StartCoroutine(BundleManager.instance.LoadBundledAsset<GameObject>(bundleIDDef.path, 
				loadedAsset =>
				{
					asset = loadedAsset;
				},
				BundleLoadType.LoadAsset,
				BundleQueue.Default,
				AssetQualityLevel.Low));

            // If asset value is set...
            if (asset != null)
            {
				// Instance object
				GameObject inst = null;
				if (inBundleInfo.bundleParent != null)
				{
	                inst = (GameObject)SharedUtils.Instance(asset, inBundleInfo.bundleParent.position, inBundleInfo.bundleParent.rotation);
	                inst.transform.parent = inBundleInfo.bundleParent;
				}
				else
				{
					inst = (GameObject)SharedUtils.Instance(asset, gameObject.transform.position, gameObject.transform.rotation);
					inst.transform.parent = gameObject.transform;
				}
	            // The local transform is reset after parenting, so the copy sits exactly at the
	            // parent's origin with no rotation and unit scale.
	            inst.transform.localPosition = CoreSharedUtils.Zero;
	            inst.transform.localRotation = CoreSharedUtils.Identity;
	            inst.transform.localScale = CoreSharedUtils.One; 
            }
        }
    }
}
