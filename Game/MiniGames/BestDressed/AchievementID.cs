namespace MiniGames.BestDressed
{
	/// <summary>
	/// Achievement progress steps BestDressed reports through SendAchievementUpdate (the value is
	/// the progress added).
	/// </summary>
	public enum AchievementID
	{
		BestDressedClothesWinner = 1,
	}
}
