/// <summary>
/// Marks an avatar data request as one of a batch (First) or the batch's last one (Last), so the
/// receiver can tell when the avatar list's data has all come in.
/// </summary>
public enum AvatarDataItemListRequest
{
	None = 0,
	First = 1,
	Last = 2,
}
