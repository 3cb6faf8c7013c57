/// <summary>
/// Size class of an avatar's body (AvatarDef column BodySize); cameras and daises frame by it.
/// </summary>
public enum BodySize
{
	Small = 0,
	Medium = 1,
	Large = 2
}
