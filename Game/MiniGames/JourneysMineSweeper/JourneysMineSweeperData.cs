using System;

namespace MiniGames.JourneysMineSweeper
{
	/// <summary>
	/// Per-game data of JourneysMineSweeper: the server decides the board, so nothing is tuned
	/// on the client.
	/// </summary>
	[Serializable]
	public class JourneysMineSweeperData : MiniGameData
	{
	}
}
