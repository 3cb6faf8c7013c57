/*
 * Describes a join request or invite between a user and a pack, parsed from server fields in three
 * layouts. ParseForUser reads the pack id from the data. ParseForPack and ParseFromFeed take the
 * pack id from PackManager.myPackInfo, so they need the local user to be in a pack. Every parser
 * moves the shared index past what it read, and turns an empty other username into null.
 */
using System;

public class PackJoinRequestInfo
{
    public PackJoinRequestInfo()
    {
    }

    /// <summary>
    /// Sets only the pack id and timestamp; the username fields stay null.
    /// </summary>
    public PackJoinRequestInfo(int packId, DateTime ts)
    {
        this.packId = packId;
        this.ts = ts;
    }

    public int packId { get; private set; }

    public DateTime ts { get; private set; }

    public string username { get; private set; }

    public UserNameStatus usernameStatus { get; private set; }

    public string otherUsername { get; private set; }

    public UserNameStatus otherUsernameStatus { get; private set; }

    /// <summary>
    /// True when another user is named, which makes this an invite; an empty name has already been
    /// turned into null by the parsers.
    /// </summary>
    public bool IsInvite
    {
        get
        {
            return !string.IsNullOrEmpty(this.otherUsername);
        }
    }

    /// <summary>
    /// Layout: pack id, then a timestamp. A zero timestamp ends the record after two fields,
    /// leaving ts at its default and otherUsername null. Example: "12","0" reads two fields; "12",
    /// a timestamp, "" reads three; "12", a timestamp, a name, a status reads four.
    /// </summary>
    public static PackJoinRequestInfo ParseForUser(string[] data, ref int index)
    {
        PackJoinRequestInfo packJoinRequestInfo = new PackJoinRequestInfo();
        packJoinRequestInfo.packId = int.Parse(data[index++]);
        long timestamp = long.Parse(data[index++]);
        if (timestamp != 0L)
        {
            packJoinRequestInfo.ts = CoreDateUtils.FromUnixTimestampUtc(timestamp);
            packJoinRequestInfo.otherUsername = data[index++];
            // The status field is present only after a non-empty name, so it is read only then.
            if (packJoinRequestInfo.otherUsername != string.Empty)
            {
                packJoinRequestInfo.otherUsernameStatus = (UserNameStatus)int.Parse(data[index++]);
            }
            else
            {
                packJoinRequestInfo.otherUsername = null;
            }
        }
        return packJoinRequestInfo;
    }

    /// <summary>
    /// Layout: a timestamp, then a username that is always read. If the timestamp is nonzero, this
    /// is followed by an optional username status, the other username and an optional status for
    /// it. With a zero timestamp, exactly two fields are read and the username is kept as read,
    /// even when it is empty.
    /// </summary>
    public static PackJoinRequestInfo ParseForPack(string[] data, ref int index)
    {
        PackJoinRequestInfo packJoinRequestInfo = new PackJoinRequestInfo();
        packJoinRequestInfo.packId = PackManager.myPackInfo.packId;
        long timestamp = long.Parse(data[index++]);
        packJoinRequestInfo.username = data[index++];
        // A zero timestamp skips the status fields and leaves ts at its default, which
        // PackInviteInfoMessage reports as a removal.
        if (timestamp != 0L)
        {
            // The username status is read only when the name is non-empty, and before the other
            // username, so the order of these steps follows the field order.
            if (packJoinRequestInfo.username != string.Empty)
            {
                packJoinRequestInfo.usernameStatus = (UserNameStatus)int.Parse(data[index++]);
            }
            else
            {
                packJoinRequestInfo.username = null;
            }
            packJoinRequestInfo.ts = CoreDateUtils.FromUnixTimestampUtc(timestamp);
            packJoinRequestInfo.otherUsername = data[index++];
            if (packJoinRequestInfo.otherUsername != string.Empty)
            {
                packJoinRequestInfo.otherUsernameStatus = (UserNameStatus)int.Parse(data[index++]);
            }
            else
            {
                packJoinRequestInfo.otherUsername = null;
            }
        }
        return packJoinRequestInfo;
    }

    /// <summary>
    /// Takes the timestamp and username from a feed entry that has already been parsed, then reads
    /// only the other username and its optional status from the data.
    /// </summary>
    public static PackJoinRequestInfo ParseFromFeed(PackFeedInvite feed, string[] data, ref int index)
    {
        PackJoinRequestInfo packJoinRequestInfo = new PackJoinRequestInfo();
        packJoinRequestInfo.packId = PackManager.myPackInfo.packId;
        packJoinRequestInfo.ts = feed.ts;
        packJoinRequestInfo.username = feed.username;
        packJoinRequestInfo.usernameStatus = feed.usernameStatus;
        packJoinRequestInfo.otherUsername = data[index++];
        if (packJoinRequestInfo.otherUsername != string.Empty)
        {
            packJoinRequestInfo.otherUsernameStatus = (UserNameStatus)int.Parse(data[index++]);
        }
        else
        {
            packJoinRequestInfo.otherUsername = null;
        }
        return packJoinRequestInfo;
    }
}
