/// <summary>
/// Parses a pack point update into the new level, total points and progress, plus chart defs paired
/// with the points each earned. It also copies the local player's current level and progress, which
/// it leaves unchanged.
/// </summary>
public class PackPointUpdateMessage : XtMessage
{
    public PackPointUpdateMessage(string[] data)
        : base(data, true)
    {
        int index = 2;
        this.Level = int.Parse(data[index++]);
        this.TotalPoints = int.Parse(data[index++]);
        this.PointsTowardNext = int.Parse(data[index++]);
        this.PointsNeeded = int.Parse(data[index++]);
        // The count is followed by pairs of a def id and earned points.
        int count = int.Parse(data[index++]);
        this.PointDefs = new PackPointsDef[count];
        // EarnedXp[i] holds the points for PointDefs[i], so both arrays share the count.
        this.EarnedXp = new int[count];
        // With a count of 2, the loop reads four fields: def, points, def, points.
        for (int i = 0; i < count; i++)
        {
            this.PointDefs[i] = PackPointsChartData.GetDefWithDefID(data[index++], true);
            this.EarnedXp[i] = int.Parse(data[index++]);
        }
        // The previous values are read from the local player and are not updated here.
        this.PreviousLevel = UserInfo.Me.User.level;
        this.PreviousPointsTowardNext = UserInfo.Me.PointsTowardNext;
        this.PreviousPointsNeeded = UserInfo.Me.PointsNeededForNext;
    }

    public int Level { get; private set; }

    public int TotalPoints { get; private set; }

    public int PointsTowardNext { get; private set; }

    public int PointsNeeded { get; private set; }

    public PackPointsDef[] PointDefs { get; private set; }

    public int[] EarnedXp { get; private set; }

    /// <summary>
    /// Read from UserInfo when parsed, not from the message data.
    /// </summary>
    public int PreviousLevel { get; private set; }

    public int PreviousPointsTowardNext { get; private set; }

    public int PreviousPointsNeeded { get; private set; }
}
