/// <summary>
/// A simple enum describing all the possible colors for Sugar.
/// </summary>
public enum SugarColor
{
	/// <summary>
	/// The colors take the values White 0 to Red 7 in listed order. Reordering them changes those
	/// values.
	/// </summary>
	White,
	Black,
	Purple,
	Blue,
	Green,
	Yellow,
	Orange,
	Red
}
