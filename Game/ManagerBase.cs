using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Life cycle shared by every manager. A core (CoreBase) takes its managers one after another in
/// the order of its fields: Init, then InitCoroutine when HasInitCoroutine, then FinishCoroutine
/// when HasFinishCoroutine; the manager is then initialised, and its MStart and the behaviours
/// waiting for it run, before the next manager starts. A manager that no core owns runs the same
/// steps itself from its Start. Deinit undoes Init.
/// </summary>
public abstract class ManagerBase : ManagedBehaviour
{
	private static List<ManagerBase> _liveManagers = new List<ManagerBase>();

	[NonSerialized] private bool _ownedByCore;
	[NonSerialized] private bool _initialized;

	public static List<ManagerBase> LiveManagers { get { return _liveManagers; } }

	public bool IsInitialized { get { return _initialized; } }
	public bool IsOwnedByCore { get { return _ownedByCore; } }

	public override bool CanManagedStart
	{
		get { return _initialized && base.CanManagedStart; }
	}

	public virtual void Init() { }

	public virtual bool HasInitCoroutine()
	{
		return false;
	}

	public virtual IEnumerator InitCoroutine()
	{
		yield break;
	}

	public virtual bool HasFinishCoroutine()
	{
		return false;
	}

	public virtual IEnumerator FinishCoroutine()
	{
		yield break;
	}

	public virtual void Deinit() { }

	public override void Awake()
	{
		if (!_liveManagers.Contains(this))
		{
			_liveManagers.Add(this);
		}
		OnRegister();
		base.Awake();
	}

	/// <summary>
	/// Called as the manager comes alive, before UAwake; SingletonManagerBase sets its instance here.
	/// </summary>
	protected virtual void OnRegister() { }

	public override void Start()
	{
		base.Start();
		if (!_ownedByCore && !_initialized)
		{
			StartCoroutine(SelfInit());
		}
	}

	private IEnumerator SelfInit()
	{
		Init();
		if (HasInitCoroutine())
		{
			yield return StartCoroutine(InitCoroutine());
		}
		if (HasFinishCoroutine())
		{
			yield return StartCoroutine(FinishCoroutine());
		}
		MarkInitialized();
	}

	public override void OnDestroy()
	{
		_liveManagers.Remove(this);
		base.OnDestroy();
	}

	/// <summary>
	/// Marks the manager as one its core initialises, so it does not start itself.
	/// </summary>
	public void SetOwnedByCore()
	{
		_ownedByCore = true;
	}

	public void MarkInitialized()
	{
		_initialized = true;
		ManagedBehaviourManager.ReleaseHeld();
	}

	public void MarkDeinitialized()
	{
		_initialized = false;
	}
}
