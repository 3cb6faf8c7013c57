namespace AnimationOrTween
{
	/// <summary>
	/// Direction that the tweener is currently playing in.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Reverse and Forward are -1 and 1, so negating one gives the other. Toggle is 0.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
