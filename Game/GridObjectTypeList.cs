/*
 * Grid object type list that, after any removal, renumbers each item's currentIndex to its new
 * list position.
 */
using UnityEngine;

[System.Serializable]
public class GridObjectTypeList : FancyList<GridObjectType>
{
	public override void OnRemove(GridObjectType removed)
	{
		for(int i = 0; i < list.Count; i++)
		{ 
			list[i].currentIndex = i;
		}
	}
}
