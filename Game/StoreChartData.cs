/*
 * A typed chart of StoreDef rows, adding nothing beyond ChartDataObject.
 */
using UnityEngine;

public class StoreChartData : ChartDataObject<StoreDef, StoreChartData>
{
  public StoreChartData()
  {
  }
}
