/// <summary>
/// Push "qu": one achievement's new defID, progress, target, status.
/// </summary>
public class AchievementUpdateMessage : XtMessage
{
	public Achievement Achievement { get; private set; }

	public AchievementUpdateMessage(string[] inData) : base(inData)
	{
		int index = 2;
		Achievement = Achievement.Parse(inData, ref index);
	}
}
