/*
 * Gives a portal item a tappable UI button that opens the portal window. Each time the object is
 * enabled, a coroutine waits until the HUD and DenManager exist and customizing has ended. Then,
 * only in the player's own den, it loads the cached prefab at /UI/PrefabTouch/ and attaches it as
 * a small child named DenItemPortal. A tap checks the den state again, then shows the upsell
 * window for guest accounts or opens the portal window for the den item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class DenItemPortalTouchable : ManagedBehaviour
{
    private DenItemPortal _denItemPortalRef;
    private GameObject _touchable;

    public override void MOnEnable()
    {
        base.MOnEnable();

        // No arguments are passed, so this starts the coroutine overload of Setup, not the public
        // one.
        StartCoroutine(Setup());
    }

    /// <summary>
    /// The coroutine never reads this reference; only TouchPortal uses it, at tap time.
    /// </summary>
    public void Setup( DenItemPortal inDenItemPortal )
    {
        _denItemPortalRef = inDenItemPortal;
    }

    private IEnumerator Setup()
    {
        // Wait until ready to Setup
        while( !UI_HUD.instance || !SingletonManagerBase<DenManager>.instance || SingletonManagerBase<DenManager>.instance.isCustomizing )
        {
            yield return null;
        }
        while( !gameObject.activeInHierarchy )
        {
            yield return null;
        }
        // No button is made outside the player's own den.
        if( !DenManager.MyDen )
        {
            yield break;
        }

        // Check if already Setup
        string portalName = "DenItemPortal";
        bool portalFound = false;
        for( int i = 0; i < gameObject.transform.childCount; i++ )
        {
            Transform child = gameObject.transform.GetChild( i );
            if( child.gameObject.name == portalName )
            {
                portalFound = true;
                break;
            }
        }
        if( portalFound )
        {
            yield break;
        }

        // Cache Prefab
        GameObject prefabTouch = null;
        string path = "/UI/PrefabTouch/";
        // Waits for the cache load to finish; the callback stores the loaded prefab, and a null
        // result ends the setup without a button.
        yield return StartCoroutine( ObjectCacheManager.instance.GetCachedObject<GameObject>( path, gameObject, BundleLoadType.LoadAsset, BundleQueue.Default, ( GameObject loadedObj ) =>
        {
            prefabTouch = loadedObj;

        } ) );
        if( !prefabTouch )
        {
            yield break;
        }

        // Create Touchable
        _touchable = SharedUtils.Instance(prefabTouch, gameObject.transform.position, CoreSharedUtils.Identity) as GameObject;
        if( _touchable )
        {
            UI_Touch uiTouch = _touchable.GetComponent<UI_Touch>();
            if( uiTouch )
            {
                uiTouch.gameObject.name = portalName;

                // Adjust Location and Scale
                uiTouch.transform.parent = gameObject.transform;
                uiTouch.transform.localPosition = CoreSharedUtils.Zero;
                uiTouch.transform.localRotation = CoreSharedUtils.Identity;
                // Placed at the portal's origin with no local rotation and at 1/200 of the
                // parent's scale.
                uiTouch.transform.localScale = CoreSharedUtils.One * 0.005f;

                // Setup
                uiTouch.Setup("38973", new System.Action( () => TouchPortal() ) );
            }
        }
    }

    private void TouchPortal()
    {
        // Every condition is checked again at tap time because the den state may have changed
        // since the button was made: DenManager exists, it is not customizing, the den item has
        // accessory info, and this is the player's own den.
        if( SingletonManagerBase<DenManager>.instance && !SingletonManagerBase<DenManager>.instance.isCustomizing &&
            _denItemPortalRef && _denItemPortalRef.denItemRef && _denItemPortalRef.denItemRef.denAccessoryInfo != null &&
            DenManager.MyDen )
        {
            if( UserInfo.Me.IsGuest )
            {
                // Guest account
                var uiWindow = AJPWWindowManager.GetWindow( "UI_Window_Upsell" ) as UI_Window_Upsell;
                if( uiWindow )
                {
                    uiWindow.Open( false );
                }
                else
                {
                    AJPWWindowManager.OpenWindow<UI_Window_Upsell>( "UI_Window_Upsell", null );
                }
            }
            else
            {
                UI_Window_Portal.Open( _denItemPortalRef.denItemRef );
            }
        }
    }
}
