namespace MiniGames.JourneysMineSweeper
{
	/// <summary>
	/// Treasure sizes a grid cell can hold; the values follow TreasureHuntCellEntities because
	/// both arrive in the same cell-type field.
	/// </summary>
	public enum TreasureHuntTreasureTypes
	{
		TreasureType_Small = 5,
		TreasureType_Medium,
		TreasureType_Large,
	}
}
