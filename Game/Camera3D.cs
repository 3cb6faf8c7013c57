/*
 * Publishes the scene camera object as the static instance and caches its Camera and UICamera in
 * MAwake. SetEnabled toggles both, skipping the UICamera when the object has none.
 */
using UnityEngine;

[ManagedBehaviourManager("CameraManager")]
public class Camera3D : ManagedBehaviour 
{
    private Camera _cachedCamera;
    public Camera cachedCamera
    {
        get { return _cachedCamera; }
    }

    UICamera cameraScript;
    public static Camera3D instance = null; //Singleton to access the down the road if needed

    public override void MAwake()
    {
        base.MAwake();

        instance = this;

        cameraScript= transform.GetComponent<UICamera>();
        _cachedCamera = GetComponent<Camera>();
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();

        instance = null;
    }

    public void SetEnabled(bool inEnabled)
    {
        gameObject.GetComponent <Camera>().enabled = inEnabled;
        // The UICamera is optional; Unity's bool check skips it when absent.
        if (cameraScript)
        {
            cameraScript.enabled = inEnabled;
        }
    }
}
