/*
 * A typed chart of TravelingSalesmanDef rows, adding nothing beyond ChartDataObject.
 */
using UnityEngine;

public class TravelingSalesmanChartData : ChartDataObject<TravelingSalesmanDef, TravelingSalesmanChartData>
{
  public TravelingSalesmanChartData()
  {
  }
}
