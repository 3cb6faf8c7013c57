// Stand-in for the game's server (social part, packs; create, search and join: GameServer.Social.Gifts.cs):
// invites and their answers, role changes, kicks, leaving, pack chat, the hideout's gem tree and loyalty
// chest, the pack's record and members, rename, crest, lock, requests to join a locked pack, the
// buddies' packs, pack status bought in the store and the join of one's pack's hideout. What happens in
// a pack reaches its online members as pack feed entries ("#fi"), as the program reads them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        const int PACK_MEMBER = 0, PACK_LEADER = 1, PACK_OWNER = 2;
        /// <summary>Gems the hideout's gem tree gives a member, once an hour (the tree ripens on the hour, as the program counts it).</summary>
        const int GEM_TREE_GEMS = 25;
        /// <summary>Account name → the hour (unix hours) of its last gem tree.</summary>
        readonly Dictionary<string, long> _gemTreeHours = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Gems the hideout's loyalty chest gives a member, once a day.</summary>
        const int LOOT_CHEST_GEMS = 50;
        /// <summary>Account name → the day (unix days) of its last loyalty chest.</summary>
        readonly Dictionary<string, long> _lootDays = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);

        Pack PackOf(Account inAccount)
        {
            return _packs.FirstOrDefault(k => k.Members.ContainsKey(inAccount.Name));
        }

        /// <summary>A feed entry (type, user name, name status, time, the type's own fields) to every online member.</summary>
        void Feed(Pack inPack, string inType, Account inUser, params string[] inFields)
        {
            var entry = new[] { inType, inUser.Name, NameStatus(inUser), DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() }.Concat(inFields).ToArray();
            foreach (string name in inPack.Members.Keys)
            {
                Session at = Online(GetAccount(name));
                if (at != null) at.Send(Answer("#fi", entry));
            }
        }

        /// <summary>The member joins: his pack to him ("#pj" with the record), the new member to the others.</summary>
        void JoinPack(Session s, Pack inPack)
        {
            inPack.Members[s.Account.Name] = PACK_MEMBER;
            string[] member = PackMember(inPack, s.Account.Name);
            s.Send(Answer("#pj", new[] { "1" }.Concat(member).Concat(PackRecord(inPack)).ToArray()));
            s.Send(Loot(s.Account));
            foreach (string name in inPack.Members.Keys.Where(n => !string.Equals(n, s.Account.Name, StringComparison.OrdinalIgnoreCase)))
            {
                Session at = Online(GetAccount(name));
                if (at != null) at.Send(Answer("#pj", new[] { "1" }.Concat(member).Concat(new[] { "0" }).ToArray()));
            }
        }

        /// <summary>True when the member may change or kick the other: the owner anyone, a leader plain members.</summary>
        static bool Outranks(Pack inPack, Account inActor, string inOther)
        {
            int role, other;
            return inPack.Members.TryGetValue(inActor.Name, out role) && inPack.Members.TryGetValue(inOther, out other) && role >= PACK_LEADER && role > other;
        }

        /// <summary>
        /// "#i" (count, names joined with '%'), "#ia"/"#ir" (pack id), "#prc" (name, role), "#pk" (name),
        /// "#pl", "#cc" (text, bubble flag), "#pgt"; false for another command.
        /// </summary>
        bool HandlePacks(Session s, string inCmd, string[] p)
        {
            Account a = s.Account;
            Pack pack = PackOf(a);
            switch (inCmd)
            {
                case "#i":
                    // any member of an open pack, only its leaders of a locked one; players in no pack
                    if (pack == null || (pack.Locked && pack.Members[a.Name] < PACK_LEADER)) return true;
                    foreach (string name in P(p, 1).Split('%'))
                    {
                        Account to = GetAccount(name);
                        if (to == null || PackOf(to) != null || pack.Invites.ContainsKey(to.Name)) continue;
                        pack.Invites[to.Name] = a.Name;
                        string now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
                        Session at = Online(to);
                        if (at != null) at.Send(Answer("#ii", pack.Id.ToString(), now, a.Name, NameStatus(a)));
                        Feed(pack, "packInvite", to, a.Name, NameStatus(a));
                    }
                    return true;
                case "#ia":
                case "#ir":
                {
                    Pack inviting = _packs.FirstOrDefault(k => k.Id.ToString() == P(p, 0));
                    string inviter;
                    if (inviting == null || !inviting.Invites.TryGetValue(a.Name, out inviter)) return true;
                    inviting.Invites.Remove(a.Name);
                    Account by = GetAccount(inviter);
                    if (inCmd == "#ia" && pack == null)
                    {
                        Feed(inviting, "packInviteAccept", a, by.Name, NameStatus(by));
                        JoinPack(s, inviting);
                    }
                    else Feed(inviting, "packInviteReject", a, by.Name, NameStatus(by));
                    return true;
                }
                case "#prc":
                {
                    int role = ParseInt(P(p, 1));
                    if (pack == null || role < PACK_MEMBER || role > PACK_LEADER || !Outranks(pack, a, P(p, 0))) return true;
                    Account member = GetAccount(P(p, 0));
                    int old = pack.Members[member.Name];
                    pack.Members[member.Name] = role;
                    Feed(pack, "packRoleChange", member, old.ToString(), role.ToString());
                    return true;
                }
                case "#pk":
                {
                    if (pack == null || !Outranks(pack, a, P(p, 0))) return true;
                    Account member = GetAccount(P(p, 0));
                    Feed(pack, "packKick", member);
                    pack.Members.Remove(member.Name);
                    return true;
                }
                case "#pl":
                {
                    if (pack == null) return true;
                    Feed(pack, "packLeave", a);
                    pack.Members.Remove(a.Name);
                    if (pack.Members.Count == 0) { _packs.Remove(pack); return true; }
                    if (pack.Owner != a) return true;
                    // the owner's pack passes to a leader, else to the member who joined first
                    string heir = pack.Members.OrderByDescending(m => m.Value).First().Key;
                    Account next = GetAccount(heir);
                    int was = pack.Members[heir];
                    pack.Members[heir] = PACK_OWNER;
                    pack.Owner = next;
                    Feed(pack, "packRoleChange", next, was.ToString(), PACK_OWNER.ToString());
                    return true;
                }
                case "#cc":
                    if (pack != null && P(p, 0).Length > 0) Feed(pack, "packChat", a, P(p, 0));
                    return true;
                case "#pgt":
                {
                    // currency type (gems), amount given, new total
                    long hour = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 3600;
                    long last;
                    if (pack == null || (_gemTreeHours.TryGetValue(a.Name, out last) && last == hour)) return true;
                    _gemTreeHours[a.Name] = hour;
                    a.Gems += GEM_TREE_GEMS;
                    s.Send(Answer("#pgt", "0", GEM_TREE_GEMS.ToString(), a.Gems.ToString()));
                    return true;
                }
                case "#pg":
                {
                    // the pack's record, or "0" and the id asked for when there is no such pack
                    Pack asked = _packs.FirstOrDefault(k => k.Id.ToString() == P(p, 0));
                    s.Send(Answer("#pg", asked != null ? PackRecord(asked) : new[] { "0", P(p, 0) }));
                    return true;
                }
                case "#pm":
                {
                    Pack asked = _packs.FirstOrDefault(k => k.Id.ToString() == P(p, 0));
                    if (asked == null) return true;
                    s.Send(Answer("#pm", new[] { asked.Id.ToString(), asked.Members.Count.ToString() }.Concat(asked.Members.Keys.SelectMany(m => PackMember(asked, m))).ToArray()));
                    return true;
                }
                case "#pr":
                {
                    // the owner renames; a refused name comes back as "#pr" with the PackResponse
                    string response = pack == null || pack.Owner != a ? PACK_ERROR : PackName(P(p, 0));
                    if (response != PACK_SUCCESS) { s.Send(Answer("#pr", response)); return true; }
                    string old = pack.Name;
                    pack.Name = P(p, 0).Trim();
                    Feed(pack, "packRename", a, old, pack.Name);
                    return true;
                }
                case "#pcc":
                {
                    // the owner's new crest (the 9 fields of "#pcv"), told to the pack with its pattern colours as the feed reads them
                    string[] crest = p.Take(9).ToArray();
                    bool ok = pack != null && pack.Owner == a && PackCrest(crest) == PACK_SUCCESS;
                    s.Send(Answer("#pcc", ok ? "1" : "0"));
                    if (!ok) return true;
                    pack.Crest = crest;
                    Feed(pack, "packCrestChange", a, crest.Take(7).Concat(new[] { crest[8], crest[7] }).ToArray());
                    return true;
                }
                case "#plo":
                    if (pack == null || pack.Members[a.Name] < PACK_LEADER) return true;
                    pack.Locked = P(p, 0) == "1";
                    Feed(pack, "packLock", a, pack.Locked ? "1" : "0");
                    return true;
                case "#rj":
                {
                    // a request to join a locked pack, shown to its members as an invite entry with no inviter
                    Pack asked = _packs.FirstOrDefault(k => k.Id.ToString() == P(p, 0));
                    if (asked == null || pack != null || !asked.Locked || asked.Requests.ContainsKey(a.Name)) return true;
                    asked.Requests[a.Name] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    Feed(asked, "packInvite", a, string.Empty);
                    return true;
                }
                case "#ra":
                case "#rr":
                {
                    // a leader answers a request (the asking player's name): he joins, or is told it is gone
                    Account asker = GetAccount(P(p, 0));
                    if (pack == null || asker == null || pack.Members[a.Name] < PACK_LEADER || !pack.Requests.Remove(asker.Name)) return true;
                    Session at = Online(asker);
                    if (inCmd == "#ra" && PackOf(asker) == null)
                    {
                        Feed(pack, "packInviteAccept", asker, a.Name, NameStatus(a));
                        if (at != null) JoinPack(at, pack);
                        else pack.Members[asker.Name] = PACK_MEMBER;
                        return true;
                    }
                    Feed(pack, "packInviteReject", asker, a.Name, NameStatus(a));
                    if (at != null) at.Send(Answer("#ii", pack.Id.ToString(), "0"));
                    return true;
                }
                case "#rd":
                {
                    // the asking player takes his request back
                    Pack asked = _packs.FirstOrDefault(k => k.Id.ToString() == P(p, 0));
                    if (asked == null || !asked.Requests.Remove(a.Name)) return true;
                    Feed(asked, "packInviteCancel", a, string.Empty);
                    return true;
                }
                case "#id":
                {
                    // a member takes back the invite of a player (his name)
                    Account invited = GetAccount(P(p, 0));
                    string inviter;
                    if (pack == null || invited == null || !pack.Invites.TryGetValue(invited.Name, out inviter)) return true;
                    pack.Invites.Remove(invited.Name);
                    Account by = GetAccount(inviter);
                    Feed(pack, "packInviteCancel", invited, by.Name, NameStatus(by));
                    Session at = Online(invited);
                    if (at != null) at.Send(Answer("#ii", pack.Id.ToString(), "0"));
                    return true;
                }
                case "b#l":
                {
                    // the buddies with their level and their pack's crest ("0": in no pack)
                    var r = new List<string>();
                    foreach (string name in Social(a).Buddies)
                    {
                        Account b = GetAccount(name);
                        Pack theirs = b != null ? PackOf(b) : null;
                        r.Add(name);
                        r.Add("1");
                        r.AddRange(theirs != null ? theirs.Crest : new[] { "0" });
                    }
                    s.Send(Answer("b#l", new[] { Social(a).Buddies.Count.ToString() }.Concat(r).ToArray()));
                    return true;
                }
                case "#pcl":
                {
                    // the hideout's loyalty chest: its gems once a day, and the chest is told gone
                    long day = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400;
                    long last;
                    if (pack == null || (_lootDays.TryGetValue(a.Name, out last) && last == day)) return true;
                    _lootDays[a.Name] = day;
                    a.Gems += LOOT_CHEST_GEMS;
                    s.Send(Answer("cu", "0", a.Gems.ToString()));
                    s.Send(Loot(a));
                    return true;
                }
                case "#sb":
                {
                    // pack status (membership days) bought in the store at its PackStatusChartData price
                    var row = Row("PackStatusChartData", P(p, 0));
                    bool paid = row != null && Pay(a, row);
                    if (paid) a.AccountType = Math.Max(a.AccountType, 1);
                    s.Send(Answer("#sb", paid ? new[] { "1", Int(row, "Days").ToString() } : new[] { "0" }));
                    if (paid) s.Send(Answer("cu", Currency(row).ToString(), Balance(a, Currency(row)).ToString()));
                    return true;
                }
                case "hj":
                {
                    // the player's pack's hideout: the room of his pack on the hideout level (the level chart's first of type 9)
                    var level = ReadCsv(Path.Combine(_chartsFolder ?? string.Empty, "LevelChartData.csv")).FirstOrDefault(r => P(r, "LevelType") == "9");
                    if (pack == null || level == null) { s.Send(Answer("rj", "0", "BSJ")); return true; }
                    string room = "hideout_" + pack.Id;
                    int roomId = Math.Abs(room.GetHashCode() % 100000) + 1;
                    s.Send(Answer("rj", "1", room, level["DefID"], roomId.ToString(), level["Name"], "-1", a.Avatars.Count > 0 ? a.Avatars[0].InvId.ToString() : "0"));
                    EnterRoom(s, room, roomId);
                    s.Send(Loot(a));
                    return true;
                }
            }
            return false;
        }

        /// <summary>"#pla": whether the member's loyalty chest (today) and gem tree (this hour) are still to take.</summary>
        string[] Loot(Account a)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), last;
            bool chest = !_lootDays.TryGetValue(a.Name, out last) || last != now / 86400;
            bool tree = !_gemTreeHours.TryGetValue(a.Name, out last) || last != now / 3600;
            return Answer("#pla", chest ? "1" : "0", tree ? "1" : "0");
        }
    }
}
