using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the life cycle of every ManagedBehaviour. Behaviours are grouped by the manager named in
/// their [ManagedBehaviourManager] attribute; a group is held until that manager is ready, i.e. a
/// live manager of that name (its own class, a base class or a class derived from it) has finished
/// its Init. A name that is no manager class never holds its group. The runner object calls the
/// held calls as they come due and MUpdate on every started behaviour once a frame.
/// </summary>
public class ManagedBehaviourManager : MonoBehaviour
{
	private static ManagedBehaviourManager _runner;
	private static List<ManagedBehaviour> _behaviours = new List<ManagedBehaviour>();
	private static List<ManagedBehaviour> _held = new List<ManagedBehaviour>();
	private static Dictionary<Type, string> _managerNames = new Dictionary<Type, string>();
	private static Dictionary<string, Type> _managerTypes = new Dictionary<string, Type>();

	public static string GetManagerName(Type inType)
	{
		string name;
		if (!_managerNames.TryGetValue(inType, out name))
		{
			object[] attributes = inType.GetCustomAttributes(typeof(ManagedBehaviourManagerAttribute), true);
			name = attributes.Length > 0 ? ((ManagedBehaviourManagerAttribute)attributes[0]).managerName : string.Empty;
			_managerNames[inType] = name ?? string.Empty;
		}
		return name ?? string.Empty;
	}

	private static Type FindManagerType(string inName)
	{
		Type type;
		if (_managerTypes.TryGetValue(inName, out type))
		{
			return type;
		}
		type = null;
		foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type candidate = assembly.GetType(inName, false);
			if (candidate != null && typeof(ManagerBase).IsAssignableFrom(candidate))
			{
				type = candidate;
				break;
			}
		}
		_managerTypes[inName] = type;
		return type;
	}

	/// <summary>
	/// True when nothing is named, when the name is no manager class, or when a live manager of
	/// that kind has initialised.
	/// </summary>
	public static bool IsManagerReady(string inManagerName)
	{
		if (string.IsNullOrEmpty(inManagerName))
		{
			return true;
		}
		Type type = FindManagerType(inManagerName);
		if (type == null)
		{
			return true;
		}
		List<ManagerBase> managers = ManagerBase.LiveManagers;
		for (int i = 0; i < managers.Count; i++)
		{
			ManagerBase manager = managers[i];
			if (manager == null || !manager.IsInitialized)
			{
				continue;
			}
			Type managerType = manager.GetType();
			if (type.IsAssignableFrom(managerType) || managerType.IsAssignableFrom(type))
			{
				return true;
			}
		}
		return false;
	}

	private static void EnsureRunner()
	{
		if (_runner != null)
		{
			return;
		}
		GameObject runnerObject = new GameObject("ManagedBehaviourManager");
		DontDestroyOnLoad(runnerObject);
		_runner = runnerObject.AddComponent<ManagedBehaviourManager>();
	}

	public static void Register(ManagedBehaviour inBehaviour)
	{
		EnsureRunner();
		if (!_behaviours.Contains(inBehaviour))
		{
			_behaviours.Add(inBehaviour);
		}
		Refresh(inBehaviour);
	}

	/// <summary>
	/// Runs what is due for the behaviour now, and keeps it held if something is still waiting.
	/// </summary>
	public static void Refresh(ManagedBehaviour inBehaviour)
	{
		if (inBehaviour.Advance())
		{
			_held.Remove(inBehaviour);
		}
		else if (!_held.Contains(inBehaviour))
		{
			_held.Add(inBehaviour);
		}
	}

	public static void Unregister(ManagedBehaviour inBehaviour)
	{
		_behaviours.Remove(inBehaviour);
		_held.Remove(inBehaviour);
	}

	/// <summary>
	/// Runs the held calls that have come due, e.g. once a manager has finished its Init.
	/// </summary>
	public static void ReleaseHeld()
	{
		if (_held.Count == 0)
		{
			return;
		}
		ManagedBehaviour[] held = _held.ToArray();
		for (int i = 0; i < held.Length; i++)
		{
			if (held[i] == null)
			{
				_held.Remove(held[i]);
				continue;
			}
			Refresh(held[i]);
		}
	}

	private void Update()
	{
		ReleaseHeld();
		ManagedBehaviour[] behaviours = _behaviours.ToArray();
		for (int i = 0; i < behaviours.Length; i++)
		{
			if (behaviours[i] == null)
			{
				_behaviours.Remove(behaviours[i]);
				continue;
			}
			try
			{
				behaviours[i].ManagedUpdate();
			}
			catch (Exception e)
			{
				Debug.LogException(e, behaviours[i]);
			}
		}
		BackButtonHandler.Update();
	}

	private void OnDestroy()
	{
		if (_runner == this)
		{
			_runner = null;
		}
	}
}
