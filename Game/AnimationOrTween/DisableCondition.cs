namespace AnimationOrTween
{
	/// <summary>
	/// Tween callbacks often need to disable themselves
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// These values match Direction, -1 after Reverse and 1 after Forward, so each condition
		/// equals the number of the direction it waits for.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
