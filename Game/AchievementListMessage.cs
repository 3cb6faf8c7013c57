using System.Collections.Generic;

/// <summary>
/// Reply "qli": a count, then each achievement as defID, progress, target, status.
/// </summary>
public class AchievementListMessage : XtMessage
{
	public List<Achievement> Achievements { get; private set; }

	public AchievementListMessage(string[] inData) : base(inData)
	{
		int index = 2;
		int count = int.Parse(inData[index++]);
		Achievements = new List<Achievement>(count);
		for (int i = 0; i < count; i++)
		{
			Achievements.Add(Achievement.Parse(inData, ref index));
		}
	}
}
