namespace MiniGames.JourneysMineSweeper
{
	/// <summary>
	/// What the server says a grid cell holds (besides treasure, see TreasureHuntTreasureTypes);
	/// 0 is kept for "move refused".
	/// </summary>
	public enum TreasureHuntCellEntities
	{
		EntityType_Empty = 1,
		EntityType_Exit,
		EntityType_MapTreasurePhantom,
		EntityType_MapTreasureSpecial,
	}
}
