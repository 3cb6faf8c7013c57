namespace MiniGames.BestDressed
{
	/// <summary>
	/// Chart data of BestDressed: the game reads no tunable values of its own (gem amounts come
	/// from MiniGameBalanceChartData), so this only carries the shared MiniGameData.
	/// </summary>
	[System.Serializable]
	public class BestDressedData : MiniGameData
	{
	}
}
