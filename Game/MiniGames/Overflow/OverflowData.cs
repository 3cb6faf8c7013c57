/*
 * Serialized config: one settings entry per Difficulty, indexed by enum value, plus Master
 * countdown seconds.
 */
namespace MiniGames.Overflow
{
	[System.Serializable]
	public class OverflowData : MiniGameData
	{
		public OverflowGameManager.DifficultySettings[] difficulties;
		public float masterLevelTime = 30f;
	}
}
