/*
 * Switches several groups of UI objects at start, one group per calendar. Each group whose
 * calendar is available turns its match list on and its off list off. Groups whose calendar is not
 * available change nothing. Groups are handled in list order, so an object named in more than one
 * active group ends in the state set by the last of them.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using FENSANOR.NGUI;

/// <summary>
/// Generic class to allow disabling/enabling of a particular object based on calendar data.
/// </summary>
[ ManagedBehaviourManager( "AJPWWindowManager" ) ]
public class CalendarChartEnablingMultiple : ManagedBehaviour
{
	[ Serializable ]
	public class CalendarChartEnablingMultipleGroup
	{
		[RootSelectorAttribute( "CalendarRef", "CalendarChartData" )]
		public string calendarID;
		public List<GameObject> gameObjectsWhenMatched = new List< GameObject >();
		public List<GameObject> gameObjectsOffWhenMatched = new List< GameObject >();
	}
	public List< CalendarChartEnablingMultipleGroup > calendarGroups= new List< CalendarChartEnablingMultipleGroup >();

	public override void MStart()
	{
		base.MStart();

		AJPWWindow parentWindow = gameObject.GetComponentInParent< AJPWWindow >();

		// This counts how many groups had an available calendar.
		int groupMatches = 0;
		for( int i = 0; i < calendarGroups.Count; i++)
		{
			// An ID with no def counts as unavailable, so that group is skipped.
			CalendarDef calendarDef = CalendarChartData.GetDefWithDefID( calendarGroups[ i ].calendarID );

			bool active = false;
			if (calendarDef == null)
			{
			}
			else
				active = calendarDef.IsAvailable;

			if( active )
			{
				groupMatches++;
				ToggleObjects( calendarGroups[ i ].gameObjectsWhenMatched, true );
				ToggleObjects( calendarGroups[ i ].gameObjectsOffWhenMatched, false );
			}
			else
			{
			}
		}

		if( groupMatches > 1 && parentWindow )
		{
		}
	}

	/// <summary>
	/// Each object is switched through SharedUtils.SetActiveUI in list order.
	/// </summary>
	void ToggleObjects( List< GameObject > inList, bool inValue )
	{
		for( int j = 0; j < inList.Count; j++)
		{
			SharedUtils.SetActiveUI( inList[ j ], inValue );
		}
	}
}
