/*
 * Serializable ground surface kinds: Normal 0, Water 1 and Mud 2.
 */
using System;
using UnityEngine;

[Serializable]
public enum WorldSurfaceType
{
	Normal = 0,
	Water = 1,
	Mud = 2
}
