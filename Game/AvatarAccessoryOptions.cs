using UnityEngine;

/// <summary>
/// How one accessory sits on one kind of avatar: the model bundle to load and its offset,
/// rotation and scale on the attach node; a back item may go on the waist or balloon node
/// instead, and a head item may hide the ears.
/// </summary>
[System.Serializable]
public class AvatarAccessoryOptions
{
	public string avatarDefID = string.Empty;
	public string bundleID = "default";
	public Vector3 offset = Vector3.zero;
	public Vector3 rotation = Vector3.zero;
	public Vector3 scale = Vector3.one;
	public ActorMeshAlternateBackAttachPoint alternateAttachPoint = ActorMeshAlternateBackAttachPoint.None;
	public bool disableEarLayer;

	public static AvatarAccessoryOptions GetDefault()
	{
		return new AvatarAccessoryOptions();
	}
}
