/*
 * Facts prompt that faces the UI camera. Its first child scales in when the local avatar comes
 * near and scales out when it leaves. MStart caches that child and loads the image from
 * ImageChartData. A click opens UI_Window_Facts set up with factsChartID and this transform.
 */
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;
using DG.Tweening;
using FENSANOR.Core;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_FactsButton : ManagedBehaviour
{
    [RootSelector("Facts Chart", "FactsChartData")]
    public string factsChartID;
	
    [RootSelector("Image Chart", "ImageChartData")]
    public string imageChartID;
	
	public UITexture image;

    private UICamera _uiCam;
	private Transform _panelTrans;
    private Transform _tweenTarget;
    /// <summary>
    /// Starts as shown, so the first out-of-range update shrinks the button, while an in-range one
    /// does nothing.
    /// </summary>
    private bool _isShown = true;

    private UICamera uiCam
    {
        get
        {
            if (_uiCam == null)
            {
                _uiCam = UICamera.FindCameraForLayer(gameObject.layer);
			}
            
            return _uiCam;
        }
    }  

	private Transform panelTrans
    {
        get
        {
            if (_panelTrans == null) _panelTrans = transform.GetChild(0);
            
            return _panelTrans;
        }
    }

    public override void MUpdate()
    {
        base.MUpdate();
        
        if (factsChartID == null || PlayerCamera.instance.CachedCamera == null || Avatar_Local.instance == null)
        {
            return;
        }

        if (uiCam != null)
        {
            Vector3 ourPosition = gameObject.transform.position;

            // Matching the camera's x keeps the direction in the y-z plane, so the button only
            // tilts about the x axis.
            ourPosition.x = uiCam.transform.position.x;

            Vector3 directionVector = uiCam.transform.position - ourPosition;

            gameObject.transform.rotation = Quaternion.LookRotation(directionVector);
        }
        else
        {
            enabled = false;

            Dbg.LogError("Failed to find UI Camera!!!", this);
		}

        Vector3 trans = transform.position;
        Vector3 transPlayerHat = Avatar_Local.instance.transform.position;

		float dist = Vector3.Distance(trans, transPlayerHat);

        // Near means the avatar is moving in the world, at most 1 unit above the button (any
        // height below passes) and within 6 units. An avatar 4 units away and 0.5 above counts;
        // one 7 units away does not.
        bool inside = Avatar_Local.instance.Mover.State == ActorMoverState.MoveInWorld && (transPlayerHat.y - trans.y) <= 1f && dist <= 6f;

		if (inside)
        {
            ButtonTweenIn();
        }
        else
        {
            ButtonTweenOut();
        }
    }

    public override void MStart()
    {
        base.MStart();

        _tweenTarget = transform.GetChild(0);

        StartCoroutine(SetImage());
    }

    private System.Collections.IEnumerator SetImage()
    {
        ImageDef def = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(imageChartID);

        if(def == null)
        {
            yield break;
        }

        string path = def.bundleID;

        // The texture arrives later in the callback, which assigns it only while image is set.
        yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture>(path, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, delegate(Texture loadedTexture)
        {
            if (image != null)
            {
                image.mainTexture = loadedTexture;
            }
        }));
    }

    public void BtnClicked_OpenFactWindow()
	{
		UI_HUD.instance.Loading(true);

		AJPWWindowManager.OpenWindow<UI_Window_Facts>("UI_Window_Facts", inWindow => inWindow.Setup(factsChartID, transform));
    }

    private void ButtonTweenIn()
    {
        // The _isShown checks let a tween start only when the state changes, not on every update.
        if(_isShown)
        {
            return;
        }

        _isShown = true;

        _tweenTarget.DOScale(1, 0.4f).SetEase(GameUIManager.instance.bounce);
    }

    private void ButtonTweenOut()
    {
        if (!_isShown)
        {
            return;
        }

        _isShown = false;

        _tweenTarget.DOScale(0, 0.4f).SetEase(Ease.InBack);
    }
}
