using UnityEngine;

/// <summary>
/// The model of an accessory in each quality, as its "DataQuality" bundle holds them.
/// </summary>
public class DataQuality : ScriptableObject
{
	public GameObject lowQuality;
	public GameObject mediumQuality;
	public GameObject highQuality;
}
