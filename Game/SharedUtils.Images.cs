using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Icons and pictures: image defs from bundles, currency and pet-type icons, pictures from a URL.
/// </summary>
public partial class SharedUtils
{
	#region Image defs

	/// <summary>
	/// The bundle quality an image quality asks for; the Device* values let the device decide
	/// (DeviceLow never above Medium).
	/// </summary>
	public static AssetQualityLevel ToAssetQuality(EImageQuality inQuality)
	{
		switch (inQuality)
		{
			case EImageQuality.Low:
				return AssetQualityLevel.Low;
			case EImageQuality.Medium:
				return AssetQualityLevel.Medium;
			case EImageQuality.High:
			case EImageQuality.HQ:
				return AssetQualityLevel.High;
			case EImageQuality.DeviceLow:
				return DeviceQuality() == AssetQualityLevel.Low ? AssetQualityLevel.Low : AssetQualityLevel.Medium;
			default:
				return AssetQualityLevel.None;
		}
	}

	/// <summary>
	/// Whether the image may be shown today: an image tied to calendar defs shows only while one
	/// of them is on.
	/// </summary>
	public static bool ImageIsAvailable(ImageDef inDef)
	{
		if (inDef == null)
		{
			return false;
		}

		bool anyCalendar = false;
		for (int i = 0; i < inDef.calendarRefArray.Count; i++)
		{
			if (!BaseDef.isValidDefID(inDef.calendarRefArray[i]))
			{
				continue;
			}
			anyCalendar = true;
			if (CalendarDateIsAvailable(inDef.calendarRefArray[i]))
			{
				return true;
			}
		}
		return !anyCalendar;
	}

	/// <summary>
	/// Loads the image of the def and puts it on inHost (a UI texture, an engine raw image, or
	/// null); inCallback gets the texture (null when it could not load or, with inCheckCalendar, is
	/// not shown today). inHideWhileLoading hides the widget until the picture is there.
	/// </summary>
	public static IEnumerator DownloadIconUsingImageDef(ImageDef inDef, Component inHost, EImageQuality inQuality,
		Action<Texture2D> inCallback = null, bool inMakePixelPerfect = false, bool inHideWhileLoading = false, bool inCheckCalendar = false)
	{
		if (inDef == null || (inCheckCalendar && !ImageIsAvailable(inDef)))
		{
			if (inCallback != null) inCallback(null);
			yield break;
		}

		UITexture uiTexture = inHost as UITexture;
		RawImage rawImage = inHost as RawImage;
		Behaviour widget = uiTexture != null ? (Behaviour)uiTexture : rawImage;
		if (inHideWhileLoading && widget != null)
		{
			widget.enabled = false;
		}

		Texture2D texture = null;
		GameObject owner = inHost != null ? inHost.gameObject : GCR.instance.gameObject;
		yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(inDef.bundleID, owner,
			BundleLoadType.LoadAsset, BundleQueue.UI, loaded => texture = loaded, ToAssetQuality(inQuality)));

		if (texture != null)
		{
			if (uiTexture != null)
			{
				uiTexture.mainTexture = texture;
				if (inMakePixelPerfect)
				{
					uiTexture.MakePixelPerfect();
				}
			}
			else if (rawImage != null)
			{
				rawImage.texture = texture;
				if (inMakePixelPerfect)
				{
					rawImage.SetNativeSize();
				}
			}
		}

		if (widget != null)
		{
			widget.enabled = true;
		}

		if (inCallback != null)
		{
			inCallback(texture);
		}
	}

	public static void SetIconUsingImageDef(ImageDef inDef, UITexture inTexture, Action<Texture2D> inCallback = null, bool inMakePixelPerfect = false)
	{
		SetIconUsingImageDef(inDef, inTexture, EImageQuality.DeviceHigh, inCallback, inMakePixelPerfect);
	}

	/// <summary>
	/// Starts DownloadIconUsingImageDef for a UI texture or an engine raw image.
	/// </summary>
	public static void SetIconUsingImageDef(ImageDef inDef, Component inHost, EImageQuality inQuality, Action<Texture2D> inCallback, bool inMakePixelPerfect = false)
	{
		GCR.instance.StartCoroutine(DownloadIconUsingImageDef(inDef, inHost, inQuality, inCallback, inMakePixelPerfect));
	}

	public static void SetIconUsingImageDefID(string inImageDefID, UITexture inTexture, EImageQuality inQuality = EImageQuality.DeviceHigh,
		Action<Texture2D> inCallback = null, bool inMakePixelPerfect = false, bool inHideWhileLoading = false, bool inCheckCalendar = false)
	{
		ImageDef def = BaseDef.isValidDefID(inImageDefID) ? ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(inImageDefID, true) : null;
		if (def == null)
		{
			if (inCallback != null) inCallback(null);
			return;
		}
		GCR.instance.StartCoroutine(DownloadIconUsingImageDef(def, inTexture, inQuality, inCallback, inMakePixelPerfect, inHideWhileLoading, inCheckCalendar));
	}

	#endregion

	#region Icons

	/// <summary>
	/// Sprite of each currency's icon in the UI atlas.
	/// </summary>
	public static string GetCurrencySpriteName(CurrencyType inCurrency)
	{
		return "Icon_" + inCurrency;
	}

	/// <summary>
	/// Shows the currency's icon on the sprite; a size above 0 sets its height (width in
	/// proportion).
	/// </summary>
	public static void SetCurrencyIcon(CurrencyType inCurrency, UISprite inSprite, int inSize = 0)
	{
		if (inSprite == null)
		{
			return;
		}

		inSprite.spriteName = GetCurrencySpriteName(inCurrency);
		if (inSize > 0)
		{
			SetWidgetSize(inSprite, inSize);
		}
	}

	public static void SetAvatarIcon(AvatarDef inDef, UITexture inTexture)
	{
		if (inDef == null)
		{
			return;
		}
		SetIconUsingImageDefID(inDef.iconDefID, inTexture);
	}

	/// <summary>
	/// Icon of the pet kind an item is for: the icon of the first pet def in the list.
	/// </summary>
	public static ImageDef GetPetTypeIconDef(List<string> inPetDefIDs)
	{
		if (inPetDefIDs == null)
		{
			return null;
		}

		for (int i = 0; i < inPetDefIDs.Count; i++)
		{
			AvatarDef pet = BaseDef.isValidDefID(inPetDefIDs[i]) ? ChartDataObject<AvatarDef, PetChartData>.GetDefWithDefID(inPetDefIDs[i], true) : null;
			if (pet != null && BaseDef.isValidDefID(pet.iconDefID))
			{
				ImageDef icon = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(pet.iconDefID, true);
				if (icon != null)
				{
					return icon;
				}
			}
		}
		return null;
	}

	public static void SetPetTypeIcon(List<string> inPetDefIDs, UITexture inTexture)
	{
		ImageDef icon = GetPetTypeIconDef(inPetDefIDs);
		if (icon != null)
		{
			SetIconUsingImageDef(icon, inTexture);
		}
	}

	/// <summary>
	/// Puts a picture from the web on the texture (nothing on an error).
	/// </summary>
	public static IEnumerator LoadURLTexture(string inURL, UITexture inTexture)
	{
		if (string.IsNullOrEmpty(inURL))
		{
			yield break;
		}

		WWW www = new WWW(inURL);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			Dbg.LogWarning("LoadURLTexture " + inURL + ": " + www.error);
			yield break;
		}

		Texture2D texture = www.texture;
		if (inTexture != null && texture != null)
		{
			inTexture.mainTexture = texture;
		}
	}

	#endregion
}
