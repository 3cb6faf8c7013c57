/*
 * Marks one slot inside a hotspot zone where a den accessory can be placed, and holds its camera
 * mount, spawn transform and floating UI. MStart resolves the chart def and gives an unset camera
 * mount a default offset. It then either spawns the level's epic den item or, once HotSpotManager
 * exists, spawns the location UI. HotSpotZone assigns the zone through SetZone and HotSpotItem
 * reports the occupant through SetCurrentHotSpotInfo; MUpdate shows the UI only while that zone is
 * open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HotSpotLocation : ManagedBehaviour
{
	public HotSpotZone hotSpotZone { get; private set; }

	[RootSelector("Hot Spot Location", "HotSpotLocationChartData")]
	public string hotSpotLocationDefID;
	public HotSpotLocationDef hotSpotLocationDef { get; private set; }
	[RootSelector("Epic Den HotSpotItem", "DenAccessoryChartData")]
	public string epicDenHotSpotItemDefID;

	public Transform cameraMount;
	public DenAI_NavSystem denAINavSystem;
	public Transform spawnLocation;

	public UI_HotSpotLocation uiHotSpotLocation { get; private set; }

	public HotspotItemInfo currentHotspotItemInfo { get; private set; }

	#region Setup
	public override void MStart()
	{
		base.MStart();

		//Get def
		hotSpotLocationDef = ChartDataObject<HotSpotLocationDef, HotSpotLocationChartData>.GetDefWithDefID(hotSpotLocationDefID);

		//Init transforms
		if (cameraMount.transform.localPosition == Vector3.zero)
		{
			cameraMount.transform.localPosition += new Vector3(0f, 1f, 8f);
			cameraMount.transform.LookAt(transform);
		}

		//UI
		if (SingletonManagerBase<RoomManager>.instance.CurrentLevelID == "32838")
		{
			SpawnEpicDenHotSpotItem();
		}
		else
		{
			StartCoroutine(SpawnUI());
		}

		//Destroy any mesh renderers inside the location to prevent confusion
		MeshRenderer[]  meshRenderers = gameObject.GetComponentsInChildren<MeshRenderer>();

		for(int i = 0; i < meshRenderers.Length; i++)
		{
			Destroy(meshRenderers[i].gameObject);
		}
	}
	
	private void SpawnEpicDenHotSpotItem()
	{
		// A missing location def, ID, accessory def or item info ends the spawn without placing
		// anything.
		if (hotSpotLocationDef == null || string.IsNullOrEmpty(epicDenHotSpotItemDefID))
		{
			return;
		}

		DenAccessoryDef denAccessoryDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(epicDenHotSpotItemDefID);

		if (denAccessoryDef == null)
		{
			return;
		}

		HotspotItemInfo hotspotItemInfo = StoreManager.GetHotSpotItemInfo(denAccessoryDef);

		if (hotspotItemInfo == null)
		{
			return;
		}

		StartCoroutine(SpawnEpicDenHotSpotItemWhenReady(hotspotItemInfo));
	}

	private IEnumerator SpawnEpicDenHotSpotItemWhenReady(HotspotItemInfo inHotspotItemInfo)
	{
		// Polls each frame until HotSpotManager exists, then lets it place the item for this
		// location's def.
		while (SingletonManagerBase<HotSpotManager>.instance == null)
		{
			yield return null;
		}

		yield return StartCoroutine(SingletonManagerBase<HotSpotManager>.instance.SpawnHotSpotItemInWorldCoroutine(inHotspotItemInfo, hotSpotLocationDef));
	}
	#endregion Setup

	#region External_Functions
	public void SetCurrentHotSpotInfo(HotspotItemInfo inHotSpotItemInfo)
	{
		// Compares references; HotSpotItem matches occupants by invId instead.
		if (currentHotspotItemInfo != inHotSpotItemInfo)
		{
			currentHotspotItemInfo = inHotSpotItemInfo;
		}
	}

	private void ShowUIHotSpotLocation(bool inActive)
	{
		if (uiHotSpotLocation != null)
		{
			SharedUtils.SetActiveUI(uiHotSpotLocation.gameObject, inActive);
		}
	}

	public void SetZone(HotSpotZone inHotSpotZone)
	{
		hotSpotZone = inHotSpotZone;
	}
	#endregion External_Functions

	#region UI

	private IEnumerator SpawnUI()
	{
		while (SingletonManagerBase<HotSpotManager>.instance == null)
		{
			yield return null;
		}
		
		uiHotSpotLocation = (UI_HotSpotLocation)SharedUtils.Instance(SingletonManagerBase<HotSpotManager>.instance.uiHotSpotLocationPrefab);
		uiHotSpotLocation.Setup(this);
	}

	public override void MUpdate()
	{
		base.MUpdate();

		// Nothing shows until a zone has called SetZone and the UI has spawned.
		if (hotSpotZone == null || uiHotSpotLocation == null)
		{
			return;
		}

		//Show HotSpot Location UI
		bool isVisible = (SingletonManagerBase<HotSpotManager>.instance != null && SingletonManagerBase<HotSpotManager>.instance.currentHotSpotState == HotSpotManager.EHotSpotState.HOTSPOT_ZONE
					  && SingletonManagerBase<HotSpotManager>.instance.currentHotSpotZone == hotSpotZone);
		ShowUIHotSpotLocation(isVisible);
	}

	public void BtnClickedUI()
	{
		SingletonManagerBase<HotSpotManager>.instance.SetHotSpotLocation(this);
	}
	#endregion UI

	#region Debug
	/// <summary>
	/// Editor gizmos: icons at the location and camera mount, a 5-unit line along the camera's
	/// forward, and a red unit cube raised half a unit above the spawn point.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.DrawIcon(gameObject.transform.position, "icn_hotspotlocation.png", true);

		Gizmos.DrawSphere(spawnLocation.position, 1f);

		Gizmos.DrawIcon(cameraMount.position, "icn_hotspotlocationcamera.png", true);
		Vector3 end = cameraMount.position + cameraMount.forward * 5;
		Gizmos.DrawLine(cameraMount.position, end);

		//Draw spawn location - Red Box
		if (spawnLocation != null)
		{
			Gizmos.color = Color.red;
			Vector3 pos = spawnLocation.position;
			pos += Vector3.up * 0.5f;
			Gizmos.DrawCube(pos, CoreSharedUtils.One);
			Gizmos.color = Color.white;
		}
	}
	#endregion Debug
}
