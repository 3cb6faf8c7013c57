/*
 * Serializable data for the cotton candy game that adds nothing to MiniGameData.
 */
using UnityEngine;

namespace MiniGames.CottonCandy
{
	[System.Serializable]
	public class CottonCandyData : MiniGameData
    {
    }
}
