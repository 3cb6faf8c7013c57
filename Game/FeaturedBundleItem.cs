/*
 * Each time it is enabled, the item resolves a list definition into the bundles that can currently
 * be bought and features the first one. It loads that bundle's image texture into the sign mesh's
 * first material and shows a loading group while the coroutine runs. A touch closes all windows,
 * then opens the single bundle's details or the whole list. Disabling clears the sign texture.
 */
using FENSANOR.NGUI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ManagedBehaviourManager("AJPWWindowManager")]
public class FeaturedBundleItem : ManagedBehaviour
{
    //=========== ATTRIBUTES ===========================================
    [RootSelector("ListChart", "ListChartData", false, true)]
    public string listDefID;
    
    //--------------------  
    private BundlePackDef _bundlePackDef;
    private ImageDef _imageDef;
    private Material _signMaterial;
    private List<BundlePackDef> _availableBundleList = new List<BundlePackDef>();
    private ListDef _listDef;
    
    public MeshRenderer signMesh;
    public GameObject groupLoading;
    
    //=========== EVENTS ==========================================
    public override void MOnEnable()
    {
        base.MOnEnable();
        
        _listDef = ListChartData.GetDefWithDefID(listDefID);
        
        // The refs are copied into a new list before being walked.
        List<string> bundlesList = new List<string>(_listDef.refs);

        // Cleared on every enable so repeated enables do not stack duplicates.
        _availableBundleList.Clear();
        
        for (int i = 0; i < bundlesList.Count; i++)
        {
            BundlePackDef bdef = BundlePackChartData.GetDefWithDefID(bundlesList[i]);

            if (bdef == null || !bdef.IsAvailableToBuy)
            {
                continue;
            }

            _availableBundleList.Add(bdef);
        }

        // With nothing available, no texture load starts, and featured data from an earlier enable
        // is kept.
        if (_availableBundleList.Count == 0)
        {
            return;
        }

        _bundlePackDef = _availableBundleList[0];
        
        _imageDef = ImageChartData.GetDefWithDefID(_bundlePackDef.imageIconRef);

        if (signMesh != null)
        {
            if (_signMaterial == null)
            {
                // Fetched once and reused, so later enables write to the same material.
                _signMaterial = signMesh.materials[0];
            }
        }

        StartCoroutine(SetMaterialTexture());
    }

    public void TouchStart(Touchable t)
    {
        OpenBundleDetails();
    }
    
    public override void MOnDisable()
    {
        base.MOnDisable();
        
        if (_signMaterial != null)
        {
            // Drops the texture reference so a disabled sign does not keep showing the old image.
            _signMaterial.mainTexture = null;
        }
    }
    
    IEnumerator SetMaterialTexture()
    {
        Loading(true);
        
        Texture asset = null;

        string path = _imageDef.bundleID;

        // An empty bundle id skips loading, but the loading group is still hidden at the end.
        if (path.Length> 0)
        {
            // The callback stores the loaded texture in asset, and the coroutine waits for the
            // cache load to finish before checking it.
            yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture>(path, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, delegate (Texture loadedTexture)
            {
                asset = loadedTexture;
            }));

            if (asset != null)
            {
                if (_signMaterial != null)
                {
                    _signMaterial.mainTexture = null;
                    _signMaterial.mainTexture = asset;
                }
            }
        }
        
        Loading(false);
    }

    public void Loading(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoading, inValue);
    }

    public void OpenBundleDetails()
    {
        AJPWWindowManager.CloseAll(true);

        // Only when exactly one bundle is available does it open that bundle's details; for
        // example, three available bundles open the list window.
        if (_availableBundleList.Count == 1 && _bundlePackDef != null)
        {
            UI_Window_IAP_Details.Open(_bundlePackDef);
        }
        else
        {
            UI_Window_Bundles.Open(_listDef);
        }
    }
}
