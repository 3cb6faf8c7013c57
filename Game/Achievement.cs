/// <summary>
/// The player's state of one achievement: progress toward its target, the progress before the last
/// update (for the notification's bar), its text, and whether it is in progress, completed (its
/// reward can be collected) or collected.
/// </summary>
public class Achievement
{
	public enum EStatus
	{
		IN_PROGRESS = 0,
		COMPLETED = 1,
		COLLECTED = 2,
	}

	public string defID;
	public int progress;
	public int prevProgress;
	public int progressTarget;
	public string text = string.Empty;
	public EStatus status;

	public bool Completed
	{
		get { return status != EStatus.IN_PROGRESS; }
	}

	public bool CanCollect
	{
		get { return status == EStatus.COMPLETED; }
	}

	/// <summary>
	/// Marks the reward as collected at once (the collect request is on its way).
	/// </summary>
	public void Collect()
	{
		status = EStatus.COLLECTED;
	}

	/// <summary>
	/// Reads "defID, progress, target, status" at inIndex (the layout of the "qli" and "qu"
	/// replies) into the player's record for that achievement.
	/// </summary>
	public static Achievement Parse(string[] inData, ref int inIndex)
	{
		string defID = inData[inIndex++];
		Achievement a;
		if (!UserInfo.Me.achievements.TryGetValue(defID, out a))
		{
			a = new Achievement();
			a.defID = defID;
			UserInfo.Me.achievements[defID] = a;
		}
		a.prevProgress = a.progress;
		a.progress = int.Parse(inData[inIndex++]);
		a.progressTarget = int.Parse(inData[inIndex++]);
		a.status = (EStatus)int.Parse(inData[inIndex++]);
		return a;
	}
}
