/*
 * Acts as the entry button for a mini game. On start it loads its image from the image chart
 * through the object cache. On click it turns on the HUD loading state and opens the splash
 * window, passing the mini game def found through the MiniGameSplash given to Setup. The splash
 * window turns the loading state off again once it finishes opening.
 */
using System.Collections;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_MiniGame : UI_InteractiveButton {
	MiniGameSplash				_miniGameSplash;
	[RootSelector("Image Chart", "ImageChartData", false, false)]
	public string 				imageChartID;
	public UITexture 			image;

	//---------------------------------MONO------------------------
	// ------------------------------------------------------------

	public override void MOnEnable () {
		base.MOnEnable();
		Transform child = transform.GetChild(0);
		child.gameObject.SetLayerRecursively((int) ELayers.Default);
	}

	public override void MStart () {
		base.MStart();
		// The image arrives asynchronously, so the texture is set only when the cache callback
		// runs.
		StartCoroutine(SetImage());
	}

	IEnumerator SetImage () {
		ImageDef def = ImageChartData.GetDefWithDefID(imageChartID, true);
		// An unknown chart ID ends the load and leaves the image unchanged.
		if(def == null) { yield break; }
		string path = def.bundleID;
		
		yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture>(path, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, (loadedTexture) => {
			if(image != null) {
				image.mainTexture = loadedTexture;
			}	
		}));
	}
	
	//---------------------------------NGUI BUTTONS ----------------
	// ------------------------------------------------------------
	public void Setup(MiniGameSplash inMiniGameSplash)
	{
		_miniGameSplash = inMiniGameSplash;
	}
	
	public void BtnClicked_MiniGame() {
		// lock our loading state so we cannot leave the area
		if(UI_HUD.instance != null) {
			UI_HUD.instance.Loading (true);
		}
		// The coroutine runs on GCR, so it is not stopped if this object is deactivated.
		GCR.instance.StartCoroutine(OpenUIWindowMiniGameSplash());
	}

	IEnumerator OpenUIWindowMiniGameSplash() {
		// Turn this on so we can collide with it again
		UIButton button = gameObject.GetComponentInChildren<UIButton>();
		if (button)
		{
			button.isEnabled = false;
			button.gameObject.layer = LayerMask.NameToLayer("UI3D");
		}
		// Setup must have been called before a click, because _miniGameSplash is dereferenced
		// here.
		MiniGameDef miniGameDef = MiniGameChartData.GetDefWithDefID(_miniGameSplash.miniGameID, true);
		GCR.instance.StartCoroutine(OpenSplash(miniGameDef));

		// The button stays disabled for one frame and is then re-enabled, whether or not the
		// splash has opened yet.
		yield return null;

		if (button)
		{
			button.isEnabled = true;
		}
	}

	IEnumerator OpenSplash(MiniGameDef inDef) {
		yield return AJPWWindowManager.OpenWindow<UI_MiniGameSplash>("UI_Window_MiniGameSplash");
		// Polls every frame because the splash sets its static instance in MStart, which may run
		// after OpenWindow returns.
		while(UI_MiniGameSplash.instance == null) { yield return null; }
		UI_MiniGameSplash.instance.Setup(inDef, this.transform);
	}
}
