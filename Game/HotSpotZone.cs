/*
 * Groups hotspot locations under a common parent and shows the zone's UI in the overall hotspot
 * view. MStart hands itself to every HotSpotLocation below its parent through SetZone, then waits
 * for HotSpotManager so it can spawn and attach its UI. Clicks route back to
 * HotSpotManager.SetHotSpotZone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HotSpotZone : ManagedBehaviour
{
	public Transform cameraMount;
	public HotSpotLocation[] hotSpotLocations { get; private set; }

	public UI_HotSpotZone uiHotSpotZone { get; private set; }

	#region Setup
	public override void MStart()
	{
		base.MStart();

		//Get HotSpotLocations
		hotSpotLocations = gameObject.transform.parent.GetComponentsInChildren<HotSpotLocation>();

		//Set hotspot locations
		for (int i = 0; i < hotSpotLocations.Length; i++)
		{
			if (hotSpotLocations[i] != null)
			{
				hotSpotLocations[i].SetZone(this);
			}
		}

		StartCoroutine(SpawnUI());
	}

	private IEnumerator SpawnUI()
	{
		while (SingletonManagerBase<HotSpotManager>.instance == null)
		{
			yield return null;
		}
		
		uiHotSpotZone = (UI_HotSpotZone)SharedUtils.Instance(SingletonManagerBase<HotSpotManager>.instance.uiHotSpotZonePrefab);
		uiHotSpotZone.Setup(this);
	}
	#endregion Setup

	#region UI
	public override void MUpdate()
	{
		base.MUpdate();

		if (uiHotSpotZone != null)
		{
			//Show HotSpot Zone UI
			bool isVisible = (SingletonManagerBase<HotSpotManager>.instance != null && SingletonManagerBase<HotSpotManager>.instance.currentHotSpotState == HotSpotManager.EHotSpotState.HOTSPOT_OVERALL);
			SharedUtils.SetActiveUI(uiHotSpotZone.gameObject, isVisible);
		}
	}

	public void BtnClickedUI()
	{
		SingletonManagerBase<HotSpotManager>.instance.SetHotSpotZone(this);
	}
	#endregion UI

	#region Debug
	private void OnDrawGizmos()
	{
		Gizmos.DrawIcon(gameObject.transform.position, "icn_hotspotzone.png", true);

		Gizmos.DrawIcon(cameraMount.position, "icn_hotspotzonecamera.png", true);
		Vector3 end = cameraMount.position + cameraMount.forward * 5;
		Gizmos.DrawLine(cameraMount.position, end);
	}
	#endregion Debug
}
