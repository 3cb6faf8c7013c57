/// <summary>
/// Pack roles listed MEMBER 0, LEADER 1, OWNER 2.
/// </summary>
public enum PackRole
{
    MEMBER,
    LEADER,
    OWNER
}
