/*
 * Keeps the UILabels that show a portal's owner name and writes DenItemPortal.portalName into
 * them. Setup stores the owning portal and registers every UILabel found under this object.
 * SetupLabel can add more labels later, and each registration rewrites all labels with the current
 * name.
 */
using UnityEngine;
using System.Collections.Generic;


public class DenItemPortalName : ManagedBehaviour
{
    private DenItemPortal _denItemPortalRef;
    private List<UILabel> _labels = new List<UILabel>();

    public void Setup( DenItemPortal inDenItemPortal )
    {
        _denItemPortalRef = inDenItemPortal;

        // Setup labels
        List<UILabel> labels = gameObject.transform.GetAllComponentsInChildren<UILabel>();
        if( labels == null || labels.Count == 0 )
        {
            return;
        }

        for( int i = 0; i < labels.Count; i++ )
        {
            SetupLabel( labels[i] );
        }
    }

    public void SetPortalName()
    {
        // Skipped when no labels are registered or the portal reference is missing or destroyed
        // (Unity's object truth test).
        if( _labels.Count == 0 || !_denItemPortalRef )
        {
            return;
        }

        for( int i = 0; i < _labels.Count; i++ )
        {
            _labels[i].text = _denItemPortalRef.portalName;
        }
    }

    public void SetupLabel(UILabel inLabel)
    {
        // The Contains check keeps a label from being registered twice when the same label is
        // passed again.
        if(_labels.Contains(inLabel) == false)
        {
            _labels.Add(inLabel);
        }

        if(_labels.Count == 0)
        {
            return;
        }

        SetPortalName();
    }
}
