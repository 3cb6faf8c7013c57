/*
 * Options for drawing a paint action as lines, points, both, or neither.
 */
namespace MiniGames.Painting
{
    public enum PaintActionDrawMode
    {
        None,
        LineAndPoints,
        LineOnly,
        PointsOnly,
    }
}
