/*
 * Treats every field from index 2 to the end as an IAP def id and collects the matching defs from
 * IAPChartData.
 */
using System.Collections.Generic;
using UnityEngine;

public class IAPAvailableListMessage : XtMessage
{
    public IAPAvailableListMessage(string[] inData)
        : base(inData, true)
    {
        this.AvailableIAPDefs = new List<IAPDef>();
        // A message with no fields after index 1 gives an empty list, not a null one.
        for (int i = 2; i < inData.Length; i++)
        {
            IAPDef defWithDefID = IAPChartData.GetDefWithDefID(inData[i], true);
            // Ids with no matching def are skipped without any log entry, so the list can be
            // shorter than the number of fields.
            if (defWithDefID != null)
            {
                this.AvailableIAPDefs.Add(defWithDefID);
                Debug.Log("Adding available IAP defId: " + defWithDefID.defID);
            }
        }
    }

    public List<IAPDef> AvailableIAPDefs { get; private set; }
}
