/*
 * Zone button UI parented to its zone with local offsets kept; clicks select the zone through
 * HotSpotManager.
 */
using UnityEngine;

public class UI_HotSpotZone : ManagedBehaviour
{
	public HotSpotZone hotSpotZone { get; private set; }

	#region Setup
	public void Setup(HotSpotZone inHotSpotZone)
	{
		hotSpotZone = inHotSpotZone;

		gameObject.transform.SetParent(hotSpotZone.transform, false);
	}
	#endregion Setup

	#region UI
	public void BtnClicked()
	{
		hotSpotZone.BtnClickedUI();
	}
	#endregion UI
}
