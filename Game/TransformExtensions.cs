using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Extensions on Transform: finding children, layers, activation, materials and shader values of a
/// whole hierarchy.
/// </summary>
public static partial class TransformExtensions
{
	#region Finding

	/// <summary>
	/// The first object below inRoot (depth first, inactive ones included) with this name; null
	/// when there is none.
	/// </summary>
	public static Transform FindChildByName(this Transform inRoot, string inName, bool inCaseSensitive = true)
	{
		if (inRoot == null || inName == null)
		{
			return null;
		}

		System.StringComparison comparison = inCaseSensitive ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase;
		for (int i = 0; i < inRoot.childCount; i++)
		{
			Transform child = inRoot.GetChild(i);
			if (string.Equals(child.name, inName, comparison))
			{
				return child;
			}

			Transform found = FindChildByName(child, inName, inCaseSensitive);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// Every object below inRoot whose name contains one of the given parts, ignoring case.
	/// </summary>
	public static List<Transform> FindChildrenByName(this Transform inRoot, params string[] inNameParts)
	{
		List<Transform> result = new List<Transform>();
		if (inRoot != null && inNameParts != null)
		{
			CollectChildrenByName(inRoot, inNameParts, result);
		}
		return result;
	}

	private static void CollectChildrenByName(Transform inParent, string[] inNameParts, List<Transform> inResult)
	{
		for (int i = 0; i < inParent.childCount; i++)
		{
			Transform child = inParent.GetChild(i);
			for (int n = 0; n < inNameParts.Length; n++)
			{
				if (!string.IsNullOrEmpty(inNameParts[n]) && child.name.CaseInsensitiveContains(inNameParts[n]))
				{
					inResult.Add(child);
					break;
				}
			}
			CollectChildrenByName(child, inNameParts, inResult);
		}
	}

	/// <summary>
	/// The first object at or below inRoot that has a skinned mesh renderer.
	/// </summary>
	public static Transform FindSkinnedMeshObject(this Transform inRoot)
	{
		if (inRoot == null)
		{
			return null;
		}

		SkinnedMeshRenderer skinned = inRoot.GetComponentInChildren<SkinnedMeshRenderer>(true);
		return skinned != null ? skinned.transform : null;
	}

	/// <summary>
	/// The first skinned mesh object at or below inRoot whose name contains inNamePart (ignoring
	/// case).
	/// </summary>
	public static Transform FindSkinnedMeshObjectContainingName(this Transform inRoot, string inNamePart)
	{
		if (inRoot == null)
		{
			return null;
		}

		SkinnedMeshRenderer[] skinned = inRoot.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		for (int i = 0; i < skinned.Length; i++)
		{
			if (skinned[i].name.CaseInsensitiveContains(inNamePart))
			{
				return skinned[i].transform;
			}
		}
		return null;
	}

	/// <summary>
	/// Every component of type T on inRoot and below, inactive objects included.
	/// </summary>
	public static List<T> GetAllComponentsOfType<T>(this Transform inRoot) where T : Component
	{
		List<T> result = new List<T>();
		if (inRoot != null)
		{
			result.AddRange(inRoot.GetComponentsInChildren<T>(true));
		}
		return result;
	}

	public static List<T> GetAllComponentsInChildren<T>(this Transform inRoot) where T : Component
	{
		return GetAllComponentsOfType<T>(inRoot);
	}

	public static List<MeshCollider> GetAllChildMeshColliders(this Transform inRoot, bool inIncludeInactive = true)
	{
		List<MeshCollider> result = new List<MeshCollider>();
		if (inRoot != null)
		{
			result.AddRange(inRoot.GetComponentsInChildren<MeshCollider>(inIncludeInactive));
		}
		return result;
	}

	/// <summary>
	/// Every UI tween below inRoot (inactive ones included) in the given tween group.
	/// </summary>
	public static List<UITweener> GetAllChildUITweeners(this Transform inRoot, int inTweenGroup)
	{
		List<UITweener> result = new List<UITweener>();
		if (inRoot == null)
		{
			return result;
		}

		UITweener[] tweens = inRoot.GetComponentsInChildren<UITweener>(true);
		for (int i = 0; i < tweens.Length; i++)
		{
			if (tweens[i].tweenGroup == inTweenGroup)
			{
				result.Add(tweens[i]);
			}
		}
		return result;
	}

	#endregion

	#region Hierarchy and activation

	/// <summary>
	/// Puts the object and everything below it on the layer.
	/// </summary>
	public static void SetLayer(this Transform inRoot, int inLayer)
	{
		if (inRoot == null)
		{
			return;
		}

		inRoot.gameObject.layer = inLayer;
		for (int i = 0; i < inRoot.childCount; i++)
		{
			SetLayer(inRoot.GetChild(i), inLayer);
		}
	}

	public static void SetActive(this Transform inTransform, bool inActive)
	{
		CoreSharedUtils.SetActive(inTransform, inActive);
	}

	public static void SetActiveUI(this Transform inTransform, bool inActive)
	{
		SharedUtils.SetActiveUI(inTransform, inActive);
	}

	/// <summary>
	/// Turns every particle effect below the object on (playing) or off (stopped and hidden).
	/// </summary>
	public static void SetActiveFXRecursively(this Transform inRoot, bool inActive)
	{
		if (inRoot == null)
		{
			return;
		}

		ParticleSystem[] systems = inRoot.GetComponentsInChildren<ParticleSystem>(true);
		for (int i = 0; i < systems.Length; i++)
		{
			ParticleSystem system = systems[i];
			if (system.transform != inRoot)
			{
				CoreSharedUtils.SetActive(system.gameObject, inActive);
			}

			if (inActive)
			{
				system.Play();
			}
			else
			{
				system.Stop();
			}
		}
	}

	/// <summary>
	/// Parents a UI object: it keeps the parent's layer and sits at the parent's origin at scale 1.
	/// </summary>
	public static void SetParentUI(this Transform inTransform, Transform inParent)
	{
		inTransform.SetParent(inParent, false);
		inTransform.localPosition = Vector3.zero;
		inTransform.localRotation = Quaternion.identity;
		inTransform.localScale = Vector3.one;
		if (inParent != null)
		{
			inTransform.SetLayer(inParent.gameObject.layer);
		}
	}

	/// <summary>
	/// Parents the object and puts it at the parent's origin, unrotated.
	/// </summary>
	public static void SetParentAndResetToZero(this Transform inTransform, Transform inParent)
	{
		inTransform.SetParent(inParent, false);
		inTransform.localPosition = Vector3.zero;
		inTransform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Destroys every child (at the end of the frame) and detaches them at once, so the parent
	/// counts no children from now on.
	/// </summary>
	public static void DestroyChildren(this Transform inParent)
	{
		if (inParent == null)
		{
			return;
		}

		for (int i = inParent.childCount - 1; i >= 0; i--)
		{
			Transform child = inParent.GetChild(i);
			child.SetParent(null, false);
			Object.Destroy(child.gameObject);
		}
	}

	#endregion

	#region Materials

	/// <summary>
	/// Gives every renderer below the object its own copies of its materials, so colour changes
	/// on this object leave other objects sharing the materials alone.
	/// </summary>
	public static void SplitAllMaterials(this Transform inRoot)
	{
		if (inRoot == null)
		{
			return;
		}

		Renderer[] renderers = inRoot.GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < renderers.Length; i++)
		{
			Material[] shared = renderers[i].sharedMaterials;
			Material[] copies = new Material[shared.Length];
			for (int m = 0; m < shared.Length; m++)
			{
				copies[m] = shared[m] != null ? new Material(shared[m]) : null;
			}
			renderers[i].sharedMaterials = copies;
		}
	}

	/// <summary>
	/// Sets a colour value on every material below the object that has it.
	/// </summary>
	public static void SetAllChildColors(this Transform inRoot, string inProperty, Color inColor)
	{
		ForEachMaterial(inRoot, material =>
		{
			if (material.HasProperty(inProperty))
			{
				material.SetColor(inProperty, inColor);
			}
		});
	}

	/// <summary>
	/// Sets a colour value on every material below the object, whether or not it had it before.
	/// </summary>
	public static void SetAllChildShaderColor(this Transform inRoot, string inProperty, Color inColor)
	{
		ForEachMaterial(inRoot, material => material.SetColor(inProperty, inColor));
	}

	/// <summary>
	/// Shows or hides the dirt layer of the avatar shader on every material below the object.
	/// </summary>
	public static void SetAllChildMultiShaderDirty(this Transform inRoot, bool inDirty = false)
	{
		ForEachMaterial(inRoot, material =>
		{
			material.SetFloat("_Dirty", inDirty ? 1f : 0f);
			if (inDirty)
			{
				material.EnableKeyword("DIRTY_ON");
			}
			else
			{
				material.DisableKeyword("DIRTY_ON");
			}
		});
	}

	private static void ForEachMaterial(Transform inRoot, System.Action<Material> inAction)
	{
		if (inRoot == null)
		{
			return;
		}

		Renderer[] renderers = inRoot.GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < renderers.Length; i++)
		{
			Material[] materials = renderers[i].sharedMaterials;
			for (int m = 0; m < materials.Length; m++)
			{
				if (materials[m] != null)
				{
					inAction(materials[m]);
				}
			}
		}
	}

	#endregion

	#region Tweens

	/// <summary>
	/// Rocks the object about its z axis: out to +inAngle, over to -inAngle and back to where it
	/// was, in inDuration seconds. inIgnoreTimeScale lets it run while the game is paused (UI).
	/// </summary>
	public static Sequence DoRock(this Transform inTransform, float inAngle, float inDuration, bool inIgnoreTimeScale = false)
	{
		Vector3 start = inTransform.localEulerAngles;
		Sequence sequence = DOTween.Sequence();
		sequence.Append(inTransform.DOLocalRotate(start + new Vector3(0f, 0f, inAngle), inDuration * 0.25f));
		sequence.Append(inTransform.DOLocalRotate(start - new Vector3(0f, 0f, inAngle), inDuration * 0.5f));
		sequence.Append(inTransform.DOLocalRotate(start, inDuration * 0.25f));
		sequence.SetUpdate(inIgnoreTimeScale);
		return sequence;
	}

	#endregion
}
