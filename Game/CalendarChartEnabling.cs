/*
 * Turns one target object on or off at start, depending on whether a calendar is available. It can
 * also set a second object to the opposite state.
 */
using UnityEngine;

using FENSANOR.NGUI;

/// <summary>
/// Generic class to allow disabling/enabling of a particular object based on calendar data.
/// </summary>
public class CalendarChartEnabling : ManagedBehaviour
{
	[RootSelectorAttribute( "CalendarRef", "CalendarChartData" )]
	public string calendarID;
	public GameObject gameObjectReference = null;
	public GameObject groupOffIfAvailable = null;

	public override void MStart()
	{
		base.MStart();

		CalendarDef calendarDef = null;

		// An invalid ID and an ID with no def both leave the target inactive.
		if (BaseDef.isValidDefID(calendarID))
			calendarDef = CalendarChartData.GetDefWithDefID( calendarID );

		bool active = false;
		if (calendarDef == null)
		{
		}
		else
			active = calendarDef.IsAvailable;

		// If no reference is set, this component's own object is the one switched.
		if (gameObjectReference == null)
			SharedUtils.SetActiveUI( gameObject, active );
		else
			SharedUtils.SetActiveUI( gameObjectReference, active );

		if (groupOffIfAvailable != null)
			SharedUtils.SetActiveUI( groupOffIfAvailable, !active );
	}
}
