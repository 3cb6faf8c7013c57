/*
 * Base for picker buttons that show one image def. Setup binds a page-system item, clears the
 * selection, stores defId and index, then SetImage loads the texture asynchronously. During the
 * load the loading group is shown and pageSystemItem.itemReady is false. The callback tints the
 * selection sprite, resizes mainWidget to the texture and marks the item ready. Disabling drops
 * the texture reference; ClearTextures also unloads it.
 */
using UnityEngine;
using System;

[ManagedBehaviourManager("AJPWWindowManager")]
public abstract class UI_Btn_JagOption : ManagedBehaviour
{
    public UITexture textureJagImage;
    public UISprite textureJagImageSelected;
    public GameObject groupLoading;
    public Transform scaleTransform;
    public UIWidget mainWidget;
    public Color textureSelectedColorTint = Color.white;

    public UI_PageSystemItem pageSystemItem { get; private set; }

    public string defId;

    /// <summary>
    /// Index passed to Setup, exposed as Number.
    /// </summary>
    private int _number
        ;
    public int Number { get { return _number; } }

    public

    void Setup(UI_PageSystemItem inPageSystemItem, ImageDef inImageDef, int inIndex)
    {
        pageSystemItem = inPageSystemItem;

        SetSelected(false);

        defId = inImageDef.defID;
        _number = inIndex;

        SetImage();
    }

    /// <summary>
    /// Drops the texture reference without unloading it.
    /// </summary>
    public override void MOnDisable()
    {
        base.MOnDisable();

        if (textureJagImage != null)
            textureJagImage.mainTexture = null;
    }

    /// <summary>
    /// Converts the texture size into mainWidget units through the lossy-scale ratio. A texture 50
    /// wide at scale 2 under a widget at scale 1 gives width 100; the int cast truncates.
    /// </summary>
    public void SetWidgetSize()
    {
        if (textureJagImage != null && mainWidget != null)
        {
            float x = textureJagImage.transform.lossyScale.x / mainWidget.transform.lossyScale.x;
            float y = textureJagImage.transform.lossyScale.y / mainWidget.transform.lossyScale.y;

            mainWidget.width = (int)((float)textureJagImage.width * x);
            mainWidget.height = (int)((float)textureJagImage.height * y);
        }

    }

    private void SetImage()
    {
        Loading(true);

        // itemReady is set back to true when the texture callback fires.
        pageSystemItem.itemReady = false;

        // The scale transform is activated before loading begins.
        SharedUtils.SetActiveUI(scaleTransform.gameObject, true);

        // Clears the previous image so it is not shown while the new one loads.
        textureJagImage.mainTexture = null;

        SharedUtils.SetIconUsingImageDefID(defId, textureJagImage, SharedUtils.EImageQuality.Medium, new Action<Texture2D>(inTexture =>
        {
            textureJagImageSelected.color = textureSelectedColorTint;

            SetWidgetSize();

            pageSystemItem.itemReady = true;

            Loading(false);
        }), false, true);
    }

    private void PixelPerfect()
    {
        textureJagImage.MakePixelPerfect();
    }

    public void SetSelected(bool inBool)
    {
        SharedUtils.SetActiveUI(textureJagImageSelected.gameObject, inBool);
    }

    public void Loading(bool inBool)
    {
        SharedUtils.SetActiveUI(groupLoading, inBool);
    }

    /// <summary>
    /// The reference is cleared before unloading, so the widget never holds an unloaded texture.
    /// </summary>
    public void ClearTextures()
    {
        Texture tex = textureJagImage.mainTexture;
        textureJagImage.mainTexture = null;
        if (tex != null)
            SharedUtils.Unload(tex);
    }
}
