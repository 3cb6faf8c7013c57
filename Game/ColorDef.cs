using System;
using UnityEngine;

/// <summary>
/// A named colour ("Color": "#RRGGBB" or "r,g,b"; the shade shown where a body or eye is
/// hidden: "BodySecondaryColor", "EyeSecondaryColor", else a darker primary); "Use" says which avatar colour wheels offer it
/// ("Body", "Eye", "Pattern", several joined with '&amp;').
/// </summary>
[Serializable]
public class ColorDef : BaseDef
{
	public Color primaryColor = Color.white;
	public Color bodySecondaryColor = Color.white;
	public Color eyeSecondaryColor = Color.white;
	public bool isAvatarBodyColor;
	public bool isAvatarEyeColor;
	public bool isAvatarPatternColor;

	public override void LoadEntry()
	{
		base.LoadEntry();
		primaryColor = LoadColor("Color");
		Color darker = primaryColor * 0.6f;
		darker.a = primaryColor.a;
		bodySecondaryColor = string.IsNullOrEmpty(LoadString("BodySecondaryColor", string.Empty)) ? darker : LoadColor("BodySecondaryColor");
		eyeSecondaryColor = string.IsNullOrEmpty(LoadString("EyeSecondaryColor", string.Empty)) ? darker : LoadColor("EyeSecondaryColor");
		string use = "&" + LoadString("Use", string.Empty).Replace(" ", string.Empty).ToLowerInvariant() + "&";
		isAvatarBodyColor = use.Contains("&body&");
		isAvatarEyeColor = use.Contains("&eye&");
		isAvatarPatternColor = use.Contains("&pattern&");
	}
}
