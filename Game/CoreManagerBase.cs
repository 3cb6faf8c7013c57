using UnityEngine;

/// <summary>
/// Manager of the core framework (CoreXManager); coreInstance is its live instance, which may be
/// of a game class derived from it (e.g. GlobalSettingsManager : CoreGlobalSettingsManager).
/// </summary>
public class CoreManagerBase<T> : SingletonManagerBase<T> where T : MonoBehaviour
{
	public static T coreInstance
	{
		get { return instance; }
	}
}
