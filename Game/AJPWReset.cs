using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's reset (CoreSharedUtils.CoreReset adds it): clears the message bus, destroys every
/// root object the base class does not keep (cores, managers, windows, the level), closes the
/// loaded bundles, then starts over from the "Splash" scene, which shows SplashManager.initError.
/// The reset object goes away once the splash is loading, so a later reset can run.
/// </summary>
public class AJPWReset : CoreReset
{
	protected override string _name
	{
		get { return "AJPWReset"; }
	}

	protected override IEnumerator ResetCoroutine()
	{
		CoreMessageManager.ClearListeners();
		yield return null;

		List<Object> roots = new List<Object>();
		GameObject[] objects = FindObjectsOfType<GameObject>();
		for (int i = 0; i < objects.Length; i++)
		{
			if (objects[i] != null && objects[i] != gameObject && objects[i].transform.parent == null)
			{
				roots.Add(objects[i]);
			}
		}
		// Delete goes from the last object to the first: reversed, the oldest roots (the UI
		// root with its open windows, whose OnClose still reads the world camera) go first.
		roots.Reverse();
		// The coroutine runner (GCR) goes last: what the others start on it as they go (the gift
		// popup the sign-up window opens as it is destroyed) ends with it, not on a new runner that
		// outlives the reset and its window manager.
		roots.Remove(GCR.instance.gameObject);
		roots.Insert(0, GCR.instance.gameObject);
		Delete(roots.ToArray());
		yield return null;

		BundleManager2.ForceUnloadAllAssetBundles();
		CoreBundleManager.UnloadLocalBundles();

		CoreBase<Core>.IsResetting = false;
		CoreBase<SplashCore>.IsResetting = false;
		SceneManager.LoadScene("Splash");
		yield return null;
		Destroy(gameObject);
	}
}
