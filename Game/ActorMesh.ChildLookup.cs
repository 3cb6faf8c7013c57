using System.Collections.Generic;
using UnityEngine;

public sealed partial class ActorMesh
{
	private Dictionary<string, Transform> _fastFindCache = new Dictionary<string, Transform>();

	/// <summary>
	/// Finds the node named inName under inRoot (inRoot itself included). With inRecursive the
	/// whole hierarchy is searched, otherwise only direct children. An exact name wins; with
	/// inContains a node whose name contains inName (ignoring case) is taken when there is no
	/// exact one. With inUseCache the answer is remembered per name until
	/// ResetFastFindChildByName, which ClearAll calls when the mesh is rebuilt.
	/// </summary>
	public Transform FastFindChildByName(Transform inRoot, string inName, bool inRecursive, bool inContains, bool inUseCache)
	{
		if (inRoot == null || string.IsNullOrEmpty(inName))
		{
			return null;
		}

		string cacheKey = inName + (inContains ? "*" : string.Empty);
		Transform cFound;
		if (inUseCache && _fastFindCache.TryGetValue(cacheKey, out cFound) && cFound != null)
		{
			return cFound;
		}

		Transform cContains = null;
		cFound = null;
		Queue<Transform> cOpen = new Queue<Transform>();
		cOpen.Enqueue(inRoot);
		while (cOpen.Count > 0 && cFound == null)
		{
			Transform cNode = cOpen.Dequeue();
			if (cNode.name == inName)
			{
				cFound = cNode;
				break;
			}
			if (inContains && cContains == null && cNode.name.IndexOf(inName, System.StringComparison.OrdinalIgnoreCase) >= 0)
			{
				cContains = cNode;
			}
			if (inRecursive || cNode == inRoot)
			{
				for (int i = 0; i < cNode.childCount; i++)
				{
					cOpen.Enqueue(cNode.GetChild(i));
				}
			}
		}

		if (cFound == null)
		{
			cFound = cContains;
		}
		if (inUseCache && cFound != null)
		{
			_fastFindCache[cacheKey] = cFound;
		}
		return cFound;
	}

	public void ResetFastFindChildByName()
	{
		_fastFindCache.Clear();
	}
}
