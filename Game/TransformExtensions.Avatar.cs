using UnityEngine;

/// <summary>
/// Transform extensions that need the game's defs: dais rotation and shader quality of avatars.
/// </summary>
public static partial class TransformExtensions
{
	/// <summary>
	/// Turns a model shown on a dais: avatars (inUseDaisRotation) face the def's dais angle about
	/// y; pets take the def's UI rotation.
	/// </summary>
	public static void SetDaisRotation(this Transform inTransform, BaseDef inDef, bool inUseDaisRotation = true)
	{
		AvatarDef def = inDef as AvatarDef;
		if (inTransform == null || def == null)
		{
			return;
		}

		inTransform.localRotation = inUseDaisRotation
			? Quaternion.Euler(0f, def.uiDaisRotation, 0f)
			: Quaternion.Euler(def.uiRotation);
	}

	/// <summary>
	/// Sets the quality level of the avatar shader on every material below the object (its
	/// "_Quality" value and the matching QUALITY_LOW/MEDIUM/HIGH keyword).
	/// </summary>
	public static void SetAllChildMultiShaderQuality(this Transform inRoot, AssetQualityLevel inQuality)
	{
		string keyword = inQuality == AssetQualityLevel.Low ? "QUALITY_LOW"
			: inQuality == AssetQualityLevel.Medium ? "QUALITY_MEDIUM" : "QUALITY_HIGH";

		ForEachMaterial(inRoot, material =>
		{
			material.SetFloat("_Quality", (float)(int)inQuality);
			material.DisableKeyword("QUALITY_LOW");
			material.DisableKeyword("QUALITY_MEDIUM");
			material.DisableKeyword("QUALITY_HIGH");
			material.EnableKeyword(keyword);
		});
	}
}
