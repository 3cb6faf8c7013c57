/*
 * Video list button. Setup shows the movie's localized name and loads its icon from the asset
 * cache, with groupLoading visible meanwhile. A click starts MoviePlayer playback of the def's URL
 * as a coroutine on GCR.instance.
 */
using System.Collections;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_Video : ManagedBehaviour
{
  public UILabel labelName;

  public UITexture icon;

  public GameObject groupLoading;

  private MovieDef _movieListDef;

  public UI_Btn_Master.ObjectStoreStatus status;

  public void Setup(MovieDef inMovieDef)
  {
    this._movieListDef = inMovieDef;
    this.labelName.text = LocalizationChartData.GetString(this._movieListDef.localizedNameID);
    GCR.instance.StartCoroutine(this.GetIcon());
  }

  private IEnumerator GetIcon()
  {
    this.Loading(true);
    Texture2D iconStore = null;
    yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(this._movieListDef.iconBundleID, this.gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, delegate (Texture2D loadedTexture)
    {
      iconStore = loadedTexture;
    }, AssetQualityLevel.None, string.Empty));
    // Assigned even when loading returned null, which leaves the icon empty.
    this.icon.mainTexture = iconStore;
    this.Loading(false);
    yield break;
  }

  public void BtnClicked_PlayVideo()
  {
    GCR.instance.StartCoroutine(MoviePlayer.instance.PlayMovie(this._movieListDef.url));
  }

  private void Loading(bool inValue)
  {
    SharedUtils.SetActiveUI(this.groupLoading, inValue);
  }
}
