/*
 * Six creature kinds, followed by Count whose value is 6.
 */
using UnityEngine;

namespace MiniGames.TouchPool
{
	public enum CreatureType
	{
		HermitCrab,
		HorseshoeCrab,
		Ray,
		SeaSlug,
		SeaStar,
		SeaUrchin,
		Count,
	}
}
