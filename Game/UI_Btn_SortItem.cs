/*
 * Sort-option button inside a UI_SortList. Setup stores the image def and parent, names the object
 * and starts loading the icon from the asset cache. Disabling drops the texture, and enabling
 * reloads it only if it was dropped. Each update copies into selected whether the parent's
 * selectedButton is this one. A click reports this button to the parent before the base click
 * handling runs.
 */
using System.Collections;
using UnityEngine;

public class UI_Btn_SortItem : UI_Btn_Master_02
{
  private ImageDef _imageDef;

  public UITexture textureSortButton;

  public bool selected;

  private UI_SortList _sortListParent;

  public UI_SortList sortListParent
  {
    get
    {
      return this._sortListParent;
    }
  }

  public override void MOnDisable()
  {
    base.MOnDisable();
    if (this.textureSortButton != null)
    {
      this.textureSortButton.mainTexture = null;
    }
  }

  public override void MOnEnable()
  {
    base.MOnEnable();
    // Reloads only after MOnDisable cleared the texture and only if Setup has already supplied an
    // image def.
    if (this._imageDef != null && this.textureSortButton != null && this.textureSortButton.mainTexture == null)
    {
      GCR.instance.StartCoroutine(this.SetIcon());
    }
  }

  public void Setup(ImageDef inImageDef, string inName, UI_SortList inParent, string inDisplayName)
  {
    this._imageDef = inImageDef;
    this._sortListParent = inParent;
    this.gameObject.name = inName;
    this.displayName = inDisplayName;
    GCR.instance.StartCoroutine(this.SetIcon());
  }

  private IEnumerator SetIcon()
  {
    this.Loading(true);
    FENSANOR.NGUI.AJPWWindow.SetSkin(this.gameObject);
    Texture asset = null;
    string path = this._imageDef.bundleID;
    yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture>(path, this.gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, delegate (Texture loadedTexture)
    {
      asset = loadedTexture;
    }, AssetQualityLevel.None, string.Empty));
    if (asset != null && this.textureSortButton != null)
    {
      this.textureSortButton.mainTexture = asset;
      // Free aspect lets MakePixelPerfect size the widget to the texture. BasedOnWidth then ties
      // height to width, so setting width 100 scales proportionally; a 200x80 texture ends up
      // 100x40.
      this.textureSortButton.keepAspectRatio = UIWidget.AspectRatioSource.Free;
      this.textureSortButton.MakePixelPerfect();
      this.textureSortButton.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
      this.textureSortButton.width = 100;
    }
    this.Loading(false);
    yield break;
  }

  private void Loading(bool inLoading)
  {
  }

  public override void MUpdate()
  {
    base.MUpdate();
    // While the parent has no selection, selected keeps whatever value it last had.
    if (this.sortListParent.selectedButton != null)
    {
      this.selected = (this.sortListParent.selectedButton == this);
    }
  }

  public override void OnClick()
  {
    this.sortListParent.SetSelectedButton(this, true);
    base.OnClick();
  }
}
