/// <summary>
/// Named tween groups (the UITweener.tweenGroup numbers the prefabs give their tweens), played with
/// UIUtils.PlayTweenGroup(gameObject, (int)group, ...).
/// </summary>
public class UITweenGroupEntry
{
	public enum GROUPS
	{
		DailySpin_GemsWon = 10,
		DailySpin_DayMult = 11,
		DailySpin_GemsTotal = 12,
	}
}
