/// <summary>
/// Reply "qc": the achievement's defID and whether its reward was collected ("1").
/// </summary>
public class AchievementCollectMessage : XtMessage
{
	public string DefID { get; private set; }

	public bool Success { get; private set; }

	public AchievementCollectMessage(string[] inData) : base(inData)
	{
		DefID = inData[2];
		Success = inData.Length > 3 && inData[3] == "1";
		Achievement a;
		if (Success && UserInfo.Me.achievements.TryGetValue(DefID, out a))
		{
			a.status = Achievement.EStatus.COLLECTED;
		}
	}
}
