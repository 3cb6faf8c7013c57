/*
 * Serializable LongShot data with no fields beyond MiniGameData.
 */
using UnityEngine;

namespace MiniGames.LongShot 
{
	[System.Serializable]
	public class LongShotData : MiniGameData 
	{
	}
}
