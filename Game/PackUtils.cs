/*
 * Static helpers that open the pack-related windows and fill UI textures and labels from a pack or
 * a PackAlpha value. Window openers hand the pack data to each window through a callback that runs
 * once the window instance exists, and skip it if the instance is null.
 * OpenPackCertificateInHideout is the one multi-frame path: a coroutine loads the hideout level
 * and polls each frame until the room and pack managers are ready before opening the certificate.
 * The allegiance setters map each PackAlpha case to a chart def ID or localized string and push it
 * into the given widget.
 */
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;
public static class PackUtils
{
	public static void StartPack()
	{
		// Closes all windows before the level load starts.
		AJPWWindowManager.CloseAll();
		GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel("45959"));
	}

	public static void CreatePackName(PackInfo inPackInfo)
	{
		UI_Window_PackName.OpenWindow(inPackInfo, false);
	}

	public static void CreatePackCrest(PackInfo inPackInfo)
	{
		// A crest counts as new when its iconDefId is null, and the creator window is opened in
		// that mode.
		bool isNew = inPackInfo.crestInfo.iconDefId == null;
		UI_Window_Pack_CrestCreator.OpenWindow(inPackInfo, isNew);
	}

	public static void InviteBuddies(PackInfo inPackInfo)
	{
		// When the buddy manager is missing or the buddy list is null or empty, nothing opens and
		// the call does nothing.
		if ((bool)BuddyManager.instance && BuddyManager.instance.Buddies != null && BuddyManager.instance.Buddies.Count > 0)
		{
			AJPWWindowManager.OpenWindow("UI_Window_PackInviteBuddies", delegate(UI_Window_PackInviteBuddies w)
			{
				if ((bool)w)
				{
					w.Setup(inPackInfo);
				}
			});
		}
	}

	public static void OpenPackCertificate(PackInfo inPackInfo)
	{
		AJPWWindowManager.OpenWindow("UI_Window_PackCertificate", delegate(UI_Window_PackCertificate w)
		{
			if ((bool)w)
			{
				w.Setup(inPackInfo);
			}
		});
	}

	public static void OpenPackInfoWindow(int inPackID)
	{
		// Zero and negative IDs return at once, so no pack lookup is requested.
		if (inPackID <= 0)
		{
			return;
		}
		// The result arrives in a callback, so the window opens after this method has returned,
		// and not at all if the returned info is not valid.
		PackManager.instance.GetPackInfo(inPackID, delegate(PackInfo packInfo)
		{
			if (packInfo.IsValid)
			{
				// Only a pack whose language matches the account language gets its info window.
				// Any other pack gets a queued OK popup whose text has the pack's display name
				// formatted into the localized message.
				if (UserInfo.Me.AccountLanguageId == packInfo.language)
				{
					UI_Window_PackInfo.OpenWindow(inPackID);
				}
				else
				{
					string message = LocalizationChartData.GetString("45243");
					message = string.Format(message, packInfo.NameForDisplay);
					string title = LocalizationChartData.GetString("45192");
					AJPWWindowManager.QueuePopupOK(message, title);
				}
			}
		});
	}

	public static void OpenPackCertificateInHideout(PackInfo inPackInfo)
	{
		GCR.instance.StartCoroutine(OpenPackCertificateInHideoutCoroutine(inPackInfo));
	}

	/// <summary>
	/// Polls once per frame, so the window opens only after the hideout is fully loaded, and any
	/// window opened during the load would not be the one the player sees.
	/// </summary>
	private static IEnumerator OpenPackCertificateInHideoutCoroutine(PackInfo inPackInfo)
	{
		RoomManager.instance.LoadHideoutLevel();
		// Waits one frame after the load request so the loading state has a chance to start before
		// the readiness checks below are read.
		yield return null;
		// Keeps waiting while loading runs, while either manager or the current level def is
		// missing, or while the current level type is not HIDEOUT.
		while (CoreLoadingManager.IsLoading || RoomManager.instance == null || RoomManager.instance.CurrentLevelDef == null || RoomManager.instance.CurrentLevelDef.levelType != ELevelType.HIDEOUT || PackManager.instance == null)
		{
			yield return null;
		}
		// A second check on the room manager's own hideout flag, which must also be true before
		// the window opens.
		while (!RoomManager.instance.IsHideout)
		{
			yield return null;
		}
		AJPWWindowManager.OpenWindow("UI_Window_PackCertificate", delegate(UI_Window_PackCertificate w)
		{
			if ((bool)w)
			{
				w.Setup(inPackInfo);
			}
		});
	}

	public static void ShowPackUpsell()
	{
		AJPWWindowManager.QueuePopup("UI_Popup_PackUpsell");
	}

	public static PackAlpha GetRandomAlpha()
	{
		// The int overload of Random.Range excludes its maximum, so the index is one of 0 to 5,
		// six values in all, and it is cast straight to PackAlpha.
		int index = Random.Range(0, 6);
		return (PackAlpha)index;
	}

	public static string GetPackName(string inName = null)
	{
		string format = LocalizationChartData.GetString("41981");
		string result = string.Empty;
		if (inName != null)
		{
			// The name is formatted into the localized template. With no name given, the literal
			// "TEST" is formatted in its place.
			result = string.Format(format, inName);
		}
		else
		{
			result = string.Format(format, "TEST");
		}
		return result;
	}

	public static Color GetAllegianceColor(PackAlpha inAllegiance, bool returnHighlightVersion = false, bool returnShadowVersion = false)
	{
		string peckHex = "#eb70bd";
		string lizaHex = "#734696";
		string greelyHex = "#4561a8";
		string cosmoHex = "#58a838";
		string grahamHex = "#9E7F65FF";
		string gilbertHex = "#C72525FF";
		string defaultHex = "#B65EBFFF";
		// White is only the starting value, because each branch, default included, overwrites the
		// color through TryParseHtmlString.
		Color color = Color.white;
		switch (inAllegiance)
		{
		case PackAlpha.COSMO:
			ColorUtility.TryParseHtmlString(cosmoHex, out color);
			break;
		case PackAlpha.GILBERT:
			ColorUtility.TryParseHtmlString(gilbertHex, out color);
			break;
		case PackAlpha.GRAHAM:
			ColorUtility.TryParseHtmlString(grahamHex, out color);
			break;
		case PackAlpha.GREELY:
			ColorUtility.TryParseHtmlString(greelyHex, out color);
			break;
		case PackAlpha.LIZA:
			ColorUtility.TryParseHtmlString(lizaHex, out color);
			break;
		case PackAlpha.PECK:
			ColorUtility.TryParseHtmlString(peckHex, out color);
			break;
		default:
			ColorUtility.TryParseHtmlString(defaultHex, out color);
			break;
		}
		// One shade amount is used for all three channels, so the highlight and shadow versions
		// shift the base color evenly.
		float shadeAmount = 80f;
		if (returnHighlightVersion)
		{
			// The highlight adds the shade color to the base color, and this check comes first, so
			// it wins when both flags are true.
			return color + SharedUtils.SetColor(shadeAmount, shadeAmount, shadeAmount);
		}
		if (returnShadowVersion)
		{
			// The shade passed here has a zero fourth component, so subtracting it darkens the RGB
			// channels and leaves alpha unchanged.
			return color - SharedUtils.SetColor(shadeAmount, shadeAmount, shadeAmount, 0f);
		}
		return color;
	}

	public static void SetAllegianceBadge(PackAlpha inAllegiance, UITexture inUITexture)
	{
		string defID = string.Empty;
		switch (inAllegiance)
		{
		case PackAlpha.COSMO:
			defID = "45144";
			break;
		case PackAlpha.GILBERT:
			defID = "45146";
			break;
		case PackAlpha.GRAHAM:
			defID = "45139";
			break;
		case PackAlpha.GREELY:
			defID = "45142";
			break;
		case PackAlpha.LIZA:
			defID = "45137";
			break;
		case PackAlpha.PECK:
			defID = "45145";
			break;
		}
		// The image def is looked up by ID from the chart data and applied to the texture. The
		// three sibling methods below follow this same pattern, each with its own set of def IDs.
		SharedUtils.SetIconUsingImageDef(ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(defID), inUITexture);
	}

	public static void SetAllegianceIcon(PackAlpha inAllegiance, UITexture inUITexture)
	{
		string defID = string.Empty;
		switch (inAllegiance)
		{
		case PackAlpha.COSMO:
			defID = "45136";
			break;
		case PackAlpha.GILBERT:
			defID = "45140";
			break;
		case PackAlpha.GRAHAM:
			defID = "45135";
			break;
		case PackAlpha.GREELY:
			defID = "45138";
			break;
		case PackAlpha.LIZA:
			defID = "45141";
			break;
		case PackAlpha.PECK:
			defID = "45143";
			break;
		}
		SharedUtils.SetIconUsingImageDef(ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(defID), inUITexture);
	}

	public static void SetAllegianceImage(PackAlpha inAllegiance, UITexture inUITexture)
	{
		string defID = string.Empty;
		switch (inAllegiance)
		{
		case PackAlpha.COSMO:
			defID = "45152";
			break;
		case PackAlpha.GILBERT:
			defID = "45151";
			break;
		case PackAlpha.GRAHAM:
			defID = "45150";
			break;
		case PackAlpha.GREELY:
			defID = "45155";
			break;
		case PackAlpha.LIZA:
			defID = "45153";
			break;
		case PackAlpha.PECK:
			defID = "45154";
			break;
		}
		SharedUtils.SetIconUsingImageDef(ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(defID), inUITexture);
	}

	public static void SetAllegianceImage2(PackAlpha inAllegiance, UITexture inUITexture)
	{
		string defID = string.Empty;
		switch (inAllegiance)
		{
		case PackAlpha.COSMO:
			defID = "45298";
			break;
		case PackAlpha.GILBERT:
			defID = "45294";
			break;
		case PackAlpha.GRAHAM:
			defID = "45296";
			break;
		case PackAlpha.GREELY:
			defID = "45299";
			break;
		case PackAlpha.LIZA:
			defID = "45297";
			break;
		case PackAlpha.PECK:
			defID = "45295";
			break;
		}
		SharedUtils.SetIconUsingImageDef(ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(defID), inUITexture);
	}

	public static void SetPackCrest(PackCrestInfo inPackCrestInfo, UITexture inUITexture)
	{
		// Does nothing when the texture or the pack manager is missing. Drawing the crest is left
		// to the pack manager.
		if ((bool)inUITexture && (bool)PackManager.instance)
		{
			PackManager.instance.SetPackCrest(inPackCrestInfo, inUITexture);
		}
	}

	public static void SetPackCrest(PackInfo inPackInfo, UITexture inUITexture)
	{
		// This overload also returns on a null pack before it checks the texture and the manager.
		if (inPackInfo == null)
		{
			return;
		}
		if ((bool)inUITexture && (bool)PackManager.instance)
		{
			PackManager.instance.SetPackCrest(inPackInfo, inUITexture);
		}
	}

	public static void SetPackMembers(PackInfo inPackInfo, UILabel inUILabel)
	{
		if (inPackInfo != null && (bool)inUILabel)
		{
			// The member count is written as plain integer text with no formatting.
			inUILabel.text = inPackInfo.MemberCount.ToString();
		}
	}

	public static void SetPackName(PackInfo inPackInfo, UILabel inUILabel)
	{
		if (inPackInfo != null)
		{
			inUILabel.text = inPackInfo.NameForDisplay;
		}
	}

	public static void SetAllegianceName(PackAlpha inAllegiance, UILabel inLabel)
	{
		string text = string.Empty;
		switch (inAllegiance)
		{
		case PackAlpha.COSMO:
			text = LocalizationChartData.GetString("42011");
			break;
		case PackAlpha.GRAHAM:
			text = LocalizationChartData.GetString("42010");
			break;
		case PackAlpha.GREELY:
			text = LocalizationChartData.GetString("42012");
			break;
		case PackAlpha.LIZA:
			text = LocalizationChartData.GetString("42009");
			break;
		case PackAlpha.PECK:
			text = LocalizationChartData.GetString("42016");
			break;
		case PackAlpha.GILBERT:
			text = LocalizationChartData.GetString("42015");
			break;
		}
		// A value outside the listed cases leaves the label set to an empty string.
		inLabel.text = text;
	}

	public static void SetAllegianceDescription(PackAlpha inAllegiance, UILabel inLabel)
	{
		string text = string.Empty;
		switch (inAllegiance)
		{
		case PackAlpha.COSMO:
			text = LocalizationChartData.GetString("42019");
			break;
		case PackAlpha.GRAHAM:
			text = LocalizationChartData.GetString("42017");
			break;
		case PackAlpha.GREELY:
			text = LocalizationChartData.GetString("42018");
			break;
		case PackAlpha.LIZA:
			text = LocalizationChartData.GetString("42008");
			break;
		case PackAlpha.PECK:
			text = LocalizationChartData.GetString("42013");
			break;
		case PackAlpha.GILBERT:
			text = LocalizationChartData.GetString("42014");
			break;
		}
		inLabel.text = text;
	}

	public static void PackSearch(PackAlpha inAlpha)
	{
		AJPWWindowManager.OpenWindow("UI_Window_PackSearch", delegate(UI_Window_PackSearch w)
		{
			if ((bool)w)
			{
				w.Setup(inAlpha);
			}
		});
	}

	public static void SelectPackAllegiance(PackAlpha inPackAllegiance)
	{
		// If the allegiance window is already open or opening, the selection goes straight to it,
		// so no second window is opened.
		FENSANOR.NGUI.AJPWWindow window = AJPWWindowManager.GetWindow("UI_Window_PackAllegiance");
		if ((bool)window && window.IsOpenOrOpening)
		{
			UI_Window_PackAllegiance wPackAllegiance = (UI_Window_PackAllegiance)window;
			wPackAllegiance.SelectAllegiance(inPackAllegiance);
		}
		else
		{
			AJPWWindowManager.OpenWindow("UI_Window_PackAllegiance", delegate(UI_Window_PackAllegiance w)
			{
				if ((bool)w)
				{
					w.SelectAllegiance(inPackAllegiance);
				}
			});
		}
	}

	public static void SetChildAllegianceColorWidgets(GameObject inGameObject, PackAlpha inAllegiance)
	{
		// Passing true includes inactive children, so hidden widgets are recolored too and look
		// right when they are shown later.
		UI_MyPackWidgetAllegiance[] widgets = inGameObject.GetComponentsInChildren<UI_MyPackWidgetAllegiance>(true);
		if (widgets.Length <= 0)
		{
			return;
		}
		foreach (UI_MyPackWidgetAllegiance widget in widgets)
		{
			// Only COLOR-type widgets are updated, and each one uses its own lighter and darker
			// flags.
			if (widget.type == UI_MyPackWidgetAllegiance.Type.COLOR)
			{
				widget.SetColor(inAllegiance, widget.useLighterColor, widget.useDarkerColor);
			}
		}
	}
}
