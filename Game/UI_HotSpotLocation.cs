/*
 * Floating button set for one hotspot location, placed at its spawn point. Each frame the add
 * button shows for an empty slot and the zoom button for an occupied one, while remove stays
 * hidden. A click selects the location.
 */
using UnityEngine;

public class UI_HotSpotLocation : ManagedBehaviour
{
	public HotSpotLocation hotSpotLocation { get; private set; }

	public GameObject btnAdd;
	public GameObject btnRemove;
	public GameObject btnZoom;

	#region Setup
	public void Setup(HotSpotLocation inHotSpotLocation)
	{
		hotSpotLocation = inHotSpotLocation;

		gameObject.transform.position = hotSpotLocation.spawnLocation.position;

		name = "UI_HotSpotLocation_" + hotSpotLocation.name;
	}

	public override void MUpdate()
	{
		base.MUpdate();

		if (hotSpotLocation != null)
		{
			bool isOccupied = hotSpotLocation.currentHotspotItemInfo != null;

			//Show add button if no den item
			SharedUtils.SetActiveUI(btnAdd, !isOccupied);

			//Show zoom button if an item resides here
			SharedUtils.SetActiveUI(btnZoom, isOccupied);

			SharedUtils.SetActiveUI(btnRemove, false);
		}
	}
	#endregion Setup

	#region UI
	public void BtnClicked()
	{
		hotSpotLocation.BtnClickedUI();
	}
	#endregion UI
}
