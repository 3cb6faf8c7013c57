/*
 * Spawns a grid of prefabs from a stored pattern at Start. Each cell is indexed as y * gridSize.x
 * + x in flat arrays and holds a list index and a GUID, written together by SetGridSpawnPattern.
 * CreatePattern looks each cell's GUID up in the PatternObjects list and spawns the matching
 * prefab after a short delay. The remaining public methods let other code read or edit cells and
 * the selected grid object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Object pattern spawner.
/// </summary>
public class ObjectPatternSpawner : MonoBehaviour 
{
    #region Public Fields
    public PatternObjects patternObjects;
	#endregion

    #region Editor Display Fields
    [HideInInspector]
    public int currentGridObjectCount;
    [HideInInspector]
    public float gridElementSize;  
    [HideInInspector]
    public int selectedGridObj;

    [HideInInspector]
    public GridObjectType currentGridObj;

    private float currentSpawnPosX;
    private float currentSpawnPosY;
	#endregion

	#region Private Fields
	[HideInInspector]
	public int[] gridSpawnPattern = new int[ 4 * 4 ];
	[HideInInspector]
	public string[] gridSpawnPatternGUID = new string[ 4 * 4 ];
	#endregion

	#region Public Fields
	public Vector2 gridSize = new Vector2(4, 4);
	
	[HideInInspector]
	public float gridZoom = 1f;
#endregion

    #region Public Methods
    void Start()
    {
        CreatePattern();
        currentGridObjectCount = patternObjects.gridObjectList.Count;
    }
		
	void CreatePattern()
	{
		// Nothing spawns unless the first list entry has a prefab, and this line needs at least
		// one entry in the list.
		if( patternObjects.gridObjectList[0].spawnObj != null )
		{			
			// A zero cell size falls back to the first prefab's x scale.
			if( gridElementSize == 0 ) gridElementSize = patternObjects.gridObjectList[0].spawnObj.transform.localScale.x;

			for(int Y = 0; Y < gridSize.y; Y++)
			{
				for(int X = 0; X < gridSize.x; X++)
				{
					int index = -1;

                    // Get the index
                    string guid = GetGUIDFromIndex (X, Y);
                    // Cells with no GUID, or one not in the list, leave index at -1 and are
                    // skipped.
                    GridObjectType gridObj = GetGridObjectByGUID(guid);
                    if (gridObj != null)
                    {
                        index = gridObj.currentIndex;
                    }
					
					// currentIndex values above the list count are skipped.
					if(index > patternObjects.gridObjectList.Count) continue;
					
					if( index != -1 && gridObj != null )
                    {
                        GameObject objectToSpawn = gridObj.spawnObj;
                        
                        if(objectToSpawn != null)
						{	
							// Columns advance in +x and rows go down in -y, each by
							// gridElementSize.
							StartCoroutine(SpawnObject(objectToSpawn, new Vector3(currentSpawnPosX + gridElementSize*X,currentSpawnPosY - gridElementSize*Y,0)));					
						}
					}
				}
				
				currentSpawnPosX += currentSpawnPosX;
				currentSpawnPosY += currentSpawnPosY;
			}			
		}
	}

    IEnumerator SpawnObject(GameObject inObject, Vector3 inPosition)
	{
		// Each spawn waits 0.01 seconds before instantiating.
		yield return new WaitForSeconds(.01f);
		
		// Spawn Grid item
		GameObject cObject = (GameObject)Instantiate(inObject);
		// Copies the prefab's rotation, then parents the copy under this object and places it in
		// local space.
		cObject.transform.rotation = inObject.transform.rotation;
		cObject.transform.parent = transform;
		cObject.transform.localPosition = inPosition;		
	}
    public void UpdategridObjectList()
    {
        selectedGridObj = 0;
        currentGridObj = patternObjects.gridObjectList[selectedGridObj];
    }

    public void ResetgridObjectList()
    {
        selectedGridObj = 0;
        // Needs at least one item; the first item is selected before the list is cleared.
        currentGridObj = patternObjects.gridObjectList[selectedGridObj];
        patternObjects.gridObjectList.Clear();
    }

	public string GetGUIDFromGridIndex(int inX, int inY)
	{
		int index = gridSpawnPattern[inY * (int)gridSize.x + inX];
		
		string gridGUID = string.Empty;
		if(index != -1)
		{
			// -1 yields an empty string; any other value indexes the list directly.
			gridGUID = patternObjects.gridObjectList[index].itemGUID;
		}
		return gridGUID;
    }

    public int GetGridItemIndex(string inGUID)
	{
        GridObjectType gridObj = GetGridObjectByGUID(inGUID);
        // Returns -1 when no item has the GUID.
        return patternObjects.gridObjectList.IndexOf(gridObj);
    }

	public GridObjectType GetGridObjectByGUID(string inGUID)
	{
		GridObjectType gridItem = patternObjects.gridObjectList.GetItemWithGUID(inGUID);
		
		return gridItem;
	}
	
	public void SetGridSpawnPattern(int inX, int inY, int inValue, string inGUID)
	{
		int index = inY * (int)gridSize.x + inX;
		
		// Both arrays are written at the same cell to keep the index and GUID views in step.
		gridSpawnPatternGUID[index] = inGUID;
		gridSpawnPattern[index] = inValue;
	}
	
	public string GetGUIDFromIndex(int inX, int inY)
	{
		string gridItem = gridSpawnPatternGUID[inY * (int)gridSize.x + inX];
		
		return gridItem;
	}

    public int GetGridSpawnPattern(int inX, int inY)
	{
		return gridSpawnPattern[inY * (int)gridSize.x + inX];		
	}
	#endregion
	
    
}
