/// <summary>
/// Named user-variable def IDs that MiniGameUserData finds by name (reflection on these fields):
/// one progress variable per HiddenImage level, "MINIGAME_HIDDENIMAGE_LEVEL" + level; the level
/// count is the number of fields found from 1 up.
/// </summary>
public static class UserVarsDefDefines
{
	public static readonly string MINIGAME_HIDDENIMAGE_LEVEL1 = "38146";
	public static readonly string MINIGAME_HIDDENIMAGE_LEVEL2 = "38147";
	public static readonly string MINIGAME_HIDDENIMAGE_LEVEL3 = "38148";
	public static readonly string MINIGAME_HIDDENIMAGE_LEVEL4 = "38149";
	public static readonly string MINIGAME_HIDDENIMAGE_LEVEL5 = "38150";
	public static readonly string MINIGAME_HIDDENIMAGE_LEVEL6 = "38151";
}
