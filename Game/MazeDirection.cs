/*
 * Compass directions in clockwise order: North 0, East 1, South 2, West 3.
 */
using UnityEngine;

public enum MazeDirection
{
	North,
	East,
	South,
	West
}
