namespace MiniGames.LongShot
{
	/// <summary>
	/// Tween group numbers of the LongShot stunt UI (the group set on each UITweener in the
	/// scene), passed to UIUtils.PlayTweenGroup by LongShotUIController.
	/// </summary>
	public enum LongShotUITween
	{
		Fail = 1,
		Succeed,
		SucceedCount,
	}
}
