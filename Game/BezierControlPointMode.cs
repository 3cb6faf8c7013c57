/// <summary>
/// Enum of three constraint modes for a Bezier control point.
/// </summary>
public enum BezierControlPointMode
{
	Free,
	Aligned,
	Mirrored
}
