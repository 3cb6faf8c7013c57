/*
 * Sets this object's uniform scale at start from the float GlobalChartData returns for defID, so a
 * value of 2 doubles every axis.
 */
using UnityEngine;

public class GlobalChartScalar : ManagedBehaviour
{
    [RootSelector("Global Chart DefID", "GlobalChartData")]
    public string defID;

    public override void MStart()
    {
        base.MStart();
        float scalar = GlobalChartData.GetFloatWithDefID(defID, 1f);

        gameObject.transform.localScale = scalar * Vector3.one;
    }
}
