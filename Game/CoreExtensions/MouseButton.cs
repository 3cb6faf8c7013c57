namespace CoreExtensions
{
	/// <summary>
	/// The engine's mouse button numbers, for Input.GetMouseButton((int)...).
	/// </summary>
	public enum MouseButton
	{
		LeftMouse = 0,
		RightMouse = 1,
		MiddleMouse = 2
	}
}
