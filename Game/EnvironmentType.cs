/*
 * Serializable environment kinds; None is 0, the others step by 10 up to Amphibious 40.
 */
using System;
using UnityEngine;

[Serializable]
public enum EnvironmentType
{
	None,
	Land = 10,
	Air = 20,
	Water = 30,
	Amphibious = 40
}
