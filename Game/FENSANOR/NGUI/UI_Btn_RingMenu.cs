/*
 * Shows one ring-menu slot, either as a pet eye model or as an icon texture. Setup stores the
 * wheel, index and bundle ID, so it must run before the object is enabled. On enable, a present
 * eye wheel selects the model path; otherwise the icon path runs. Both paths run as coroutines on
 * GCR.instance and show groupLoading until they finish. A click forwards the stored index to the
 * object wheel.
 */
using System.Collections;
using UnityEngine;

namespace FENSANOR.NGUI
{
  [ManagedBehaviourManager("AJPWWindowManager")]
  public class UI_Btn_RingMenu : ManagedBehaviour
  {
    private UIObjectWheel _objectWheel;

    public UITexture iconRef;

    public GameObject groupLoading;

    public Transform petGroup;

    private UIPetEyeWheel _petEyeWheel;

    public Transform petEyeParent;

    private GameObject _petEyeSpawned;

    private string _bundleID;

    private int _index;

    public void Setup(UIObjectWheel inObjectWheel, string inBundleID, int inIndex, UIPetEyeWheel inPeyEyeWheel = null)
    {
      this._petEyeWheel = inPeyEyeWheel;
      this._objectWheel = inObjectWheel;
      this._index = inIndex;
      this._bundleID = inBundleID;
      // An empty or null bundle ID leaves the GameObject's existing name unchanged.
      if (string.IsNullOrEmpty(this._bundleID))
      {
        return;
      }
      this.gameObject.name = this._bundleID;
    }

    public override void MOnEnable()
    {
      base.MOnEnable();
      if (this.petGroup != null)
      {
        // The pet group is visible only in eye-model mode, when an eye wheel was passed to Setup.
        SharedUtils.SetActiveUI(this.petGroup, this._petEyeWheel != null);
      }
      if (this._petEyeWheel != null)
      {
        GCR.instance.StartCoroutine(this.SetModel());
        return;
      }
      GCR.instance.StartCoroutine(this.SetTexture());
    }

    public void BtnClicked()
    {
      this._objectWheel.BtnClicked(this._index);
    }

    private IEnumerator SetModel()
    {
      this.Loading(true);
      // Removes the eye spawned on a previous enable, so re-enabling replaces the model rather
      // than adding a second one.
      if (this._petEyeSpawned != null)
      {
        UnityEngine.Object.Destroy(this._petEyeSpawned);
      }
      // Waits one frame; Unity's Destroy takes effect at the end of the frame, so the old eye is
      // gone before the new one appears.
      yield return null;
      ActorMesh actorMesh = UI_Window_PetShop.instance.spawnedPetObject.Mesh;
      if (actorMesh != null)
      {
        // _index must be a valid position in the eye wheel's eyeObjects; a null entry leaves the
        // slot without a model.
        GameObject eyePrefab = this._petEyeWheel.eyeObjects[this._index];
        if (eyePrefab != null)
        {
          GameObject eyeObject = (GameObject)SharedUtils.Instance(eyePrefab);
          if (eyeObject != null)
          {
            // The transform is reset under petEyeParent and the button's layer is copied, so the
            // eye sits at the parent's origin and renders with the button.
            eyeObject.transform.parent = this.petEyeParent;
            eyeObject.transform.localPosition = CoreSharedUtils.Zero;
            eyeObject.transform.localRotation = CoreSharedUtils.Identity;
            eyeObject.transform.localScale = CoreSharedUtils.One;
            eyeObject.transform.SetLayer(this.gameObject.layer);
            SharedUtils.SetActiveUI(eyeObject, true);
            this._petEyeSpawned = eyeObject;
          }
        }
      }
      this.Loading(false);
      yield break;
    }

    private IEnumerator SetTexture()
    {
      this.Loading(true);
      Texture2D iconStore = null;
      yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(this._bundleID, this.gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, delegate (Texture2D loadedTexture)
      {
        iconStore = loadedTexture;
      }, AssetQualityLevel.None, string.Empty));
      // The icon is applied only when both the texture and iconRef exist; the loading group is
      // hidden in every case.
      if (iconStore != null && this.iconRef != null)
      {
        this.iconRef.mainTexture = iconStore;
        this.iconRef.MakePixelPerfect();
      }
      this.Loading(false);
      yield break;
    }

    private void Loading(bool inLoading)
    {
      SharedUtils.SetActiveUI(this.groupLoading, inLoading);
    }
  }
}
