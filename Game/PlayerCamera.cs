using UnityEngine;
using Cinemachine;

/// <summary>
/// The world camera. It is the follow/pan/zoom/shake camera of PlayerCamera_Old, with the names the
/// newer callers use (CachedCamera, IsPanning, TargetTransform) and virtual cameras: while one is
/// active the camera takes its position and rotation each frame instead of following the player.
/// </summary>
public class PlayerCamera : PlayerCamera_Old
{
	public static new PlayerCamera instance
	{
		get
		{
			return PlayerCamera_Old.instance as PlayerCamera;
		}
	}

	public Camera CachedCamera
	{
		get
		{
			return cachedCamera;
		}
	}

	public bool IsPanning
	{
		get
		{
			return isPanning;
		}
	}

	public Transform TargetTransform
	{
		get
		{
			return target;
		}
		set
		{
			target = value;
		}
	}

	/// <summary>
	/// The object that sweeps the camera target through the world colliders (it carries the
	/// camera's character controller).
	/// </summary>
	public CharacterController TargetPlayerCamPosCharacterController
	{
		get
		{
			return DestinationTransform != null ? DestinationTransform.GetComponent<CharacterController>() : null;
		}
	}

	private CinemachineVirtualCamera _activeVirtualCamera;
	public CinemachineVirtualCamera ActiveVirtualCamera
	{
		get
		{
			return _activeVirtualCamera;
		}
	}

	/// <summary>
	/// Looks through the scene for a virtual camera whose object is named inID and makes it active.
	/// </summary>
	public void ActivateVirtualCameraWithID(string inID, bool inSnap)
	{
		CinemachineVirtualCamera[] cameras = FindObjectsOfType<CinemachineVirtualCamera>();
		for (int i = 0; i < cameras.Length; i++)
		{
			if (cameras[i].name == inID)
			{
				ActivateExternalVirtualCamera(cameras[i], inSnap, true);
				return;
			}
		}
	}

	/// <summary>
	/// Makes inCamera the active one. With inSnap the camera jumps there on the next frame; with
	/// inKeepFollowing false the follow camera stops updating its destination meanwhile.
	/// </summary>
	public void ActivateExternalVirtualCamera(CinemachineVirtualCamera inCamera, bool inSnap, bool inKeepFollowing)
	{
		_activeVirtualCamera = inCamera;
		_snapToVirtual = inSnap;
		_keepFollowing = inKeepFollowing;
	}

	/// <summary>
	/// Back to the world follow camera.
	/// </summary>
	public void ActivateOnlyWorldVirtualCamera()
	{
		if (_activeVirtualCamera != null)
		{
			_activeVirtualCamera = null;
			snapNextUpdate = true;
		}
	}

	private bool _snapToVirtual;
	private bool _keepFollowing = true;

	public override void MUpdate()
	{
		// Following the local player means following whichever local avatar is in the level now.
		if ((Mode == PlayerCameraMode.TargetLocalPlayer || Mode == PlayerCameraMode.TargetLocalPlayerNoCollide)
			&& Avatar_Local.instance != null && target != Avatar_Local.instance.transform)
		{
			target = Avatar_Local.instance.transform;
		}

		if (_activeVirtualCamera == null || _keepFollowing)
		{
			base.MUpdate();
		}

		if (_activeVirtualCamera != null)
		{
			Transform cTrans = _activeVirtualCamera.transform;
			if (_snapToVirtual)
			{
				transform.position = cTrans.position;
				transform.rotation = cTrans.rotation;
				_snapToVirtual = false;
			}
			else
			{
				float t = Mathf.Clamp01(Time.deltaTime * 10f);
				transform.position = Vector3.Lerp(transform.position, cTrans.position, t);
				transform.rotation = Quaternion.Slerp(transform.rotation, cTrans.rotation, t);
			}
		}
	}
}
