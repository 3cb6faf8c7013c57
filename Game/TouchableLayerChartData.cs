/*
 * A typed chart of TouchableLayerDef rows, adding nothing beyond ChartDataObject.
 */
using UnityEngine;

public class TouchableLayerChartData : ChartDataObject<TouchableLayerDef, TouchableLayerChartData>
{
  public TouchableLayerChartData()
  {
  }
}
