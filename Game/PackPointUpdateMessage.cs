public class PackPointUpdateMessage : XtMessage
{
    public PackPointUpdateMessage(string[] data)
        : base(data, true)
    {
        int num = 2;
        this.Level = int.Parse(data[num++]);
        this.TotalPoints = int.Parse(data[num++]);
        this.PointsTowardNext = int.Parse(data[num++]);
        this.PointsNeeded = int.Parse(data[num++]);
        // The count is followed by pairs of a def id and earned points.
        int num2 = int.Parse(data[num++]);
        this.PointDefs = new PackPointsDef[num2];
        this.EarnedXp = new int[num2];
        for (int i = 0; i < num2; i++)
        {
            this.PointDefs[i] = PackPointsChartData.GetDefWithDefID(data[num++], true);
            this.EarnedXp[i] = int.Parse(data[num++]);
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

    public int PreviousLevel { get; private set; }

    public int PreviousPointsTowardNext { get; private set; }

    public int PreviousPointsNeeded { get; private set; }
}
