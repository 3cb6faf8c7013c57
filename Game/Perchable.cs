/*
 * On start, adds a PerchPoint to each "attach" child of the object; any transform also returned by
 * the "pet" search is dropped first.
 */
using UnityEngine;

public class Perchable : ManagedBehaviour
{
    public override void MStart()
    {
        base.MStart();

        var pets = gameObject.transform.FindChildrenByName("pet");
        var points = gameObject.transform.FindChildrenByName("attach");

        foreach (var pet in pets)
        {
            points.Remove(pet);
        }

        if (points != null && points.Count > 0)
        {
            for (int iIdx = 0; iIdx < points.Count; iIdx++)
            {
                points[iIdx].gameObject.AddComponent<PerchPoint>();
            }
        }
    }
}
