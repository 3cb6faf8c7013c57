/*
 * Shows one journey book item on a page. Whether the player has found it is read from a user
 * variable bit and picks the found or not-found group. Its model is loaded each time the page is
 * shown and destroyed when the page finishes hiding. Initialize must run to subscribe to the
 * page's events; LoadModel waits for it and uses _loadVersion to drop loads that finish after a
 * Hide.
 */
using System.Collections;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_JourneybookItem : ManagedBehaviour
{
	[RootSelector("JourneybookItem", "JourneyBookItemChartData", false, false)]
	public string itemID;
	private JourneyBookItemDef _itemDef;

	public GameObject groupFound;
	public GameObject foundModelParent;
	public GameObject groupNotFound;
	public GameObject groupLoading;

	private GameObject _model;
	/// <summary>
	/// Raised by Hide; a load that sees a different value on return was overtaken and is discarded.
	/// For example, Show starts a load at version 0, Hide raises the value to 1, and the load exits
	/// at the version check without spawning.
	/// </summary>
	private int _loadVersion;

	private bool _isInitialized;
	private bool _isFound;

	public void Initialize(UI_JourneybookPage page)
	{
		_itemDef = ChartDataObject<JourneyBookItemDef, JourneyBookItemChartData>.GetDefWithDefID(itemID);
		_isFound = UserInfo.Me.GetUserVarBit(_itemDef.userVarID, _itemDef.userVarBit);
		UpdateFoundGroups();
		
		page.OnPageShown += Show;
		page.OnPageHiddenFinished += Hide;
		_isInitialized = true;
	}
	#region " Button Functions "
	public void ShowFact()
	{
		AJPWWindowManager.OpenWindow<UI_Window_JourneybookFact>("UI_Window_JourneybookFact",delegate(UI_Window_JourneybookFact inWindow)
		{
			if (_itemDef != null)
			{
				inWindow.Setup(_itemDef);
			}
		});
	}
	#endregion
	
	private void UpdateFoundGroups()
	{
		if (groupFound != null)
		{
			groupFound.SetActive(_isFound);
		}
		
		if (groupNotFound != null)
		{
			groupNotFound.SetActive(!_isFound);
		}
	}
	
	private void Show()
	{
		GCR.instance.StartCoroutine(LoadModel());
	}

	private void Hide()
	{
		Destroy(_model);
		_model = null;
		_loadVersion++;
	}

	private IEnumerator LoadModel()
	{
		int version = _loadVersion;
		// Waits frame by frame until Initialize has resolved _itemDef and the found state.
		while (!_isInitialized) { yield return null; }
		Loading(true);

		BundleIDDef bundleDef = ChartDataObject<BundleIDDef, BundleIDChartData>.GetDefWithDefID(_itemDef.modelBundleID);

		GameObject loadedObject = null;
		
		yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<GameObject>(bundleDef.path, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, delegate(GameObject loadedObj) { loadedObject = loadedObj; }));

		if (version != _loadVersion) { yield break; }
		_model = SharedUtils.Instance(loadedObject, foundModelParent.transform.position, foundModelParent.transform.rotation) as GameObject;
		_model.transform.parent = foundModelParent.transform;
		_model.transform.localScale = Vector3.one;
		_model.SetLayerRecursively(foundModelParent.layer);

		MeshRenderer mRend = _model.GetComponent<MeshRenderer>();
		if(mRend == null) { mRend = _model.GetComponentInChildren<MeshRenderer>(); }
		if (mRend != null)
		{
			if (_isFound)
			{
				BoxCollider collider = groupFound.GetComponentInChildren<BoxCollider>();
				// The world bounds are divided by this item's lossy x scale, so bounds 0.4 wide
				// under a lossy x scale of 0.002 give a collider size of 200.
				collider.size = (mRend.bounds.size/transform.lossyScale.x);
			}
			else
			{
				// An unfound item still gets its model, but drawn in black.
				mRend.material.color = Color.black;
			}
		}

		Loading(false);
	}
	
	private void Loading(bool isLoading)
	{
		groupLoading.SetActive(isLoading);
	}
}
