namespace MiniGames.PVP
{
	/// <summary>
	/// Gem variations on a wood chop tile, in the order of the tile's gem objects; GROUP is the
	/// object after the single variations (the gem group).
	/// </summary>
	public enum EGemType
	{
		BLUE,
		GREEN,
		PURPLE,
		RED,
		YELLOW,
		GROUP,
	}
}
