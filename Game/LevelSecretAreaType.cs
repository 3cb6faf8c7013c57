/*
 * Serializable secret area kinds: two exit styles and NavObstacle, numbered 0 to 2.
 */
using System;
using UnityEngine;

[Serializable]
public enum LevelSecretAreaType
{
	StandardExit,
	AnimatedExit,
	NavObstacle
}
