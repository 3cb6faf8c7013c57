/*
 * Treasure hunt difficulty settings read from chart columns: a prize reference, a phantom count, a
 * treasure chance, and the grid's row and column counts. This def stores the integer values as
 * loaded and applies no range checks of its own.
 */
using UnityEngine;

[System.Serializable]
public class TreasureHuntDifficultyDef : BaseDef
{
    public string prizeRef;
    public int phantomCount;
    public int treasureChance;
    public int gridSizeRow;
    public int gridSizeColumn;
    public override void LoadEntry()
    {
        base.LoadEntry();
        this.prizeRef = LoadString("PrizeRef");
        this.phantomCount = LoadInt("PhantomCount");
        this.treasureChance = LoadInt("TreasureChance");
        this.gridSizeRow = LoadInt("GridSizeRow");
        this.gridSizeColumn = LoadInt("GridSizeColumn");

    }
}

public class TreasureHuntDifficultyChartData : ChartDataObject<TreasureHuntDifficultyDef, TreasureHuntDifficultyChartData>
{
}
