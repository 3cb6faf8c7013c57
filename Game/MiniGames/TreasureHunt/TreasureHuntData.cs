/*
 * Serializable treasure hunt game data; it adds nothing to MiniGameData.
 */
using System;

namespace MiniGames.TreasureHunt
{
	[Serializable]
	public class TreasureHuntData : MiniGameData 
	{
	}
}
