/*
 * Serializable gate behaviors; values are explicit, so TeleportWithFX is 5 though listed second.
 */
using System;
using UnityEngine;

[Serializable]
public enum LevelGateType
{
	Teleport					= 0,
	TeleportWithFX				= 5,
	SecretAreaTeleport			= 1,
	SecretAreaObstacle			= 2,
	OpenMap						= 3,
	RandomTopLevel				= 4
}
