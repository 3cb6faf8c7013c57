/// <summary>
/// ManagedBehaviour with one live instance, set as it wakes up and cleared when it is destroyed.
/// </summary>
public class SingletonManagedBehaviour<T> : ManagedBehaviour where T : SingletonManagedBehaviour<T>
{
	public static T instance { get; private set; }

	public override void Awake()
	{
		instance = (T)this;
		base.Awake();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if (instance == this)
		{
			instance = null;
		}
	}
}
