/// <summary>
/// Global game settings by def id: each row holds an int, a float, a string and a bool.
/// </summary>
public class GlobalChartData : ChartDataObject<GlobalDef, GlobalChartData>
{
	public static int GetIntWithDefID(string inDefID, int inDefault = 0)
	{
		GlobalDef def = GetDefWithDefID(inDefID, true);
		return def != null ? def.intValue : inDefault;
	}

	public static float GetFloatWithDefID(string inDefID, float inDefault = 0f)
	{
		GlobalDef def = GetDefWithDefID(inDefID, true);
		return def != null ? def.floatValue : inDefault;
	}

	public static string GetStringWithDefID(string inDefID, string inDefault = "Missing")
	{
		GlobalDef def = GetDefWithDefID(inDefID, true);
		return def != null ? def.stringValue : inDefault;
	}

	public static bool GetBoolWithDefID(string inDefID, bool inDefault = false)
	{
		GlobalDef def = GetDefWithDefID(inDefID, true);
		return def != null ? def.boolValue : inDefault;
	}
}
