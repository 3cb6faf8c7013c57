/*
 * Enum selecting how much a chart initialises, from the full world with debug rendering down to
 * menu prefabs only.
 */
using UnityEngine;

public enum ChartInitMode
{
	[Tooltip("Initialize\tall Avatar and Asset Locations")]
	World,
	[Tooltip("Show only the menu prefabs.")]
	Menu,
	[Tooltip("Similar to World but with no debug rendering or camera definitions.")]
	GameInit,
	[Tooltip("Show all Avatar and Asset Locations")]
	EditorOnly
}
