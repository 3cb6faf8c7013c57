/*
 * Serializable enum of three environment types: land, ocean, or sky layered over either.
 */
using System;
using UnityEngine;

[Serializable]
public enum EEnvironmentType
{
	[Tooltip("Default environment type")]
	LAND,
	[Tooltip("Ocean environment that contains water")]
	OCEAN,
	[Tooltip("Sky environment that goes over Land or Ocean")]
	SKY
}
