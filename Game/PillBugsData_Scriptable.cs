/*
 * Asset holding the list of per-level GameData entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class PillBugsData_Scriptable : ScriptableObject
{
	public List<PillBugsData.GameData> gamedata = new List<PillBugsData.GameData>();
}
