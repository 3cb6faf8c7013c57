/*
 * Serializable quality levels: Unknown is -1, Default 0, then tiers ten apart.
 */
using System;

[Serializable]
public enum QualityLevel
{
	Default = 0,
	Unknown = -1,
	Low = 10,
	Medium = 20,
	High = 30
}
