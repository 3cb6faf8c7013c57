/*
 * A typed chart of TutorialDef rows, adding nothing beyond ChartDataObject.
 */
using UnityEngine;

public class TutorialChartData : ChartDataObject<TutorialDef, TutorialChartData>
{
  public TutorialChartData()
  {
  }
}
