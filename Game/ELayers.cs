/// <summary>
/// The engine's layer numbers that the code names.
/// </summary>
public enum ELayers
{
	Default = 0
}
