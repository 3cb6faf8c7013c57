public enum CrestOption
{
    // server auto-assigns indexes in the order that they're listed, so they must not be rearranged
    Shape,
    ShapeColor,
    Icon,
    IconPattern,
    IconColor1,
    IconColor2,
    BackgroundPattern,
    BackgroundColor1,
    BackgroundColor2,
    /// <summary>
    /// Shape is 0 and None is last at 9. Any option inserted before None moves None's value.
    /// </summary>
    None
}
