/*
 * Serializable list entry describing one kind of grid object: the prefab to spawn, its list index,
 * a colour and a size. OnGUI draws an inspector field for each of these.
 */
using UnityEngine;

/// <summary>
/// Grid item.
/// </summary>
[System.Serializable]
public class GridObjectType : FancyListItem
{
	public GameObject spawnObj;
    public int currentIndex;
	public Color color = new Color(255, 0, 0, 255);
	public Vector2 objectSize = new Vector2(1,1);

	public override void OnGUI()
	{
		ListGUIInt("Index", ref currentIndex);
		ListGUIObject<GameObject>("Spawn Object", ref spawnObj);
		ListGUIColor("Spawn Object Color", ref color);
		ListGUIVector2("Object Size", ref objectSize);

	}
}
