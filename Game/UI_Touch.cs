/*
 * Setup stores an optional click callback and loads an optional icon. Each update turns the object
 * to face the UI camera for its layer.
 */
using System;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Touch : ManagedBehaviour
{

    public UITexture uiTexture;
    Action _onClickCallback;


    public void Setup(string inImageDefID = "", Action OnClickCallback = null)
    {
        _onClickCallback = OnClickCallback;

        if(! string.IsNullOrEmpty(inImageDefID))
            SharedUtils.SetIconUsingImageDefID(inImageDefID, uiTexture, SharedUtils.EImageQuality.DeviceHigh);
    }


    public override void MUpdate()
    {
        base.MUpdate();

        // Skips the turn while the player camera has no cached camera.
        if(PlayerCamera.instance.CachedCamera == null)
            return;

        UICamera cam = UICamera.FindCameraForLayer(gameObject.layer);
        if (cam == null)
            return;

        // Replacing x with the camera's x keeps the direction in the y-z plane, so the object only
        // tips about its x axis to face the camera.
        Vector3 worldToFace = gameObject.transform.position;
        worldToFace.x = cam.transform.position.x;
        Vector3 direction = cam.transform.position - worldToFace;

        gameObject.transform.rotation = Quaternion.LookRotation(direction);
    }


    public void BtnClicked_Callback()
    {
        if(_onClickCallback != null)
            _onClickCallback();
    }
}
