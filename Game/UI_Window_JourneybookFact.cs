/*
 * Shows one journeybook item's fact: a localized title and text, the item's 3D model loaded from a
 * bundle under modelParent, and its fact images. The images are cycled through two photo buttons
 * that take turns sliding in and out. Setup supplies the item def and must be called before the
 * photo buttons are used.
 */
using System.Collections;
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Window_JourneybookFact : AJPWWindow
{
	public UILabel title;
	public UILabel content;
	public GameObject modelParent;
	public UI_Btn_FactPhoto photoBtnA;
	public UI_Btn_FactPhoto photoBtnB;

	private int _photoIndex;
	private JourneyBookItemDef _itemDef;

	protected override void OnOpen()
	{
		// The model parent is hidden on open and shown again one frame later.
		modelParent.SetActive(false);
		GCR.instance.StartCoroutine(WaitAndEnableModel());

		base.OnOpen();
	}

	private IEnumerator WaitAndEnableModel ()
	{
		yield return null;
		modelParent.SetActive(true);
	}

	public void Setup(JourneyBookItemDef itemDef)
	{
		_itemDef = itemDef;

		title.text = LocalizationChartData.GetString(_itemDef.nameDefID);
		content.text = LocalizationChartData.GetString(_itemDef.factDefID);

		SetupModel();
		SetupPhotos();
		ShowFirstPhoto();
	}

	private void SetupModel()
	{
		// Only the first child, the previously loaded model, is removed.
		if (modelParent.transform.childCount > 0)
		{
			Destroy(modelParent.transform.GetChild(0).gameObject);
		}

		// Load the model asset
		BundleIDDef bundleDef = ChartDataObject<BundleIDDef, BundleIDChartData>.GetDefWithDefID(_itemDef.modelBundleID, true);

		GameObject loadedObject = null;
		
		// The model loads asynchronously. The callback places it at modelParent's pose, parents
		// it, resets its scale, and sets it and all its children to modelParent's layer.
		GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<GameObject>(bundleDef.path, (GameObject loadedAsset) =>
		{
			loadedObject = loadedAsset;

			// loadedObject is read inside the load callback, once the asset has been supplied.
			GameObject modelObj = (GameObject)SharedUtils.Instance(loadedObject, modelParent.transform.position, modelParent.transform.rotation);
			modelObj.transform.parent = modelParent.transform;
			modelObj.transform.localScale = Vector3.one;
			modelObj.SetLayerRecursively(modelParent.layer);
		}, BundleLoadType.LoadAsset, BundleQueue.UI, AssetQualityLevel.Low, false, false));
	}

	private void ShowFirstPhoto()
	{
		_photoIndex = 0;

		// Snap the set it up
		photoBtnA.transform.localPosition = Vector3.zero;
		// Button B is parked 1200 units to the left while A shows the first image.
		photoBtnB.transform.localPosition = new Vector3(-1200, 0, 0);

		// Requires at least one entry in factImages.
		photoBtnA.Setup(_itemDef.factImages[0]);
		photoBtnA.isShowing = true;
		photoBtnB.isShowing = false;
	}

	public void ShowNextPhoto()
	{
		// Input is ignored while either button is still tweening. The index wraps, so with 3
		// images Next from index 2 goes to 0 and Previous from 0 goes to 2.
		if (photoBtnA.canTween && photoBtnB.canTween)
		{
			++_photoIndex;
			if (_photoIndex > _itemDef.factImages.Count - 1)
			{
				_photoIndex = 0;
			}

			ShowPhoto(_itemDef.factImages[_photoIndex]);
		}
	}

	public void ShowPrevPhoto()
	{
		if (photoBtnA.canTween && photoBtnB.canTween)
		{
			--_photoIndex;
			if (_photoIndex < 0)
			{
				_photoIndex = _itemDef.factImages.Count - 1;
			}

			ShowPhoto(_itemDef.factImages[_photoIndex], false);
		}
	}

	/// <summary>
	/// The button not marked as showing is given the new image and tweened in while the other
	/// tweens out. Forward uses the Left tweens and backward uses the Right tweens.
	/// </summary>
	private void ShowPhoto(string imageDefID, bool forward = true)
	{
		// Moving right
		if (forward)
		{
			if (photoBtnA.isShowing)
			{
				photoBtnB.Setup(imageDefID);
				photoBtnB.TweenInLeft();
				photoBtnA.TweenOutLeft();
			}
			else
			{
				photoBtnA.Setup(imageDefID);
				photoBtnA.TweenInLeft();
				photoBtnB.TweenOutLeft();
			}
		}
		// Moving Left
		else
		{
			if (photoBtnA.isShowing)
			{
				photoBtnB.Setup(imageDefID);
				photoBtnB.TweenInRight();
				photoBtnA.TweenOutRight();
			}
			else
			{
				photoBtnA.Setup(imageDefID);
				photoBtnA.TweenInRight();
				photoBtnB.TweenOutRight();
			}
		}
	}

	private void SetupPhotos()
	{

	}

	/// <summary>
	/// Opens the focus window and passes the texture in through its open callback.
	/// </summary>
	public void FocusPhoto(Texture inTexture)
	{
		AJPWWindowManager.OpenWindow<UI_Window_PhotoFocus>("UI_Window_PhotoFocus", (UI_Window_PhotoFocus window) =>
			{
				window.SetupPhoto(inTexture);
			});
	}
}
