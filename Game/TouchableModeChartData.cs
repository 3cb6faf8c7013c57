/*
 * A typed chart of TouchableModeDef rows, adding nothing beyond ChartDataObject.
 */
using UnityEngine;

public class TouchableModeChartData : ChartDataObject<TouchableModeDef, TouchableModeChartData>
{
  public TouchableModeChartData()
  {
  }
}
