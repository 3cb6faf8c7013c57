/*
 * One node of a nav graph: nextPoints are the links that DenAI picks its next target from at
 * random. The editor gizmo draws the node in its color, with blue lines to each link.
 */
using System.Collections.Generic;
using UnityEngine;

public class DenAI_NavPoint : ManagedBehaviour
{
    public Color pointColor = Color.white;
    public List<DenAI_NavPoint> nextPoints = new List<DenAI_NavPoint>();

    void OnDrawGizmos()
    {
        Gizmos.color = pointColor;
        Gizmos.DrawSphere(gameObject.transform.position, 0.5f);
        Gizmos.color = Color.white;

        for (int ii = 0; ii < nextPoints.Count; ii++)
        {
            // Links to deleted points are pruned from the list while gizmos are drawn.
            if (nextPoints[ii] == null)
            {
                nextPoints.RemoveAt(ii);
                continue;
            }

            Gizmos.color = Color.blue;
            Gizmos.DrawLine(gameObject.transform.position, nextPoints[ii].transform.position);
            Gizmos.color = Color.white;
        }
    }
}
