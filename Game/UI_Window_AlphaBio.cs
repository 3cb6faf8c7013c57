/*
 * One window with two modes: the bio of a pack alpha, or a relic fact. Each static OpenWindow
 * overload loads the bundled window and calls the matching Setup. That Setup shows its own group,
 * hides the other, and fills the shared description label. The alpha mode looks up a signature
 * image, a portrait and bio text by enum value. The relic mode resolves the localized name and
 * fact text and loads the relic image asynchronously.
 */
using UnityEngine;
using System.Collections;

using FENSANOR.NGUI;

public class UI_Window_AlphaBio : AJPWWindow
{
	/// <summary>
	/// Shared by both open overloads and CloseWindow, so they all address the same window.
	/// </summary>
	private const string _windowId = "UI_Window_AlphaBio";

	[Header("Alpha BIO")]
	public GameObject groupAlpha;
	public UITexture textureAlpha;
	public UITexture textureSignature;
	public UITexture textureAlphaIcon;

	[Header("Relic Fact")]
	public GameObject groupRelic;
	public UITexture textureRelicImage;
	public UILabel labelRelicName;

	[Header("Shared")]
	public UILabel labelDescription;

	public static void OpenWindow(PackAlpha inAlpha)
	{
		GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow(_windowId, delegate (AJPWWindow window)
		{
			var alphaBioWindow = window as UI_Window_AlphaBio;
			alphaBioWindow.Setup(inAlpha);
		})
		);
	}

	public static void OpenWindow(FactsDef inRelicFactDef)
	{
		GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow(_windowId, delegate (AJPWWindow window)
		{
			var alphaBioWindow = window as UI_Window_AlphaBio;
			alphaBioWindow.Setup(inRelicFactDef);
		})
		);
	}

	public static void CloseWindow()
	{
		AJPWWindowManager.CloseWindow(_windowId, true);
	}

	public void Setup(PackAlpha inAlpha)
	{
		SharedUtils.SetActiveUI(groupRelic, false);
		SharedUtils.SetActiveUI(groupAlpha, true);

		ImageDef signatureImageDef = null;
		ImageDef alphaImageDef = null;
		LocalizationDef bioLocalDef = null;

		PackUtils.SetAllegianceBadge(inAlpha, textureAlphaIcon);

		// Each case picks three chart entries: the signature image, the alpha's image and the bio
		// text.
		switch (inAlpha)
		{
			case PackAlpha.COSMO:
				signatureImageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("45304", true);
				alphaImageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("45298", true);
				bioLocalDef = ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID("45351", true);
				break;
			case PackAlpha.GILBERT:
				signatureImageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("45305", true);
				alphaImageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("45294", true);
				bioLocalDef = ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID("45355", true);
				break;
			case PackAlpha.GRAHAM:
				signatureImageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("45303", true);
				alphaImageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("45296", true);
				bioLocalDef = ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID("45328", true);
				break;
			case PackAlpha.GREELY:
				signatureImageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("45306", true);
				alphaImageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("45299", true);
				bioLocalDef = ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID("45333", true);
				break;
			case PackAlpha.LIZA:
				signatureImageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("45302", true);
				alphaImageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("45297", true);
				bioLocalDef = ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID("45358", true);
				break;
			case PackAlpha.PECK:
				signatureImageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("45307", true);
				alphaImageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("45295", true);
				bioLocalDef = ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID("45331", true);
				break;
		}

		SharedUtils.SetIconUsingImageDef(signatureImageDef, textureSignature, null, true);
		SharedUtils.SetIconUsingImageDef(alphaImageDef, textureAlpha, null, false);
		labelDescription.text = bioLocalDef.localizedString;
	}

	public void Setup(FactsDef inRelicFactDef)
	{
		SharedUtils.SetActiveUI(groupRelic, true);
		SharedUtils.SetActiveUI(groupAlpha, false);

		// Looks up the name's localization def, then passes that def's id to GetString.
		LocalizationDef localNameDef = ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID(inRelicFactDef.localizedNameID, true);
		labelRelicName.text = LocalizationChartData.GetString(localNameDef.defID);

		LocalizationDef localDescDef = ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID(inRelicFactDef.fact, true);
		labelDescription.text = LocalizationChartData.GetString(localDescDef.defID);

		// The image loads on GCR.instance, so the load runs apart from this window's own
		// coroutines.
		GCR.instance.StartCoroutine(SetFactRelicImage(inRelicFactDef));
	}

	private IEnumerator SetFactRelicImage(FactsDef inRelicFactDef)
	{
		// Only the first bundle id is used. A null or empty id skips the load and leaves the
		// previous texture.
		string imageBundleId = inRelicFactDef.imageBundleIDs[0];
		if(imageBundleId != null && imageBundleId != string.Empty)
		{
			yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(imageBundleId, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, delegate (Texture2D loadedTexture)
			{
				// A failed load leaves the current relic texture unchanged.
				if (loadedTexture != null)
				{
					textureRelicImage.mainTexture = loadedTexture;
				}
			}));
		}

	}

	protected override void OnOpen()
	{
		base.OnOpen();
	}

	protected override void OnClose()
	{
		base.OnClose();
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
	}
}
