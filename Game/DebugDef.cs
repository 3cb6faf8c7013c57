/*
 * Reads one int, float, string and bool value from each debug def entry. The static getters on the
 * chart data type never consult those loaded values.
 */
using System;
using UnityEngine;

[Serializable]
public class DebugDef : BaseDef
{
	public int intValue;
	public float floatValue;
	public string stringValue;
	public bool boolValue;

	// Initialize def.
	public override void LoadEntry()
	{
		base.LoadEntry();

		// Data load.
		intValue = LoadInt("Int");
		floatValue = LoadFloat("Float");
		stringValue = LoadString("String", "Missing");
		boolValue = LoadBool("Bool", false);
	}
}

public class DebugChartData : ChartDataObject<DebugDef, DebugChartData>
{
	/// <summary>
	/// Returns valueInReleaseMode as given, and defID is never read, so GetIntWithDefID(anything,
	/// 5) yields 5. The float, string and bool getters below behave the same way.
	/// </summary>
	public static int GetIntWithDefID(string defID, int valueInReleaseMode)
	{
		return valueInReleaseMode;
	}

	public static float GetFloatWithDefID(string defID, float valueInReleaseMode)
	{
		return valueInReleaseMode;
	}

	public static string GetStringWithDefID(string defID, string valueInReleaseMode)
	{
		return valueInReleaseMode;
	}

	public static bool GetBoolWithDefID(string defID, bool valueInReleaseMode)
	{
		return valueInReleaseMode;
	}
}
