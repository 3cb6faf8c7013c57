using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The root of a loaded level scene: where avatars appear, the level's camera colliders (plain,
/// den and the older box colliders the camera switches between), the camera effect, the window
/// skin bundle, and whether the level is a party. FadeLevel dims the level's renderers (a hotspot
/// close-up fades the room behind it). The latest level root to wake is the instance.
/// </summary>
public class LevelBase : MonoBehaviour
{
	public static LevelBase instance { get; private set; }

	public Transform defaultSpawnPoint;
	public List<MeshCollider> StandardCameraMeshColliders = new List<MeshCollider>();
	public List<MeshCollider> DenCameraMeshColliders = new List<MeshCollider>();
	public GameObject[] OldCameraColliders;
	public GameObject levelCameraFX;
	public string windowSkinBundleID;
	public bool isParty;
	public GameObject[] fadeObjects;

	public bool IsFaded { get; private set; }

	protected virtual void Awake()
	{
		instance = this;
		if (defaultSpawnPoint == null)
		{
			defaultSpawnPoint = transform;
		}
	}

	protected virtual void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Hides (true) or shows again (false) the level objects marked for fading.
	/// </summary>
	public void FadeLevel(bool inFade)
	{
		IsFaded = inFade;
		if (fadeObjects == null)
		{
			return;
		}
		for (int i = 0; i < fadeObjects.Length; i++)
		{
			if (fadeObjects[i] != null)
			{
				fadeObjects[i].SetActive(!inFade);
			}
		}
	}
}
