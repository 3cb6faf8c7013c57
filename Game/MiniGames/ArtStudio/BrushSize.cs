namespace MiniGames.ArtStudio
{
	/// <summary>
	/// Brush sizes from smallest to largest; lists of per-size values (point sizes, icons,
	/// smudge masks) are indexed in this order.
	/// </summary>
	public enum BrushSize
	{
		Size1,
		Size2,
		Size3,
		Size4,
		Size5,
		Size6,
		Size7,
		Size8,
	}
}
