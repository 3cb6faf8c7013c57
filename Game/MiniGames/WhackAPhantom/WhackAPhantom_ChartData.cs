/*
 * Tunable scoring and payout numbers for whack-a-phantom, serialized with its mini-game data.
 */
namespace MiniGames.WhackAPhantom
{
	[System.Serializable]
	public class WhackAPhantom_ChartData : MiniGameData
	{
		public int scoreBase = 10;
		public int scoreIncrement = 10;
		public float payoutAdjustment = 0.004f;
	}
}
