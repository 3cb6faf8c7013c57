/*
 * At start, reads a boolean from the debug chart, optionally inverts it, and sets a UI object
 * active or inactive. The object is the one given, or this object when none is given. A parent
 * UIGrid then repositions so the change is laid out.
 */
using UnityEngine;

public class DebugChartEnabling : ManagedBehaviour
{
	[RootSelector( "Enable ID", "DebugChartData" )]
	public string enableID;
	
	public GameObject gameObjectReference;
	
	public bool inverse;
	public bool valueInReleaseMode = true;
	
	public override void MStart()
	{
		base.MStart();
		DebugChartData.GetDefWithDefID( enableID );
		// valueInReleaseMode is passed as the default when the entry gives no value.
		bool enabled = DebugChartData.GetBoolWithDefID( enableID, valueInReleaseMode );
		if( inverse )
		{
			enabled = !enabled;
		}
		if( gameObjectReference==null )
		{
			SharedUtils.SetActiveUI( gameObject, enabled );
		}
		else
		{
			SharedUtils.SetActiveUI( gameObjectReference, enabled );
		}
		UIGrid uiGrid = GetComponentInParent<UIGrid>();
		if( uiGrid!=null )
		{
			uiGrid.repositionNow = true;
		}
	}
}
