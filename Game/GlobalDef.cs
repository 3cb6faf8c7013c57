/*
 * Loads one int, float, string and bool value from each def entry, using the same keys that the
 * debug defs read.
 */
using System;
using UnityEngine;

[Serializable]
public class GlobalDef : BaseDef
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
