namespace AnimationOrTween
{
	/// <summary>
	/// Tween callback action that needs to be taken during OnEnable.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// DoNothing is 0, so a condition that is never set does nothing on enable.
		/// </summary>
		DoNothing,
		EnableThenPlay,
	}
}
