/*
 * A typed chart of UserVarDef rows, adding nothing beyond ChartDataObject.
 */
using UnityEngine;

public class UserVarsChartData : ChartDataObject<UserVarDef, UserVarsChartData>
{
  public UserVarsChartData()
  {
  }
}
