/*
 * Surface kinds for level ground, and a single pick-up kind.
 */
using UnityEngine;

namespace MiniGames.LongShot
{
    [System.Serializable]
    public enum GroundType
    {
		ASH,
		DIRT,
		GRASS,
		ICE,
        ROCK,
        SAND,
		VOLCANO
	}

    public enum PickUpType
    {
		GEM,
    }
}
