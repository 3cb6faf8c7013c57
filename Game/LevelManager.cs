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

	public static bool IsLoading { get; protected set; }

	public static bool mainSceneLoaded { get; private set; }

	/// <summary>
	/// True once the last scene asked for has loaded.
	/// </summary>
	public bool levelLoaded
	{
		get { return !IsLoading; }
	}

	/// <summary>
	/// The level the player is in and the one before it; the room manager knows them.
	/// </summary>
	public virtual LevelDef currentLevelDef
	{
		get { return null; }
	}

	public virtual LevelDef previousLevelDef
	{
		get { return null; }
	}

	/// <summary>
	/// Moves the player to a level by def id or name; the room manager does it.
	/// </summary>
	public virtual void TeleportToLevel(string inLevelDefIDOrName, bool inShowLoadScreen = false, bool inForce = false)
	{
		Dbg.LogWarning("LevelManager.TeleportToLevel: no room manager to load " + inLevelDefIDOrName);
	}

	/// <summary>
	/// A load in progress goes with the last level manager (a reset tears the game down).
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();
		if (instance == null)
		{
			IsLoading = false;
		}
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
