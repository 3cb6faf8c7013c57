using UnityEngine;

/// <summary>
/// How a foot accessory sits on one kind of avatar: a front model (left piece, mirrored for the
/// right) and a back model (on the large and small backpack nodes), each with offset, rotation
/// and scale, and which of the four pieces are shown.
/// </summary>
[System.Serializable]
public class AvatarAccessoryFootOptions
{
	public string avatarDefID = string.Empty;
	public string frontBundleID = "front";
	public string backBundleID = "back";
	public bool frontLeft = true;
	public bool frontRight = true;
	public bool backLeft = true;
	public bool backRight = true;
	public Vector3 frontOffset = Vector3.zero;
	public Vector3 frontRotation = Vector3.zero;
	public Vector3 frontScale = Vector3.one;
	public Vector3 backOffset = Vector3.zero;
	public Vector3 backRotation = Vector3.zero;
	public Vector3 backScale = Vector3.one;

	public static AvatarAccessoryFootOptions GetDefault()
	{
		return new AvatarAccessoryFootOptions();
	}
}
