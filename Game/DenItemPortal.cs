/*
 * Turns a den item (or an Interactable) into a portal by building child objects from its
 * PortalInfo and coordinating them. Setup stores the item and the info, then AddComponentsToPortal
 * instantiates the FX, name, trigger and touchable children and keeps the name, trigger and
 * touchable components in lists. Name and touchable children get a back-reference to this
 * component, and trigger children also get their collider size, so all of them read portalName and
 * denItemRef from here. Every frame, MUpdate shows the touchables only in the player's own den
 * while it is not being customized. SetPortalName and SetupLabel pass their call on to every name
 * child.
 */
using UnityEngine;
using System.Collections.Generic;


public class DenItemPortal : ManagedBehaviour
{
	public DenItem denItemRef { get; private set; }
    public Interactable interactableRef { get; private set; }
    public DenAccessoryDataObject.PortalInfo portalInfo { get; private set; }
    /// <summary>
    /// Returns the username on the den item's accessory info. It returns an empty string when there
    /// is no den item or info, when the name is null, or when it is the literal text "null". A
    /// portal set up only from an Interactable has no den item here, so it reports an empty name.
    /// </summary>
    public string portalName
    {
        get
        {
            if( denItemRef != null && denItemRef.denAccessoryInfo != null )
            {
                if( denItemRef.denAccessoryInfo.portalUsername == null || denItemRef.denAccessoryInfo.portalUsername == "null" )
                {
                    return string.Empty;
                }

                return denItemRef.denAccessoryInfo.portalUsername;
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Filled by AddComponentsToPortal and used to pass calls on to the matching children; FX
    /// children are not tracked.
    /// </summary>
    private List<DenItemPortalName> _portalNames = new List<DenItemPortalName>();
    private List<DenItemPortalTrigger> _portalTriggers = new List<DenItemPortalTrigger>();
    private List<DenItemPortalTouchable> _portalTouchables = new List<DenItemPortalTouchable>();

    /// <summary>
    /// Hands an extra label to every name child, which registers it and writes the current name
    /// into it.
    /// </summary>
    public void SetupLabel(UILabel inLabel)
    {
        for( int i = 0; i < _portalNames.Count; i++ )
        {
            _portalNames[i].SetupLabel( inLabel );
        }
    }

    public override void MUpdate()
    {
        base.MUpdate();

        // Recomputed every frame, so the touchables follow the customizing flag without needing an
        // event: visible only in the player's own den, and never while customizing.
        bool show = DenManager.MyDen && SingletonManagerBase<DenManager>.instance != null && !SingletonManagerBase<DenManager>.instance.isCustomizing;
        for( int i = 0; i < _portalTouchables.Count; i++ )
        {
            CoreSharedUtils.SetActive( _portalTouchables[i].gameObject, show );
        }
    }

    /// <summary>
    /// The children are built only when both the den item and the portal info are non-null;
    /// otherwise only the references are stored.
    /// </summary>
    public void Setup( DenItem inDenItem, DenAccessoryDataObject.PortalInfo inPortalInfo )
	{
		portalInfo = inPortalInfo;
		denItemRef = inDenItem;
		if( portalInfo != null && denItemRef != null )
		{
			AddComponentsToPortal();
		}
	}

    /// <summary>
    /// Same as the den item overload, but keyed on the Interactable, so denItemRef stays as it was.
    /// </summary>
    public void Setup(Interactable inInteractable, DenAccessoryDataObject.PortalInfo inPortalInfo)
    {
        portalInfo = inPortalInfo;
        interactableRef = inInteractable;
        if (portalInfo != null && interactableRef != null )
        {
            AddComponentsToPortal();
        }
    }

    public void SetPortalName()
    {
        for( int i = 0; i < _portalNames.Count; i++ )
        {
            _portalNames[i].SetPortalName();
        }
    }

    /// <summary>
    /// Each section is skipped when its array is null. Every created object is parented here, then
    /// given local scale 1 and the position and Euler rotation from its info entry, so the
    /// placement in the info is relative to the portal item.
    /// </summary>
    private void AddComponentsToPortal()
    {
        // FX
        if( portalInfo.portalFX != null )
        {
            for( int i = 0; i < portalInfo.portalFX.Length; i++ )
            {
                var obj = SharedUtils.Instance(portalInfo.portalFX[ i ].prefab) as GameObject;
                obj.transform.parent = gameObject.transform;
                obj.transform.localScale = CoreSharedUtils.One;
                obj.transform.localPosition = portalInfo.portalFX[ i ].position;
                obj.transform.localEulerAngles = portalInfo.portalFX[ i ].rotation;
            }
        }

        // NAME
        if( portalInfo.portalName != null )
        {
            for( int i = 0; i < portalInfo.portalName.Length; i++ )
            {
                var obj = SharedUtils.Instance( portalInfo.portalName[ i ].prefab ) as GameObject;
                obj.transform.parent = gameObject.transform;
                obj.transform.localScale = CoreSharedUtils.One;
                obj.transform.localPosition = portalInfo.portalName[ i ].position;
                obj.transform.localEulerAngles = portalInfo.portalName[ i ].rotation;
                var portalName = obj.AddComponent<DenItemPortalName>();
                portalName.Setup( this );
                _portalNames.Add( portalName );
            }
        }

        // TRIGGER
        if( portalInfo.portalTrigger != null )
        {
            for( int i = 0; i < portalInfo.portalTrigger.Length; i++ )
            {
                // Triggers have no prefab: an empty object named PortalTrigger is created, and the
                // trigger component adds its own box collider of the given size.
                var obj = new GameObject( "PortalTrigger" );
                obj.transform.parent = gameObject.transform;
                obj.transform.localScale = CoreSharedUtils.One;
                obj.transform.localPosition = portalInfo.portalTrigger[ i ].position;
                obj.transform.localEulerAngles = portalInfo.portalTrigger[ i ].rotation;
                var portalName = obj.AddComponent<DenItemPortalTrigger>();
                portalName.Setup( this, portalInfo.portalTrigger[ i ].size );
                _portalTriggers.Add( portalName );
            }
        }

        // TOUCHABLE
        if( portalInfo.portalTouchable != null )
        {
            for( int i = 0; i < portalInfo.portalTouchable.Length; i++ )
            {
                var obj = SharedUtils.Instance( portalInfo.portalTouchable[ i ].prefab ) as GameObject;
                obj.transform.parent = gameObject.transform;
                obj.transform.localScale = CoreSharedUtils.One;
                obj.transform.localPosition = portalInfo.portalTouchable[ i ].position;
                obj.transform.localEulerAngles = portalInfo.portalTouchable[ i ].rotation;
                var portalTouchable = obj.AddComponent<DenItemPortalTouchable>();
                portalTouchable.Setup( this );
                _portalTouchables.Add( portalTouchable );
            }
        }
    }
}
