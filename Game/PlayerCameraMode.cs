using UnityEngine;

public enum PlayerCameraMode
{
	/// <summary>
	/// The values run from 0 to 7, then Off sits at 10. No member has 8 or 9.
	/// </summary>
	TargetLocalPlayer = 0,
	TargetTransform   = 1,
    DenCustomize      = 2,
	GameControlled	  = 3,
    SmoothStop        = 4,
    TargetLocalPlayerNoCollide = 5,
    TargetTransformNoCollide   = 6,
	HotSpot			  = 7,
	Off				  = 10,	// used with CameraTarget to look at the artwork
}
