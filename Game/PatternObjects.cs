/*
 * Holds the grid object type list that ObjectPatternSpawner reads.
 */
using UnityEngine;

/// <summary>
/// Pattern objects.
/// </summary>
public class PatternObjects : MonoBehaviour 
{
	#region Public Fields
	[FancyList("Grid Objects")]
	public GridObjectTypeList gridObjectList;
	#endregion
}
