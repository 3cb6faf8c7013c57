/*
 * String tags for pack feed events covering creation, membership, invites, chat, renaming, crest,
 * locking and moderation; each value is the member name prefixed with pack, except RenamePack,
 * whose value is packRename.
 */
using UnityEngine;

public static class PackFeedType
{
    public const string Create = "packCreate";
    public const string Join = "packJoin";
    public const string Leave = "packLeave";
    public const string Kick = "packKick";
    public const string RoleChange = "packRoleChange";
    public const string Chat = "packChat";
    public const string Lock = "packLock";
    public const string RenamePack = "packRename";
    public const string CrestChange = "packCrestChange";
    public const string Moderate = "packModerate";
    public const string Invite = "packInvite";
    public const string InviteAccept = "packInviteAccept";
    public const string InviteReject = "packInviteReject";
    public const string InviteCancel = "packInviteCancel";
}
