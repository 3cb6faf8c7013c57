/*
 * Picks one image entry at random from a configured list and spawns an advert button under this
 * object when it is enabled. A coroutine then loads that image's texture through the object cache
 * and assigns it to the first material of the child "sign" mesh. Each enable draws a new image
 * entry, but the button setup and the texture load run only while no spawned button exists. On
 * destroy, the texture reference on the material is cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class AdvertBillboard : ManagedBehaviour
{
	public UI_AdvertButton advertButtonPrefab;

	private Transform textureObject;
	private UI_AdvertButton _spawnedAdvertButton;
	private Material _advertMaterial;

	[RootSelector("Advert", "ListChartData", false, true)]
	public string listDefID;
	private ImageDef _imageDef;
	private ListDef _listDef;

	public override void MOnEnable()
	{
		base.MOnEnable();
		_listDef = ChartDataObject<ListDef, ListChartData>.GetDefWithDefID(listDefID, true);
		List<string> advertRefs = new List<string>(_listDef.refs);
		// The int overload of Random.Range excludes its upper bound, so with three refs the index
		// is 0, 1 or 2. The list must therefore hold at least one ref.
		int randomAdvertRefIndex = UnityEngine.Random.Range(0, advertRefs.Count);

		_imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(advertRefs[randomAdvertRefIndex], true);

		// The sign lookup runs only while the transform or material is uncached, so later enables
		// skip the search.
		if(textureObject == null || _advertMaterial == null)
		{
			textureObject = gameObject.transform.FindChildByName("sign");
			if(textureObject != null)
			{
				MeshRenderer textureMesh = textureObject.gameObject.GetComponent<MeshRenderer>();
				if(textureMesh != null)
				{
					// Reading Renderer.materials gives this renderer its own material instances,
					// so the texture set later changes only this billboard.
					_advertMaterial = textureMesh.materials[0];
				}
			}
		}

		SpawnButton();
	}

	private void SpawnButton()
	{
		if(_spawnedAdvertButton == null)
		{
			_spawnedAdvertButton = SharedUtils.Instance(advertButtonPrefab) as UI_AdvertButton;
			_spawnedAdvertButton.transform.parent = gameObject.transform;
			_spawnedAdvertButton.transform.localPosition = CoreSharedUtils.Zero;
			_spawnedAdvertButton.transform.localRotation = CoreSharedUtils.Identity;
			_spawnedAdvertButton.transform.localScale = CoreSharedUtils.One;

			_spawnedAdvertButton.Setup(listDefID, _imageDef, _listDef);
			// With an empty bundle path the coroutine runs to its end at once and calls
			// Loading(false), so it is started only after Setup has configured the button.
			StartCoroutine(SetMaterialTexture());
		}
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		Destroy(_spawnedAdvertButton);
		if(_advertMaterial != null)
		{
			_advertMaterial.mainTexture = null;
		}
	}

	private IEnumerator SetMaterialTexture()
	{
		UnityEngine.Texture asset = null;

		string path = _imageDef.bundleID;

		// An empty bundleID skips the load, but the button's loading state is still ended below.
		if(path.Length > 0)
		{
			// The texture comes back through the callback. When this yield resumes, asset holds
			// it, or stays null if nothing usable was delivered.
			yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<UnityEngine.Texture>(path, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, (Texture loadedTexture) =>
			{
				asset = loadedTexture;
			}));

			if(asset != null)
			{
				if(_advertMaterial != null)
				{
					_advertMaterial.mainTexture = null;
					_advertMaterial.mainTexture = asset;
				}
			}
		}

		// Runs whether or not a texture was loaded.
		if(_spawnedAdvertButton != null)
		{
			_spawnedAdvertButton.Loading(false);
		}
	}
}
