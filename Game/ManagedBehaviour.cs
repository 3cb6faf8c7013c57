using System;
using UnityEngine;

/// <summary>
/// Behaviour whose life cycle runs through ManagedBehaviourManager. UAwake runs in the engine's
/// Awake; MAwake, MOnEnable, MStart, MUpdate, MOnDisable and MOnDestroy run once the manager named
/// in its [ManagedBehaviourManager] attribute is ready (at once when there is none), in the
/// engine's order: MAwake, MOnEnable, MStart, then MUpdate every frame while active and enabled.
/// </summary>
public class ManagedBehaviour : MonoBehaviour
{
	[NonSerialized] private bool _managedAwake;
	[NonSerialized] private bool _managedStarted;
	[NonSerialized] private bool _engineStarted;
	[NonSerialized] private bool _engineEnabled;
	[NonSerialized] private bool _destroyed;
	[NonSerialized] private Transform _cachedTrans;

	/// <summary>
	/// The behaviour's transform, looked up once.
	/// </summary>
	public Transform CachedTrans
	{
		get
		{
			if (_cachedTrans == null)
			{
				_cachedTrans = transform;
			}
			return _cachedTrans;
		}
	}

	/// <summary>
	/// True once MAwake has run.
	/// </summary>
	public bool IsManagedAwake { get { return _managedAwake; } }
	public bool IsManagedStarted { get { return _managedStarted; } }

	/// <summary>
	/// Name of the manager this behaviour waits for, from its [ManagedBehaviourManager] attribute;
	/// empty when it has none.
	/// </summary>
	public virtual string ManagerName
	{
		get { return ManagedBehaviourManager.GetManagerName(GetType()); }
	}

	/// <summary>
	/// Whether the held calls may run now.
	/// </summary>
	public virtual bool IsManagerReady
	{
		get { return ManagedBehaviourManager.IsManagerReady(ManagerName); }
	}

	/// <summary>
	/// Whether MStart and MUpdate may run now. Managers override this to wait for their own Init.
	/// </summary>
	public virtual bool CanManagedStart
	{
		get { return IsManagerReady; }
	}

	/// <summary>
	/// Hooks for a class that keeps a static instance (e.g. SingletonUIWindow), called by the
	/// subclass as it wakes up and as it goes.
	/// </summary>
	public virtual void SetInstanceInternal() { }
	public virtual void UnsetInstanceInternal() { }

	public virtual void UAwake() { }
	public virtual void MAwake() { }
	public virtual void MStart() { }
	public virtual void MUpdate() { }
	public virtual void MOnEnable() { }
	public virtual void MOnDisable() { }
	public virtual void MOnDestroy() { }

	public virtual void Awake()
	{
		UAwake();
		ManagedBehaviourManager.Register(this);
	}

	public virtual void Start()
	{
		_engineStarted = true;
		ManagedBehaviourManager.Refresh(this);
	}

	public virtual void OnEnable()
	{
		_engineEnabled = true;
		if (_managedAwake)
		{
			MOnEnable();
		}
	}

	public virtual void OnDisable()
	{
		_engineEnabled = false;
		if (_managedAwake)
		{
			MOnDisable();
		}
	}

	public virtual void OnDestroy()
	{
		_destroyed = true;
		ManagedBehaviourManager.Unregister(this);
		if (_managedAwake)
		{
			MOnDestroy();
		}
	}

	/// <summary>
	/// Runs the held calls that are due; returns true when nothing is held any more.
	/// </summary>
	internal bool Advance()
	{
		if (_destroyed || this == null)
		{
			return true;
		}
		if (!_managedAwake)
		{
			if (!IsManagerReady)
			{
				return false;
			}
			_managedAwake = true;
			MAwake();
			// When the engine has not called OnEnable yet, OnEnable itself calls MOnEnable.
			if (_engineEnabled && isActiveAndEnabled)
			{
				MOnEnable();
			}
		}
		if (!_managedStarted && _engineStarted && isActiveAndEnabled && CanManagedStart)
		{
			_managedStarted = true;
			MStart();
		}
		return _managedStarted;
	}

	internal void ManagedUpdate()
	{
		if (_managedStarted && !_destroyed && isActiveAndEnabled)
		{
			MUpdate();
		}
	}

	protected void Log(object inMessage)
	{
		Dbg.Log(inMessage, this);
	}

	protected void LogWarning(object inMessage)
	{
		Dbg.LogWarning(inMessage, this);
	}

	protected void LogError(object inMessage)
	{
		Dbg.LogError(inMessage, this);
	}
}
