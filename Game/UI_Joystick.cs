/*
 * Drives an on-screen joystick. While it is pressed, each frame converts the pointer into UI-root
 * units and places the thumb at the pointer's offset from the stick, clamped to
 * clampThumbDistance. Axis reports the direction from stick to thumb. Releasing the press
 * recentres the thumb and zeroes Axis.
 */
using UnityEngine;

public class UI_Joystick : MonoBehaviour
{
	public GameObject joystickThumb;
	public float clampThumbDistance = 128f;

	private UIRoot 		_root;
	private Camera 		_camera;
	private bool 		_joystickActive = false;

	public Vector2 		Axis
	{
		get
		{
			if (_joystickActive == false)
			{
				return Vector2.zero;
			}

			// Normalized, so the result has unit length however far the thumb is pushed; a thumb
			// exactly at the centre yields zero.
			return (joystickThumb.transform.position - transform.position).normalized;
		}
	}

	private void Start()
	{
		_root = GetComponentInParent<UIRoot>();

		var uiCamera = _root.GetComponentInChildren<UICamera>();
		if (uiCamera)
		{
			_camera = uiCamera.cachedCamera;
		}
		else
		{
			Debug.LogError("Cannot find UICam");
		}

		joystickThumb.transform.localPosition = Vector3.zero;
		_joystickActive = false;
	}

	void OnPress(bool isDown)
	{
		_joystickActive = isDown;

		// Reset the thumbie
		if (isDown == false)
		{
			joystickThumb.transform.localPosition = Vector3.zero;
		}
	}

	void Update()
	{
		if (_joystickActive)
		{
			Vector3 uiPos = GetUIPos(Input.mousePosition);

			Vector3 stickPos = _root.transform.InverseTransformPoint(transform.position);
			stickPos.z = uiPos.z;

			Vector3 dif = uiPos - stickPos;
			// Keeps the direction but caps the length: with the default 128, a 200-unit drag
			// leaves the thumb 128 units out.
			Vector3 difD = dif.normalized * Mathf.Min(dif.magnitude, clampThumbDistance);

			if (joystickThumb)
			{
				joystickThumb.transform.localPosition = difD;
			}
		}
	}

	private Vector3 GetUIPos(Vector3 inTouchPosition)
	{
		Vector3 position = Vector3.zero;
		if (_root != null && _camera != null)
		{
			// Maps pixels to UI units centred on the screen. For example, with manualHeight 720,
			// Screen.height 1080 and aspect 16/9: the scale is 0.667 and rootWidth is 1280, so
			// pixel (1920,1080) becomes (640,360).
			float min = _root.manualHeight;
			float rootWidth = _camera.aspect * _root.manualHeight;
			float pixelToUIScale = min / Screen.height;
			position.x = inTouchPosition.x * pixelToUIScale - rootWidth * 0.5f;
			position.y = inTouchPosition.y * pixelToUIScale - min * 0.5f;
			position.z = transform.position.z;
		}
		return position;
	}
}
