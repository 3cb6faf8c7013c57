using System;
using System.Collections.Generic;

/// <summary>
/// One land of the treasure-hunt map: its localised name and the hunts placed on it
/// (UI_Window_TreasureHuntMap.SetTreasureHuntDefinition).
/// </summary>
[Serializable]
public class TreasureHuntMapDef : BaseDef
{
	public string localizedNameID;
	public List<string> treasureHuntRefs = new List<string>();

	public override void LoadEntry()
	{
		base.LoadEntry();
		localizedNameID = LoadString("LocalizedName", "Missing");
		treasureHuntRefs = LoadStringList("TreasureHuntRefs", false);
	}
}
