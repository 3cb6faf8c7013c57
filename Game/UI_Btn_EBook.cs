/*
 * Shows one e-book button. Setup stores the def, page item and index, shows the new badge only for
 * index 0, and loads the book's model from its bundle ID through the object cache. The loaded
 * asset is cloned and stripped of mesh and box colliders. The clone goes to modelParent's origin
 * at unit scale, on this button's layer, with low shader quality. Clicking loads the def's
 * mini-game, and MOnDestroy destroys the clones.
 */
using System.Collections;
using UnityEngine;
using FENSANOR.NGUI;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_EBook : ManagedBehaviour
{
	public Transform modelParent;

	public GameObject groupLoading;

	public GameObject groupNew;

	public EBookDef ebookDef { get; private set; }

	public UI_PageSystemItem pageSystemItem { get; private set; }

	public int index { get; private set; }

	public void BtnClicked_Ebook()
	{
		if (ebookDef != null)
		{
			SharedUtils.LoadMiniGame(ebookDef.miniGameRef);
		}
	}

	public void Setup(EBookDef inEBookDef, int inIdx, UI_PageSystemItem inPageSystemItem)
	{
		ebookDef = inEBookDef;
		pageSystemItem = inPageSystemItem;
		index = inIdx;
		// Only the first item, index 0, shows the new badge.
		groupNew.SetActive(index == 0);
		StartCoroutine(LoadTexture());
	}

	private IEnumerator LoadTexture()
	{
		Loading(true);
		GameObject clone;
		GameObject asset;
		string path = ebookDef.bundleID;
		asset = null;
		yield return StartCoroutine(ObjectCacheManager.instance.GetCachedObject<GameObject>(path, base.gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, delegate(GameObject loadedObject)
		{
			asset = loadedObject;
		}));
		clone = (GameObject)SharedUtils.Instance(asset);
		Interactable.DestroyMeshCollider(clone);
		Interactable.DestroyBoxCollider(clone);
		clone.transform.parent = modelParent;
		clone.transform.localPosition = CoreSharedUtils.Zero;
		clone.transform.localRotation = CoreSharedUtils.Identity;
		clone.transform.localScale = CoreSharedUtils.One;
		clone.SetLayerRecursively(base.gameObject.layer);
		clone.transform.SetAllChildMultiShaderQuality(AssetQualityLevel.Low);
		Loading(false);
	}

	private void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		// Object.Destroy takes effect at the end of the frame, so the children stay in place
		// during the loop and index i stays valid.
		for (int i = 0; i < modelParent.childCount; i++)
		{
			Transform child = modelParent.GetChild(i);
			Object.Destroy(child.gameObject);
		}
	}
}
