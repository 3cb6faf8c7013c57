using UnityEngine;

/// <summary>
/// Manager with one live instance. instance is the manager of type T, or the live manager that is
/// a T (a manager of a class derived from T, e.g. GlobalSettingsManager for
/// CoreGlobalSettingsManager).
/// </summary>
public class SingletonManagerBase<T> : ManagerBase where T : MonoBehaviour
{
	protected static T _instance;

	public static T instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = null;
				for (int i = 0; i < LiveManagers.Count; i++)
				{
					T manager = LiveManagers[i] as T;
					if (manager != null)
					{
						_instance = manager;
						break;
					}
				}
			}
			return _instance;
		}
	}

	protected override void OnRegister()
	{
		T self = this as T;
		if (self != null && _instance == null)
		{
			_instance = self;
		}
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if (_instance == (object)this)
		{
			_instance = null;
		}
	}
}
