/*
 * Serializable cache groups: Default, ActorMesh and ActorAnimationGroup, numbered 0 to 2.
 */
using UnityEngine;
using System;

[Serializable]
public enum CacheGroup
{	
	Default,
	ActorMesh,
	ActorAnimationGroup, 
}
