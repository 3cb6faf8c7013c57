using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Root object of a scene's managers (SplashCore, Core). Its public manager fields are the managers
/// it owns, in declaration order; fields marked [NonSerialized] are scene-local and left alone. An
/// empty field is filled from the core's children, or with a new child object holding that
/// manager. From Start it initialises them one after another (see ManagerBase), showing each on
/// the splash progress bar, so a manager may use the ones declared before it; then it sets loaded
/// and sends "CoreLoaded".
/// </summary>
public class CoreBase<T> : MonoBehaviour where T : CoreBase<T>
{
	public static T instance { get; private set; }

	/// <summary>
	/// True once every manager of this core has initialised.
	/// </summary>
	public static bool loaded = false;

	public static bool Loaded
	{
		get { return loaded; }
	}

	/// <summary>
	/// Set while a reset tears the game down; a new core of this kind clears it.
	/// </summary>
	public static bool IsResetting { get; set; }

	[NonSerialized] private List<FieldInfo> _managerFields = new List<FieldInfo>();
	[NonSerialized] private List<ManagerBase> _managers = new List<ManagerBase>();

	protected virtual void Awake()
	{
		instance = (T)this;
		loaded = false;
		IsResetting = false;
		CollectManagers();
	}

	private void CollectManagers()
	{
		_managerFields.Clear();
		_managers.Clear();
		foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (!typeof(ManagerBase).IsAssignableFrom(field.FieldType) || field.IsDefined(typeof(NonSerializedAttribute), false))
			{
				continue;
			}
			_managerFields.Add(field);
		}
		// GetFields does not promise declaration order; metadata tokens follow it.
		_managerFields.Sort((FieldInfo a, FieldInfo b) => a.MetadataToken.CompareTo(b.MetadataToken));

		// Managers made here are built under an inactive holder, so they wake up already marked
		// as owned by this core.
		GameObject holder = null;
		for (int i = 0; i < _managerFields.Count; i++)
		{
			FieldInfo field = _managerFields[i];
			ManagerBase manager = field.GetValue(this) as ManagerBase;
			if (manager == null)
			{
				manager = GetComponentInChildren(field.FieldType, true) as ManagerBase;
			}
			if (manager == null && !field.FieldType.IsAbstract)
			{
				if (holder == null)
				{
					holder = new GameObject("Managers");
					holder.SetActive(false);
					holder.transform.SetParent(transform, false);
				}
				GameObject managerObject = new GameObject(field.FieldType.Name);
				managerObject.transform.SetParent(holder.transform, false);
				manager = managerObject.AddComponent(field.FieldType) as ManagerBase;
			}
			if (manager == null)
			{
				Dbg.LogError(GetType().Name + ": no manager for " + field.Name);
				continue;
			}
			field.SetValue(this, manager);
			manager.SetOwnedByCore();
			_managers.Add(manager);
		}
		if (holder != null)
		{
			holder.SetActive(true);
		}
	}

	protected virtual void Start()
	{
		StartCoroutine(InitManagers());
	}

	private IEnumerator InitManagers()
	{
		List<ManagerBase> managers = new List<ManagerBase>(_managers);
		List<string> names = new List<string>();
		for (int i = 0; i < _managerFields.Count; i++)
		{
			names.Add(_managerFields[i].Name);
		}

		for (int i = 0; i < managers.Count; i++)
		{
			if (managers[i] == null)
			{
				continue;
			}
			// A failing step is logged and the start-up goes on with the next manager.
			try
			{
				CoreSplashProgressManager.OnCoreInitManager(i < names.Count ? names[i] : managers[i].name);
			}
			catch (Exception e)
			{
				Debug.LogException(e, this);
			}
			try
			{
				managers[i].Init();
			}
			catch (Exception e)
			{
				Debug.LogException(e, managers[i]);
			}
			if (managers[i].HasInitCoroutine())
			{
				yield return StartCoroutine(managers[i].InitCoroutine());
			}
			if (managers[i] != null && managers[i].HasFinishCoroutine())
			{
				yield return StartCoroutine(managers[i].FinishCoroutine());
			}
			if (managers[i] != null)
			{
				managers[i].MarkInitialized();
			}
		}

		loaded = true;
		CoreMessageManager.SendMessageOld("CoreLoaded");
	}

	/// <summary>
	/// Deinits this core's managers, last first, e.g. before the splash core makes way for Main.
	/// </summary>
	public void DeinitManagers()
	{
		for (int i = _managers.Count - 1; i >= 0; i--)
		{
			ManagerBase manager = _managers[i];
			if (manager == null || !manager.IsInitialized)
			{
				continue;
			}
			manager.Deinit();
			manager.MarkDeinitialized();
		}
	}

	protected virtual void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
			loaded = false;
		}
	}
}
