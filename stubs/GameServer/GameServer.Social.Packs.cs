// Stand-in for the game's server (social part, packs; create, search and join: GameServer.Social.Gifts.cs):
// invites and their answers, role changes, kicks, leaving, pack chat and the hideout's gem tree. What
// happens in a pack reaches its online members as pack feed entries ("#fi"), as the program reads them.
using System;
using System.Collections.Generic;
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

        Pack PackOf(Account inAccount)
        {
            return _packs.FirstOrDefault(k => k.Members.ContainsKey(inAccount.Name));
        }

        /// <summary>A feed entry (type, user name, name status, time, the type's own fields) to every online member.</summary>
        void Feed(Pack inPack, string inType, Account inUser, params string[] inFields)
        {
            var entry = new[] { inType, inUser.Name, NameStatus(inUser), DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString() }.Concat(inFields).ToArray();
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
                        string now = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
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
            }
            return false;
        }
    }
}
