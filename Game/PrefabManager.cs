/*
 * Resolves string IDs of the form group:name to prefabs and textures, loading them from Resources
 * on demand and counting references to each loaded asset. PrefabManager finds or creates the
 * PrefabGroup named by the text before the first colon. That group then looks up the text after
 * it. Objects instantiated from loaded resources carry a LoadedResource component pointing back at
 * their group, and its OnDestroy lowers the count. Once a count reaches zero, the group calls
 * SharedUtils.ClearAssets and drops the entry.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class PrefabManager : FENSANORMonoSingleton<PrefabManager>
{
	public List<PrefabGroup> prefabGroups = new List<PrefabGroup>();

	/// <summary>
	/// Never returns null: an unknown group name is added as a new empty group, so later lookups
	/// find it. Only the part before the first ':' is used, so "ui:icon" selects group "ui", and an
	/// ID with no colon uses the whole string.
	/// </summary>
	public PrefabGroup GetPrefabGroupFromID(string inID)
	{
		string[] groupAndID = inID.Split(':');
		string idString = groupAndID[0];
		
		foreach(PrefabGroup prefabGroup in prefabGroups)
		{
			if ( prefabGroup.groupID == idString)
			{
				return prefabGroup;
			}
		}
		PrefabGroup newPrefabGroup = new PrefabGroup();
		newPrefabGroup.groupID = idString;
		prefabGroups.Add(newPrefabGroup);
		return newPrefabGroup;
	}
	
	/// <summary>
	/// Unlike GetPrefabGroupFromID, this matches inID whole and adds nothing; on a miss it logs and
	/// returns null.
	/// </summary>
	public PrefabGroup GetPrefabGroup(string inID)
	{
		foreach(PrefabGroup prefabGroup in prefabGroups)
		{
			if ( prefabGroup.groupID == inID)
			{
				return prefabGroup;
			}
		}
		Dbg.Log("ERROR: Unable to find Prefab Group for ID: " + inID);
		return null;
	}
	
	public GameObject GetPrefabWithID(string inID, Vector3 inPosition = new Vector3(), Quaternion inRotation = new Quaternion())
	{
		// The full ID is passed on, and the group reads the part after the first colon, so the ID
		// needs a colon for that step.
		PrefabGroup prefabGroup = GetPrefabGroupFromID(inID);
		return prefabGroup.GetPrefabWithID(inID, inPosition, inRotation);
	}
	
	public Texture2D GetTextureWithID(string inID, GameObject inParentObject = null)
	{
		PrefabGroup prefabGroup = GetPrefabGroupFromID(inID);
		return prefabGroup.GetTextureWithID(inID, inParentObject);
	}
}
[System.Serializable]
public class PrefabGroup
{
	public string groupID;
	public List<GameObject> prefabs = new List<GameObject>();
	public Transform parentGroup;
	public List<PrefabLoadedResource> prefabLoadedResources = new List<PrefabLoadedResource>();
	
	/// <summary>
	/// Lowers the count of the entry with this ID by one. Only when the count falls to zero or
	/// below is the entry removed, after SharedUtils.ClearAssets(false) runs. An ID with no entry
	/// is ignored.
	/// </summary>
	public void DestroyLoadedResource(string inID)
	{
		PrefabLoadedResource found = null;
		foreach(PrefabLoadedResource loaded in prefabLoadedResources)
		{
			if ( loaded.id == inID)
			{
				loaded.refCount--;
				
				if ( loaded.refCount <= 0)
				{
					found = loaded;
				}
				else
				{
					return;
				}

				break;
			}
		}
		if (found != null)
		{
			found.refCount = 0;
			SharedUtils.ClearAssets(false);

			prefabLoadedResources.Remove(found);
		}
	}

	/// <summary>
	/// The second ':'-separated part is the Resources path, and "-1" means no texture. A cached
	/// texture has its count raised on each call. A fresh load starts at 1 and, if inParentObject
	/// is given, that object gets a LoadedResource so its destruction releases the reference.
	/// </summary>
	public Texture2D GetTextureWithID(string inID, GameObject inParentObject = null)
	{
		string[] groupAndID = inID.Split(':');
		inID = groupAndID[1];
		if (inID == "-1")
		{
			return null;
		}
		foreach(PrefabLoadedResource loaded in prefabLoadedResources)
		{
			if ( loaded.id == inID)
			{
				loaded.refCount++;
				return loaded.loadedTexture;
			}
		}
		
		Texture2D resource = (Texture2D)Resources.Load(inID);
		if ( resource != null)
		{
			PrefabLoadedResource prefabResource = new PrefabLoadedResource();
			prefabResource.id = inID;
			prefabResource.refCount = 1;
			prefabResource.loadedTexture = resource;
			prefabLoadedResources.Add(prefabResource);
			
			if (inParentObject != null)
			{
				LoadedResource loadedResource = inParentObject.AddComponent<LoadedResource>();
				loadedResource.prefabGroup = this;
				loadedResource.prefabID = inID;
			}
			return resource;
		}
		Dbg.LogError("Unable to find Texture for ID: " + inID);
		return null;
	}
	
	
	/// <summary>
	/// Looks in three places in order. First the group's own prefabs list by name, returned as is
	/// with no instance or count. Then already loaded resources, where the count is raised and a
	/// new instance is made. Then Resources.Load, which adds an entry with count 1 and makes a new
	/// instance. Only the instantiated results carry a LoadedResource, so destroying each releases
	/// one reference.
	/// </summary>
	public GameObject GetPrefabWithID(string inID, Vector3 inPosition = new Vector3(), Quaternion inRotation = new Quaternion())
	{
		string[] groupAndID = inID.Split(':');
		inID = groupAndID[1];
		if (inID == "-1")
		{
			return null;
		}

		foreach(GameObject prefab in prefabs)
		{
			if (prefab != null && prefab.name == inID)
			{
				return prefab;
			}
		}
		foreach(PrefabLoadedResource loaded in prefabLoadedResources)
		{
			if ( loaded.id == inID)
			{
				loaded.refCount++;
				GameObject loadedResourceResult = (GameObject)GameObject.Instantiate(loaded.loadedObject, inPosition, inRotation);
				
				// The instance may already hold a LoadedResource copied from the prefab; reusing
				// it keeps one release per destroyed instance.
				LoadedResource loadedResource = loadedResourceResult.GetComponent<LoadedResource>();
				if ( loadedResource == null)
				{
					loadedResource = loadedResourceResult.AddComponent<LoadedResource>();
				}
				loadedResource.prefabGroup = this;
				loadedResource.prefabID = inID;
				return loadedResourceResult;
			}
		}
		
		GameObject newResource = (GameObject)Resources.Load(inID);
		if ( newResource != null)
		{
			PrefabLoadedResource prefabResource = new PrefabLoadedResource();
			prefabResource.id = inID;
			prefabResource.refCount = 1;
			prefabResource.loadedObject = newResource;
			prefabLoadedResources.Add(prefabResource);
			
			GameObject newResult = (GameObject)GameObject.Instantiate(newResource, inPosition, inRotation);
			
			LoadedResource loadedResource = newResult.GetComponent<LoadedResource>();
			if ( loadedResource == null)
			{
				loadedResource = newResult.AddComponent<LoadedResource>();
			}
			loadedResource.prefabGroup = this;
			loadedResource.prefabID = inID;
			return newResult;
		}
		Dbg.LogError("Unable to find Prefab for ID: " + inID);
		return null;
	}
}
[System.Serializable]
public class PrefabLoadedResource
{
	public string id;
	public GameObject loadedObject;
	public Texture2D loadedTexture;
	/// <summary>
	/// A load sets this to 1, each cache hit adds 1, and each DestroyLoadedResource subtracts 1.
	/// </summary>
	public int refCount;
}
/// <summary>
/// The PrefabGroup methods that add this component set prefabGroup, and OnDestroy calls into it
/// with prefabID.
/// </summary>
[ExecuteInEditMode]
public class LoadedResource : MonoBehaviour
{
	public PrefabGroup prefabGroup;
	public string prefabID = "-1";

	void OnDestroy()
	{
		prefabGroup.DestroyLoadedResource(prefabID);
	}
}
