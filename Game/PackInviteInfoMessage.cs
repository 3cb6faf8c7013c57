/*
 * Holds one join request or invite for the pack view or the user view. The view is chosen by
 * whether the local user has a pack when the message is built. It can also wrap a request object
 * built in code, and it can signal that a request was removed.
 */
using System;

public class PackInviteInfoMessage : XtMessage
{
    public PackInviteInfoMessage(string[] data)
        : base(data, true)
    {
        int index = 2;
        // With no pack of its own, the user is shown requests from its own side; a pack member is
        // shown its pack's requests. The two layouts differ, so the wrong parser would misread the
        // fields.
        if (PackManager.myPackInfo == null)
        {
            this.info = PackJoinRequestInfo.ParseForUser(data, ref index);
        }
        else
        {
            this.info = PackJoinRequestInfo.ParseForPack(data, ref index);
        }
    }

    /// <summary>
    /// Passes null data with false to the base, so nothing is parsed; the caller supplies the
    /// request.
    /// </summary>
    public PackInviteInfoMessage(PackJoinRequestInfo info)
        : base(null, false)
    {
        this.info = info;
    }

    public PackJoinRequestInfo info { get; private set; }

    public bool IsRemove
    {
        get
        {
            // Both parsers leave ts at its default when the timestamp field is 0, which is how a
            // removal is represented.
            return this.info.ts == default(DateTime);
        }
    }
}
