/*
 * Renders the camera once into its target texture on each LevelLoaded message or Snap call, with
 * the camera parented to the local avatar while the avatar is briefly moved far off.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class FaceCam : MonoBehaviour
{
    public static FaceCam Instance { get; private set; }

    void OnEnable() => Instance = this;

    private Camera _camera;
    private Transform _transform;
    private Vector3 _originalLocalPosition = Vector3.zero;

    // use this for initialization
    void Awake()
    {
        // Set here too, since the object deactivates itself below.
        Instance = this;

        _camera = GetComponent<Camera>();
        _transform = transform;
        // Reapplied after each reparenting to the avatar.
        _originalLocalPosition = _transform.localPosition;

        CoreMessageManager.AddListener("LevelLoaded", EventLevelLoaded, string.Empty);
        gameObject.SetActive(false);
    }

    public void EventLevelLoaded(Message inMessage)
    {
        DoSnap();
    }

    public void DoSnap()
    {
        RenderTexture.active = _camera.targetTexture;

        Transform av = Avatar_Local.instance.transform;
        Vector3 prevPos = av.localPosition;

        // Move avatar to 'somewhere more convenient'
        av.localPosition = new Vector3(-10000, -10000, -10000);

        _transform.parent = av;
        _transform.localPosition = _originalLocalPosition;
        _camera.Render();

        RenderTexture.active = null;
        // The camera stays parented to the avatar afterwards.
        av.localPosition = prevPos;
    }

    /// <summary>
    /// Throws NullReferenceException if no instance has been set.
    /// </summary>
    public static void Snap() => Instance.DoSnap();
}
