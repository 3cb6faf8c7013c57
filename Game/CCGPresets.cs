/// <summary>
/// Enum of named colour presets, plus a Custom choice.
/// </summary>
public enum CCGPresets
{
	Custom,
	Red,
	Blue,
	Green,
	Purple,
	Yellow
}
