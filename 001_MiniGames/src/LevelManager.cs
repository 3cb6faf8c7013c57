using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes alongside the ones already open, e.g. "Main" from the splash. IsLoading is set
/// until the scene is in; mainSceneLoaded once "Main" is.
/// </summary>
public class LevelManager : SingletonManagerBase<LevelManager>
{
	public const string MAIN_SCENE = "Main";

	public static bool IsLoading { get; private set; }

	public static bool mainSceneLoaded { get; private set; }

	/// <summary>
	/// True once the last scene asked for has loaded.
	/// </summary>
	public bool levelLoaded
	{
		get { return !IsLoading; }
	}

	public static void LoadLevelAdditive(string inSceneName)
	{
		IsLoading = true;
		AsyncOperation operation = SceneManager.LoadSceneAsync(inSceneName, LoadSceneMode.Additive);
		GCR.instance.StartCoroutine(WaitForLevel(inSceneName, operation));
	}

	private static IEnumerator WaitForLevel(string inSceneName, AsyncOperation inOperation)
	{
		if (inOperation != null)
		{
			yield return inOperation;
		}
		if (inSceneName == MAIN_SCENE)
		{
			mainSceneLoaded = true;
		}
		IsLoading = false;
	}
}
