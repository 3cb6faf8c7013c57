/*
 * At start, reads a boolean from the global chart, optionally inverts it, and sets a UI object
 * active or inactive. The object is the one given, or this object when none is given. A parent
 * UIGrid then repositions.
 */
using UnityEngine;

public class GlobalChartEnabling : ManagedBehaviour
{
	[RootSelector( "Enable ID", "GlobalChartData" )]
	public string enableID;
	
	public GameObject gameObjectReference;
	
	public bool inverse;
	
	public override void MStart()
	{
		base.MStart();
		GlobalChartData.GetDefWithDefID( enableID );
		// A missing value counts as false, so the object is hidden unless inverse is set.
		bool enabled = GlobalChartData.GetBoolWithDefID( enableID, false );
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
