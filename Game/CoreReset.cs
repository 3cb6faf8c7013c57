using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CoreReset : MonoBehaviour
{
	/// <summary>
	/// Set once in Awake and never cleared here, so any later CoreReset destroys itself.
	/// </summary>
	public static CoreReset instance { get; private set; }

	/// <summary>
	/// Being override by children. 
	/// </summary>
	protected virtual string _name
	{
		get
		{
			return "Reset Unimplemented";
		}
	}

	/// <summary>
	/// Singleton pattern for persistent game object
	/// or destory it if the instance is already created
	/// </summary>
	private void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}

		// A reset already under way also makes this object destroy itself, so only one reset
		// coroutine runs.
		if (CoreBase<Core>.IsResetting)
		{
			Destroy(gameObject);
			return;
		}

		instance = this;
		// GetDeleteList skips objects with this name, so the reset never deletes its own object.
		gameObject.name = _name;
		DontDestroyOnLoad(gameObject);
		
		// Must happen before kicking off the coroutine
		CoreBase<Core>.IsResetting = true;
		// Static fields are separate for each closed generic type, so SplashCore's flag has to be
		// set apart from Core's.
		CoreBase<SplashCore>.IsResetting = true;

		StartCoroutine(ResetCoroutine());
	}
	
	/// <summary>
	/// Empty placeholder that is being overridden by children.
	/// </summary>
	protected virtual IEnumerator ResetCoroutine()
	{
		Debug.LogError("RESET NOT IMPLEMENTED! FIX ME BEFORE LAUNCHING ON IOS OR APPLE COULD FAIL US");
		Application.Quit();
		
		// Blank yield to satisfy return type for coroutine
		yield break;
	}

	/// <summary>
	/// Given a game object array, will find any game object that is not the _name or the
	/// camera background
	/// Destorys the game object
	/// </summary>
	protected void Delete(Object[] inObjects)
	{
		List<Object> tempList = GetDeleteList(inObjects);

		if (tempList == null || tempList.Count == 0)
		{
			return;
		}

		int count = tempList.Count;
		for (int i = count-1; i >= 0; --i)
		{
			// Unity's == treats destroyed objects as null, so entries already gone are skipped.
			if (tempList[i] == null)
			{
				continue;
			}

			GameObject tempGameObject = tempList[i] as GameObject;
			Transform tempTransform = tempList[i] as Transform;

			// A Transform stands for its GameObject, so the whole object is destroyed, not just
			// the component.
			if (tempTransform && tempTransform.gameObject != null)
			{
				tempGameObject = tempTransform.gameObject;
			}

			if (tempGameObject != null)
			{
				Destroy(tempGameObject);
			}
			else
			{
				Resources.UnloadAsset(tempList[ i ]);
				Destroy(tempList[i]);
			}
		}

		CoreSharedUtils.ClearAssets(whileLoadingOnly: true, markForReload: false);
	}
	
	/// <summary>
	/// Given a list of game objects, check for ones to be destroyed and return as a list
	/// </summary>
	protected List<T> GetDeleteList<T>(T[] inList) where T : class
	{
		List<T> deleteList = new List<T>();
		for (int i = 0; i < inList.Length; i++)
		{
			Object tempObject = inList[i] as Object;

			if (tempObject == null)
			{
				continue;
			}

			if (tempObject.name == "Camera_Background (DO NOT DELETE)" ||
			    tempObject.name == _name ||
			    tempObject.name.Contains("DOTween") ||
			    tempObject.name.Contains("KeyboardSkin"))
			{
				continue;
			}

			// Objects with any hide flag set are left alone.
			if (tempObject.hideFlags != HideFlags.None)
			{
				continue;
			}

			// Chart data has to survive the reset.
			if(tempObject is ChartDataObject)
			{
				continue;
			}

			ParticleSystemRenderer tempParticleSystemRenderer = tempObject as ParticleSystemRenderer;

			if (tempParticleSystemRenderer != null)
			{
				// Materials are torn down in place. DeleteMaterial goes back through Delete, so
				// their textures and shaders still pass this filter.
				for (int j = 0; j < tempParticleSystemRenderer.sharedMaterials.Length; j++)
				{
					DeleteMaterial(tempParticleSystemRenderer.sharedMaterials[j]);
				}
			}

			Material tempMaterial = tempObject as Material;

			if (tempMaterial != null)
			{
				DeleteMaterial(tempMaterial);
			}

			T tempT = tempObject as T;
			// Keeps duplicates out so nothing is destroyed twice.
			if(!deleteList.Contains(tempT))
				deleteList.Add(tempT);
		}
		return deleteList;
	}

	protected void DeleteMaterial(Material inMaterial)
	{
		if (inMaterial != null)
		{
			if (inMaterial.mainTexture != null)
			{   
				// Goes through Delete, so the texture is filtered by GetDeleteList before it is
				// unloaded.
				Delete(new Object[] {inMaterial.mainTexture});
				inMaterial.mainTexture = null;
			}

			if (inMaterial.shader != null)
			{
				Delete(new Object[]{inMaterial.shader});
				inMaterial.shader = null;
			}
		}
	}
}
