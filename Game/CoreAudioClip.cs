/*
 * Keeps a bundled asset path and fills audioClip when the cache manager's coroutine delivers the
 * asset.
 */
using UnityEngine;

[System.Serializable]
public class CoreAudioClip
{
	public AudioClip audioClip = null;
	public string bundledAssetsAudioClipPath = string.Empty;

	public void LoadData(GameObject inGameObject)
	{
		// The clip is set in the callback, so audioClip stays null until loading finishes.
		GCR.instance.StartCoroutine(CoreManagerBase<CoreObjectCacheManager>.coreInstance.GetCachedObject<UnityEngine.AudioClip>(
                bundledAssetsAudioClipPath, 
                inGameObject, 
                BundleLoadType.LoadAsset, 
                BundleQueue.Default, 
                delegate(UnityEngine.AudioClip loadedAsset) { audioClip = loadedAsset; },
                AssetQualityLevel.None,
                string.Empty));
	}
}
