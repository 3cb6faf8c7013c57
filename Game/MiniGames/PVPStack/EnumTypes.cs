using JetBrains.Annotations;

namespace MiniGames.PVPStack
{
    /// <summary>
    /// Eight patterns with values 0 to 7. StripesVertical is the default.
    /// </summary>
    public enum LayerType
    {
        StripesVertical,
        StripesHorizontal,
        Flowers,
        BeadLattice,
        BeadSolid,
        Arches,
        Candles,
        Swirl,
    }

    [UsedImplicitly]
    public enum JudgingCategory
    {
        Height,    //How tall tower is.
        Accuracy,  //How many layers are offset from grading center. (Really hard to control.)
        GemCount,  //How many gems are on top of the tower.
        Winner,    //Who won. (Either Height or Accuracy is higher.  If equal then it's a draw.)
    }
}
