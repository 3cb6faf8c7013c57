/*
 * A typed chart of StoreAccessoriesDef rows, adding nothing beyond ChartDataObject.
 */
using UnityEngine;

public class StoreAccessoriesChartData : ChartDataObject<StoreAccessoriesDef, StoreAccessoriesChartData>
{
  public StoreAccessoriesChartData()
  {
  }
}
