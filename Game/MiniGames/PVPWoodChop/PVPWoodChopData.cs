/*
 * Tunable match settings: gem payouts per result, timings in seconds and gem bag rules;
 * matchDuration seeds the manager's countdown.
 */
namespace MiniGames.PVPWoodChop
{
	[System.Serializable]
	public class PVPWoodChopData : MiniGameData
	{
        public int gemPayoutWin = 250;
        public int gemPayoutLose = 100;
        public int gemPayoutTie = 125;

		public float howToPlayDuration = 10.0f;
		public float stunDuration = 2.0f;

		public float gemProbability = 0.5f;
		public int gemBagSpawnScore = 15;
		public int gemBagValue = 5;

		public float matchDuration = 15.0f;
	}
}
