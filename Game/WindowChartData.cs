/*
 * A typed chart of WindowDef rows, adding nothing beyond ChartDataObject.
 */
using UnityEngine;

public class WindowChartData : ChartDataObject<WindowDef, WindowChartData>
{
  public WindowChartData()
  {
  }
}
