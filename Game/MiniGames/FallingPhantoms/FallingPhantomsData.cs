/*
 * Serializable data for this minigame; it adds no members to MiniGameData.
 */
using System;

namespace MiniGames.FallingPhantoms
{
	[Serializable]
	public class FallingPhantomsData : MiniGameData
	{
	}
}
