/*
 * One list entry for a level on the map window. Setup shows the level's localized name, names the
 * object after it, gives its tween a random start delay from 0 to 0.2 s and loads the level image
 * on a coroutine. A click teleports to the level and closes the map window.
 */
using System.Collections;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_MapItem : ManagedBehaviour
{
	public UITexture buttonTexture;
	public UILabel labelDenName;
	public GameObject groupLoading;
	public UITweener tween;
	
	LevelDef _levelDef;
	
	public void Setup(LevelDef inDef)
	{
		_levelDef = inDef;
		
		string levelName = LocalizationChartData.GetString(_levelDef.localizedNameID);
		labelDenName.text = levelName;
		gameObject.name = levelName;
		
		GCR.instance.StartCoroutine(GetImage());

		float tweenDelay = UnityEngine.Random.Range(0, 0.2f);
		tween.delay = tweenDelay;
	}
	
	public void Loading(bool inLoading)
	{
	}
	
	IEnumerator GetImage()
	{
		Loading(true);
		string path = _levelDef.tempImageBundleID;
		Texture2D icon = null;
		// The callback only stores the texture; it is applied after the cache coroutine completes,
		// so a load that never calls back leaves the texture null.
		yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(path, this.gameObject, BundleLoadType.LoadAsset,
			BundleQueue.UI,
			(Texture2D loadedTexture) =>
			{
				icon = loadedTexture;
			}
		));

		buttonTexture.mainTexture = icon;
		Loading(false);
	}
	
	public void BtnClicked()
	{
		RoomManager.instance.TeleportToLevel(_levelDef.defName, false);
		AJPWWindowManager.CloseWindow("UI_Window_Map");
	}
}
