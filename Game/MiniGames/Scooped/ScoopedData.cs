/*
 * Serializable data for this mini game that adds no fields to MiniGameData.
 */
using UnityEngine;

namespace MiniGames.Scooped
{	
	[System.Serializable]
	public class ScoopedData : MiniGameData
	{
	}
}
