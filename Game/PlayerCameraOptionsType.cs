/*
 * Serializable camera option sets: None, PlayerWorld or PlayerDencustomize, numbered 0 to 2.
 */
using System;
using UnityEngine;

[Serializable]
public enum PlayerCameraOptionsType
{
	None					= 0,
	PlayerWorld				= 1,
	PlayerDencustomize		= 2
}
