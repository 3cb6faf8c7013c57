/*
 * Loads the chart image named by textureToAssign into a UITexture, a RawImage or both, each time
 * the component is enabled. Each target is filled only while it has no texture, and the loading
 * and completion groups are swapped around the request. TextureSet runs when the image arrives: it
 * drops the image if the UI went inactive in the meantime and then fires OnDownloaded. Disabling
 * can clear the UITexture, so the next enable loads the image again.
 */
using UnityEngine;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_DownloadAndAssignImage : ManagedBehaviour 
{
	public UITexture		texture;

    public UnityEngine.UI.RawImage rawImage;

    public bool					makePixelPerfect = true;
	public bool					destroyOnDisable = true;
    public bool destoryOnDisableLQ = false;
    bool _deviceIsLowQuality;

    [RootSelector("Texture to Assign", "ImageChartData")]
    public string				textureToAssign;
	public SharedUtils.EImageQuality imageQuality = SharedUtils.EImageQuality.DeviceLow;

    public GameObject groupLoading;
    public GameObject groupOnWhenLoadingComplete;

	public EventDelegate OnDownloaded;

	public override void Awake()
	{
		base.Awake();
        // Cached once here; it decides whether destoryOnDisableLQ applies when the component is
        // disabled.
        _deviceIsLowQuality = CorePlatformManager.DeviceQuality <= DeviceQuality.LOW;

        if (groupOnWhenLoadingComplete != null)
        {
            SharedUtils.SetActiveUI(groupOnWhenLoadingComplete, false);
        }
    }

	public override void MOnEnable()
	{
		base.MOnEnable();
		Assign();
	}

	void Assign()
    {
        if (texture == null)
        {
            // If no texture is assigned, this falls back to a UITexture on the same object.
            texture = GetComponent<UITexture>();
        }

        // A target that already shows a texture is left alone, so an image kept through a disable
        // is not loaded again.
        if (texture != null && texture.mainTexture == null)
        {
            ImageDef imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(textureToAssign);
            if (imageDef != null)
            {
                Loading(true);
                SharedUtils.SetIconUsingImageDef(imageDef, texture, imageQuality, TextureSet, makePixelPerfect);
            }
        }
        if(rawImage != null && rawImage.texture == null)
        {
            ImageDef imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(textureToAssign);
            if (imageDef != null)
            {
                Loading(true);
                // The RawImage request always passes true for pixel-perfect, whatever
                // makePixelPerfect is set to.
                SharedUtils.SetIconUsingImageDef(imageDef, rawImage, imageQuality, TextureSet, true);
            }
        }
    }

	private void TextureSet(Texture2D inTexture)
	{
        Loading(false);

        // The image can arrive after the UI was hidden, and in that case it is cleared at once
        // instead of being kept.
        bool uiInactive = (texture != null && texture.gameObject.activeInHierarchy == false)
           || (rawImage != null && rawImage.gameObject.activeInHierarchy == false);

        if (uiInactive)
		{
			ClearTexture();
		}
        if (OnDownloaded != null)
        {
            OnDownloaded.Execute();
        }
	}

    void Loading(bool inBool)
    {
        if (groupLoading != null)
        {
            SharedUtils.SetActiveUI(groupLoading, inBool);
        }

        // The completion group is always the opposite of the loading state.
        SharedUtils.SetActiveUI(groupOnWhenLoadingComplete, inBool == false);
    }

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		ClearTexture();
	}

	public override void MOnDisable()
	{
		base.MOnDisable();

		// Clears the texture when destroyOnDisable is set, or when destoryOnDisableLQ is set and
		// the device is low quality.
		if(destroyOnDisable == true || (destoryOnDisableLQ && _deviceIsLowQuality))
		{
			ClearTexture();
		}
	}

	void ClearTexture()
	{
        if(texture != null)
		{
			texture.mainTexture = null;
		}
	}
}
