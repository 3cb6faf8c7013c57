/*
 * A typed chart of TreasureHuntScheduleDef rows, adding nothing beyond ChartDataObject.
 */
using UnityEngine;

public class TreasureHuntScheduleChartData : ChartDataObject<TreasureHuntScheduleDef, TreasureHuntScheduleChartData>
{
  public TreasureHuntScheduleChartData()
  {
  }
}
