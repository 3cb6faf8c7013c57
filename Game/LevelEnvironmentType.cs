/*
 * Serializable level environments: LAND 0, OCEAN 1 and SKY 2.
 */
using System;
using UnityEngine;

[Serializable]
public enum LevelEnvironmentType
{
	LAND = 0,
	OCEAN = 1,
    SKY = 2
}
