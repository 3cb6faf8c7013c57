/*
 * Gives the water materials a refraction texture made by a second camera, and does nothing on
 * low-quality devices. The camera and its render texture are held in static fields, so the first
 * enabled helper builds them and later helpers reuse them. The camera sits at the game camera's
 * position and field of view and renders bit 0 plus the Default and Player layers into a square
 * texture. MOnDisable destroys the shared camera and texture, so the next MOnEnable builds them
 * again.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace MiniGames.Overflow
{
// =================================================================================================
//	CLASS: OverflowWaterHelper
// =================================================================================================
[ManagedBehaviourManager("RoomManager")]
public class OverflowWaterHelper : ManagedBehaviour
{
    public static OverflowWaterHelper instance = null;

    public int renderTexResolution = 128;
    public Renderer[] waterRenderers;

    private static GameObject cameraObject;
    private static RenderTexture tempRenderTex;
    private OverflowGameManager _game;

    public override void MOnEnable()
    {
        _game = MiniGameBase<OverflowGameManager, OverflowData>.instance;

        // Make sure we're not on very old device
    	if(CorePlatformManager.DeviceQuality <= DeviceQualityLevel.Low)
        {
            // Returns before instance is set and before any material gets the texture, so on these
            // devices the water keeps whatever texture its material already has.
            return;
        }

	    instance = this;

        if(cameraObject == null)
        {
            cameraObject = new GameObject("Camera_OverflowWaterRefraction", typeof(Camera));
            Camera refractionCamera = cameraObject.GetComponent<Camera>();
            // The camera stays inactive while it is set up and is activated only after its target
            // texture has been assigned.
            refractionCamera.gameObject.SetActive(false);
	        refractionCamera.fieldOfView = _game.gameCamera.fieldOfView;
            refractionCamera.transform.parent = _game.gameCamera.transform;
            refractionCamera.transform.localPosition = Vector3.zero;
            refractionCamera.transform.localRotation = Quaternion.identity;

	        refractionCamera.cullingMask = 1;
	        refractionCamera.cullingMask |= (1 << LayerMask.NameToLayer("Default"));
	        refractionCamera.cullingMask |= (1 << LayerMask.NameToLayer("Player"));

            float newHeight = refractionCamera.pixelWidth / refractionCamera.pixelWidth;
            refractionCamera.rect = new Rect(0f, 0f, 1f, newHeight);

            // The texture is square, with renderTexResolution pixels on each side and a 24-bit
            // depth buffer: the default 128 gives 128×128.
            tempRenderTex = new RenderTexture(renderTexResolution, renderTexResolution, 24);
            tempRenderTex.hideFlags = HideFlags.DontSave;
            refractionCamera.targetTexture = tempRenderTex;
            cameraObject.SetActive(true);
        }

        for(int i = 0; i < waterRenderers.Length; ++i)
        {
            // Unity's Renderer.material returns a per-renderer material instance, so the texture
            // is set on each water renderer separately.
            waterRenderers[i].material.SetTexture("_RenderTex", tempRenderTex);
        }
    }

    public override void MOnDisable()
    {
        // Any helper being disabled tears down the shared camera and texture, because they are
        // static, and the fields are set to null so they are rebuilt on the next enable.
        instance = null;

        if(cameraObject != null)
        {
            Destroy(tempRenderTex);
            tempRenderTex = null;

            Camera cameraComponent = cameraObject.GetComponent<Camera>();
            if(cameraComponent.targetTexture != null)
            {
                cameraComponent.targetTexture.Release();
                cameraComponent.targetTexture = null;
            }
            Destroy(cameraObject);
            cameraObject = null;
        }
    }
}

// =================================================================================================
//	END OF CLASS: OverflowWaterHelper
// =================================================================================================
}
