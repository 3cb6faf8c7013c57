/*
 * A typed chart of TreasureHuntDef rows, adding nothing beyond ChartDataObject.
 */
using UnityEngine;

public class TreasureHuntChartData : ChartDataObject<TreasureHuntDef, TreasureHuntChartData>
{
  public TreasureHuntChartData()
  {
  }
}
