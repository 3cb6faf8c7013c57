using UnityEngine;

/// <summary>
/// Self-making singleton: instance is the live T, or a new object holding one, kept across scene
/// loads. Init runs once, when the instance wakes up.
/// </summary>
public class FENSANORMonoSingleton<T> : MonoBehaviour where T : FENSANORMonoSingleton<T>
{
	private static T _instance;
	private bool _initialized;

	public static T instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>();
				if (_instance == null)
				{
					GameObject singleton = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(singleton);
					_instance = singleton.AddComponent<T>();
				}
				_instance.RunInit();
			}
			return _instance;
		}
	}

	public virtual void Init() { }

	private void RunInit()
	{
		if (_initialized)
		{
			return;
		}
		_initialized = true;
		Init();
	}

	protected virtual void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(this);
			return;
		}
		_instance = (T)this;
		RunInit();
	}

	protected virtual void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
