/*
 * Collects the DenAI_NavPoint components on this object's direct children at wake, in hierarchy
 * order, into the list that DenAI reads for nearest-point and path lookups.
 */
using System.Collections.Generic;
using UnityEngine;

public class DenAI_NavSystem : ManagedBehaviour
{
    List<DenAI_NavPoint> _navPoints = new List<DenAI_NavPoint>();

    public List<DenAI_NavPoint> navPoints { get { return _navPoints; } }


    public override void MAwake()
    {
        base.MAwake();

        // Clearing first keeps points from being listed twice if MAwake runs again.
        navPoints.Clear();

        // Only direct children are scanned; deeper descendants and children without a nav point
        // are ignored.
        for (int ii = 0; ii < gameObject.transform.childCount; ii++)
        {
            Transform child = gameObject.transform.GetChild(ii);
            DenAI_NavPoint component = child.gameObject.GetComponent<DenAI_NavPoint>();
            if (component != null)
            {
                _navPoints.Add(component);
            }
        }
    }
}
