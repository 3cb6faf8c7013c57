/// <summary>
/// Moderation states of a pack name, numbered 0 to 2.
/// </summary>
public enum PackNameStatus
{
    MODERATED,
    NEEDS_MODERATION,
    NEEDS_NEW_NAME
}
