// Stand-in for the game's server (social part, see GameServer.Social.cs): gifts and gift codes, and
// trade between two players. A gift (given by GiveGift, the moderators' tool, or by a code that
// AddGiftCode made, the code service) waits on the account until it is redeemed into an item of the
// account's holdings (GameServer.DenShop.cs), or declined and recycled for its recycle value in gems;
// the daily gift ("gd") is today's row of the program's DailyGiftChartData.csv, once per its user var
// bit. Trade moves items between two accounts once the owner and then the asker said yes ("tra" each). Packs:
// the name and crest checks, create, search and join, kept in memory (the rest: GameServer.Social.Packs.cs).
// The moderators' tools push an announcement, a discipline and a chat warning, and set what an account may say.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        class Gift
        {
            public int Id;
            public int Type;
            public string DefId;
            public int FromType;
            public int FromId;
        }

        class Trade
        {
            public Account From, To;
            public int[] Wanted;
            public List<int[]> Offered;
            /// <summary>The owner said yes: the asker's own yes ("tra") now completes it.</summary>
            public bool Accepted;
        }

        class Pack
        {
            public int Id;
            public string Alpha, Name;
            public bool Locked;
            public Account Owner;
            public string[] Crest;
            public long Created;
            /// <summary>Member name → role (0 member, 1 leader, 2 owner).</summary>
            public readonly Dictionary<string, int> Members = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            /// <summary>Invited player's name → the member who invited him.</summary>
            public readonly Dictionary<string, string> Invites = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            /// <summary>Name of a player who asked to join the locked pack → when he asked (unix seconds).</summary>
            public readonly Dictionary<string, long> Requests = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        }

        // PackResponse values.
        const string PACK_SUCCESS = "1", PACK_ERROR = "0", PACK_NAME_TAKEN = "-2", PACK_INVALID = "-7", PACK_CREST_TAKEN = "-8";
        readonly List<Pack> _packs = new List<Pack>();
        int _nextPackId = 501;

        // The program's InventoryType values (DenShop item kinds) and GiftFromType.Redemption.
        static readonly Dictionary<int, string> GiftKinds = new Dictionary<int, string> { { 0, "denItem" }, { 2, "clothing" }, { 3, "denRoom" }, { 7, "denAudio" }, { 8, "hotspot" } };
        const int GIFT_FROM_REDEMPTION = 9, GIFT_FROM_DAILY_GIFT = 11;
        // The program's TradeItemType values, in the order a trade list groups them (avatar, pet, den item, den audio).
        static readonly string[] TradeKinds = { "clothing", "denItem", "denAudio", "petClothing" };
        static readonly int[] TradeGroups = { 0, 3, 1, 2 };
        const int TRADE_AUDIO = 2, TRADE_REJECTED = 1, TRADE_NOT_AVAILABLE = 2, TRADE_BUSY = 3, TRADE_CANCELED = 5;

        readonly Dictionary<string, List<Gift>> _gifts = new Dictionary<string, List<Gift>>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, List<int[]>> _tradeable = new Dictionary<string, List<int[]>>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, KeyValuePair<int, string>> _giftCodes = new Dictionary<string, KeyValuePair<int, string>>(StringComparer.OrdinalIgnoreCase);
        readonly HashSet<string> _codesUsed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        readonly List<Trade> _trades = new List<Trade>();
        int _nextGiftId = 1;

        /// <summary>The code service: a code that gives each account one gift of this item (InventoryType, def id).</summary>
        public void AddGiftCode(string inCode, int inItemType, string inDefId)
        {
            if (!GiftKinds.ContainsKey(inItemType)) throw new ArgumentException("no item kind for inventory type " + inItemType);
            lock (_lock) _giftCodes[inCode] = new KeyValuePair<int, string>(inItemType, inDefId);
        }

        /// <summary>The moderators' tool: a gift for the account, pushed at once when it is online; its id.</summary>
        public int GiveGift(string inName, int inItemType, string inDefId, int inFromType)
        {
            if (!GiftKinds.ContainsKey(inItemType)) throw new ArgumentException("no item kind for inventory type " + inItemType);
            lock (_lock) return AddGift(GetAccount(inName), inItemType, inDefId, inFromType).Id;
        }

        List<Gift> Gifts(Account inAccount)
        {
            List<Gift> g;
            if (!_gifts.TryGetValue(inAccount.Name, out g)) _gifts[inAccount.Name] = g = new List<Gift>();
            return g;
        }

        Gift AddGift(Account inTo, int inType, string inDefId, int inFromType)
        {
            var gift = new Gift { Id = _nextGiftId++, Type = inType, DefId = inDefId, FromType = inFromType, FromId = -1 };
            Gifts(inTo).Add(gift);
            Session to = Online(inTo);
            if (to != null) to.Send(Answer("gp", GiftList(new[] { gift })));
            return gift;
        }

        /// <summary>Count, then per gift: type, def id, gift id, from type, from id, no item yet, and four colours for the coloured kinds.</summary>
        static string[] GiftList(IList<Gift> inGifts)
        {
            var r = new List<string> { inGifts.Count.ToString() };
            foreach (Gift g in inGifts)
            {
                r.AddRange(new[] { g.Type.ToString(), g.DefId, g.Id.ToString(), g.FromType.ToString(), g.FromId.ToString(), "-1" });
                if (g.Type == 0 || g.Type == 2 || g.Type == 8) r.AddRange(new[] { "-1", "-1", "-1", "-1" });
            }
            return r.ToArray();
        }

        /// <summary>The account's trade list as (trade item type, item), grouped as "tl" sends it; items no longer held drop out.</summary>
        List<KeyValuePair<int, Item>> TradeList(Account inAccount)
        {
            List<int[]> listed;
            if (!_tradeable.TryGetValue(inAccount.Name, out listed)) _tradeable[inAccount.Name] = listed = new List<int[]>();
            listed.RemoveAll(t => HeldForTrade(inAccount, t) == null);
            return TradeGroups.SelectMany(g => listed.Where(t => t[0] == g)).Select(t => new KeyValuePair<int, Item>(t[0], HeldForTrade(inAccount, t))).ToList();
        }

        Item HeldForTrade(Account inAccount, int[] inTypeAndInvId)
        {
            int type = inTypeAndInvId[0];
            return type >= 0 && type < TradeKinds.Length ? Hold(inAccount).Items.FirstOrDefault(i => i.InvId == inTypeAndInvId[1] && i.Kind == TradeKinds[type]) : null;
        }

        /// <summary>Counts (avatar, pet, den item, den audio), then per item def id, inv id and (but audio) four colours.</summary>
        static List<string> TradeItems(List<KeyValuePair<int, Item>> inItems)
        {
            var r = TradeGroups.Select(g => inItems.Count(i => i.Key == g).ToString()).ToList();
            foreach (var i in inItems)
            {
                r.AddRange(new[] { i.Value.DefId, i.Value.InvId.ToString() });
                if (i.Key != TRADE_AUDIO) r.AddRange(new[] { "-1", "-1", "-1", "-1" });
            }
            return r;
        }

        Trade TradeOf(Account inAccount)
        {
            return _trades.FirstOrDefault(t => t.From == inAccount || t.To == inAccount);
        }

        void EndTrade(Trade inTrade, Account inTell, int inFailure)
        {
            _trades.Remove(inTrade);
            Session to = inTell != null ? Online(inTell) : null;
            if (to != null && inFailure > 0) to.Send(Answer("trf", inFailure.ToString()));
        }

        /// <summary>Moves the item to the receiver under a new inv id; the "tc" record the receiver gets.</summary>
        string[] Move(Account inFrom, Account inTo, int[] inTypeAndInvId)
        {
            Item item = HeldForTrade(inFrom, inTypeAndInvId);
            Hold(inFrom).Items.Remove(item);
            item.InvId = inTo.NextInvId++;
            Hold(inTo).Items.Add(item);
            var r = new List<string> { inTypeAndInvId[0].ToString(), item.DefId, item.InvId.ToString() };
            if (inTypeAndInvId[0] != TRADE_AUDIO) r.AddRange(new[] { "-1", "-1", "-1", "-1" });
            return r.ToArray();
        }

        string PackName(string inName)
        {
            string name = (inName ?? string.Empty).Trim();
            return name.Length == 0 ? PACK_INVALID : _packs.Any(k => string.Equals(k.Name, name, StringComparison.OrdinalIgnoreCase)) ? PACK_NAME_TAKEN : PACK_SUCCESS;
        }

        string PackCrest(string[] inCrest)
        {
            return inCrest.Length < 9 || inCrest.Any(string.IsNullOrEmpty) ? PACK_INVALID : _packs.Any(k => k.Crest.SequenceEqual(inCrest)) ? PACK_CREST_TAKEN : PACK_SUCCESS;
        }

        /// <summary>Name, name status, uuid, pack id, role, online, last online, level.</summary>
        string[] PackMember(Pack inPack, string inName)
        {
            Account m = GetAccount(inName);
            return new[] { m.Name, NameStatus(m), "uuid-" + m.DbId, inPack.Id.ToString(), inPack.Members[inName].ToString(), Online(m) != null ? "1" : "0", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(), "1" };
        }

        /// <summary>Id, allegiance, locked, owner, owner's name status, language, name, moderated, members, created, the 9 crest fields.</summary>
        string[] PackRecord(Pack inPack)
        {
            var r = new List<string> { inPack.Id.ToString(), inPack.Alpha, inPack.Locked ? "1" : "0", inPack.Owner.Name, NameStatus(inPack.Owner), "0", inPack.Name, "0", inPack.Members.Count.ToString(), inPack.Created.ToString() };
            r.AddRange(inPack.Crest);
            return r.ToArray();
        }

        /// <summary>Gifts ("gc", "gr"), trade ("ts", "tl", "tr", "tra", "trr", "trc") and packs ("#pcn", "#pcv", "#pc", "#ps", "#pj", then HandlePacks); false for another command.</summary>
        bool HandleGiftsAndTrade(Session s, string inCmd, string[] p)
        {
            Account a = s.Account;
            switch (inCmd)
            {
                case "gc":
                {
                    KeyValuePair<int, string> gift;
                    string code = P(p, 0);
                    string response = !_giftCodes.TryGetValue(code, out gift) ? "500" : a.IsGuest ? "405" : !_codesUsed.Add(a.Name + "\n" + code) ? "422" : "200";
                    if (response == "200") AddGift(a, gift.Key, gift.Value, GIFT_FROM_REDEMPTION);
                    s.Send(Answer("gc", response == "200" ? "1" : "0", response, response == "200" ? "1" : "0"));
                    return true;
                }
                case "gr":
                {
                    // gift id, accept: the gift becomes an item of the holdings, or is recycled
                    Gift gift = Gifts(a).FirstOrDefault(g => g.Id.ToString() == P(p, 0));
                    if (gift == null) return true;
                    Gifts(a).Remove(gift);
                    // declined: its recycle value in gems, then the gifts left, as the list the program replaces its own with
                    if (P(p, 1) != "1")
                    {
                        a.Gems += Int(Row(KindCharts[GiftKinds[gift.Type]], gift.DefId), "RecycleValue");
                        s.Send(Answer("cu", "0", a.Gems.ToString()));
                        s.Send(Answer("gl", GiftList(Gifts(a))));
                        return true;
                    }
                    var item = new Item { InvId = a.NextInvId++, Kind = GiftKinds[gift.Type], DefId = gift.DefId };
                    Hold(a).Items.Add(item);
                    s.Send(Answer("gr", gift.Id.ToString(), item.InvId.ToString()));
                    return true;
                }
                case "gd":
                {
                    // today's row of the daily gift chart, once: its user var bit marks it taken
                    Dictionary<string, string> today = DailyGiftToday();
                    string userVar = today != null ? P(today, "UserVar") : string.Empty;
                    int bit = today != null ? ParseInt(P(today, "UserVarBit")) : 0, flags;
                    a.UserVars.TryGetValue(userVar, out flags);
                    if (today == null || (flags & (1 << bit)) != 0) { s.Send(Answer("gd", "0")); return true; }
                    a.UserVars[userVar] = flags | (1 << bit);
                    s.Send(Answer("zs", userVar, a.UserVars[userVar].ToString()));
                    int gems = ParseInt(P(today, "Gems")), sapphires = ParseInt(P(today, "Sapphires"));
                    if (gems > 0) { a.Gems += gems; s.Send(Answer("cu", "0", a.Gems.ToString())); }
                    if (sapphires > 0) { a.Sapphires += sapphires; s.Send(Answer("cu", "1", a.Sapphires.ToString())); }
                    Gift item = null;
                    foreach (var kind in new[] { new KeyValuePair<string, int>("AvatarAccessory", 2), new KeyValuePair<string, int>("DenAccessory", 0) })
                        if (ParseInt(P(today, kind.Key)) > 0) item = AddGift(a, kind.Value, P(today, kind.Key), GIFT_FROM_DAILY_GIFT);
                    s.Send(Answer("gd", "1", item != null ? item.Id.ToString() : "-1"));
                    return true;
                }
                case "ts":
                {
                    // count and (type, inv id) pairs to take off the list, then those to put on
                    TradeList(a);
                    List<int[]> listed = _tradeable[a.Name];
                    int removeCount = ParseInt(P(p, 0)), i = 1;
                    for (int n = 0; n < removeCount; n++, i += 2) listed.RemoveAll(t => t[0] == ParseInt(P(p, i)) && t[1] == ParseInt(P(p, i + 1)));
                    int addCount = ParseInt(P(p, i++));
                    for (int n = 0; n < addCount; n++, i += 2)
                    {
                        int[] t = { ParseInt(P(p, i)), ParseInt(P(p, i + 1)) };
                        if (HeldForTrade(a, t) != null && !listed.Any(x => x[0] == t[0] && x[1] == t[1])) listed.Add(t);
                    }
                    return true;
                }
                case "tl":
                {
                    Account owner = GetAccount(P(p, 0));
                    if (owner == null) return true;
                    var r = new List<string> { owner.Name };
                    r.AddRange(TradeItems(TradeList(owner)));
                    s.Send(Answer("tl", r.ToArray()));
                    return true;
                }
                case "tr":
                {
                    // owner, wanted type, wanted index in the owner's list, counts (clothing, pet, den item, den audio), the offered ids
                    Account owner = GetAccount(P(p, 0));
                    Session at = owner != null && owner != a ? Online(owner) : null;
                    if (at == null) { s.Send(Answer("trf", TRADE_NOT_AVAILABLE.ToString())); return true; }
                    if (TradeOf(a) != null || TradeOf(owner) != null) { s.Send(Answer("trf", TRADE_BUSY.ToString())); return true; }
                    var list = TradeList(owner);
                    int want = ParseInt(P(p, 2));
                    var offered = new List<int[]>();
                    int i = 7;
                    for (int g = 0; g < 4; g++)
                        for (int n = ParseInt(P(p, 3 + g)); n > 0; n--) offered.Add(new[] { TradeGroups[g], ParseInt(P(p, i++)) });
                    if (want < 0 || want >= list.Count || list[want].Key.ToString() != P(p, 1) || offered.Any(o => HeldForTrade(a, o) == null))
                    {
                        s.Send(Answer("trf", TRADE_NOT_AVAILABLE.ToString()));
                        return true;
                    }
                    var trade = new Trade { From = a, To = owner, Wanted = new[] { list[want].Key, list[want].Value.InvId }, Offered = offered };
                    _trades.Add(trade);
                    var r = new List<string> { a.Name, NameStatus(a), trade.Wanted[0].ToString(), trade.Wanted[1].ToString() };
                    r.AddRange(TradeItems(offered.Select(o => new KeyValuePair<int, Item>(o[0], HeldForTrade(a, o))).OrderBy(o => Array.IndexOf(TradeGroups, o.Key)).ToList()));
                    at.Send(Answer("tr", r.ToArray()));
                    return true;
                }
                case "tra":
                {
                    // the owner's yes goes to the asker, whose own yes then moves the items
                    Trade asked = _trades.FirstOrDefault(t => t.To == a && !t.Accepted);
                    if (asked != null)
                    {
                        Session asker = Online(asked.From);
                        if (asker == null) { EndTrade(asked, null, 0); s.Send(Answer("trf", TRADE_NOT_AVAILABLE.ToString())); return true; }
                        asked.Accepted = true;
                        asker.Send(Answer("tra"));
                        return true;
                    }
                    Trade trade = _trades.FirstOrDefault(t => t.From == a && t.Accepted);
                    if (trade == null) return true;
                    Account owner = trade.To;
                    if (HeldForTrade(owner, trade.Wanted) == null || trade.Offered.Any(o => HeldForTrade(a, o) == null))
                    {
                        EndTrade(trade, owner, TRADE_NOT_AVAILABLE);
                        s.Send(Answer("trf", TRADE_NOT_AVAILABLE.ToString()));
                        return true;
                    }
                    _trades.Remove(trade);
                    // "tc": what each gave (type, old inv id), then what each got
                    var ownerGot = trade.Offered.Select(o => Move(a, owner, o)).ToList();
                    var askerGot = Move(owner, a, trade.Wanted);
                    var ownerDone = new List<string> { "1", trade.Wanted[0].ToString(), trade.Wanted[1].ToString(), ownerGot.Count.ToString() };
                    ownerDone.AddRange(ownerGot.SelectMany(x => x));
                    Session at = Online(owner);
                    if (at != null) at.Send(Answer("tc", ownerDone.ToArray()));
                    var askerDone = new List<string> { trade.Offered.Count.ToString() };
                    askerDone.AddRange(trade.Offered.SelectMany(o => new[] { o[0].ToString(), o[1].ToString() }));
                    askerDone.Add("1");
                    askerDone.AddRange(askerGot);
                    s.Send(Answer("tc", askerDone.ToArray()));
                    return true;
                }
                case "trr":
                {
                    Trade trade = _trades.FirstOrDefault(t => t.To == a);
                    if (trade != null) EndTrade(trade, trade.From, TRADE_REJECTED);
                    return true;
                }
                case "trc":
                {
                    Trade trade = _trades.FirstOrDefault(t => t.From == a);
                    if (trade != null) EndTrade(trade, trade.To, TRADE_CANCELED);
                    return true;
                }
                case "#pcn":
                    s.Send(Answer("#pcn", PackName(P(p, 0))));
                    return true;
                case "#pcv":
                    s.Send(Answer("#pcv", PackCrest(p.Take(9).ToArray())));
                    return true;
                case "#pc":
                {
                    // allegiance, name, locked, the 9 crest fields
                    string[] crest = p.Skip(3).Take(9).ToArray();
                    string response = _packs.Any(k => k.Members.ContainsKey(a.Name)) ? PACK_ERROR : PackName(P(p, 1)) != PACK_SUCCESS ? PackName(P(p, 1)) : PackCrest(crest);
                    if (response != PACK_SUCCESS) { s.Send(Answer("#pc", "0", response)); return true; }
                    var pack = new Pack { Id = _nextPackId++, Alpha = P(p, 0), Name = P(p, 1).Trim(), Locked = P(p, 2) == "1", Owner = a, Crest = crest, Created = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
                    pack.Members[a.Name] = 2;
                    _packs.Add(pack);
                    s.Send(Answer("#pc", new[] { "1" }.Concat(PackMember(pack, a.Name)).Concat(PackRecord(pack)).ToArray()));
                    // a new member's hideout chest and gem tree
                    s.Send(Loot(a));
                    return true;
                }
                case "#ps":
                {
                    // allegiance (-1 any), part of the name, show locked packs
                    var found = _packs.Where(k => (P(p, 0) == "-1" || k.Alpha == P(p, 0)) && k.Name.IndexOf(P(p, 1), StringComparison.OrdinalIgnoreCase) >= 0 && (!k.Locked || P(p, 2) == "1")).ToList();
                    s.Send(Answer("#ps", new[] { found.Count.ToString() }.Concat(found.SelectMany(PackRecord)).ToArray()));
                    return true;
                }
                case "#pj":
                {
                    // the pack's other members online get the new member without the pack
                    Pack pack = _packs.FirstOrDefault(k => k.Id.ToString() == P(p, 0));
                    if (pack == null || pack.Locked || _packs.Any(k => k.Members.ContainsKey(a.Name))) { s.Send(Answer("#pj", "0")); return true; }
                    JoinPack(s, pack);
                    return true;
                }
            }
            return HandlePacks(s, inCmd, p);
        }

        /// <summary>The moderators' tool: an announcement to every player in the game zone ("ua": localization def id|parameter).</summary>
        public void Announce(string inLocDefId, string inParam = null)
        {
            lock (_lock)
                foreach (Session s in _sessions.Where(x => x.Open && x.Account != null && x.Zone != ACCOUNT_ZONE))
                    s.Send("X", "ua", inParam != null ? inLocDefId + "|" + inParam : inLocDefId);
        }

        /// <summary>
        /// The moderators' tool: a discipline for the online player ("fd": "fc" chat, "fg" trade and
        /// gifts, "fb" suspension; on or lifted, seconds left, DisciplineReason value, the account's
        /// interaction bits, none kept here).
        /// </summary>
        public void Discipline(string inName, string inType, bool inOn, int inExpiresInSeconds, int inReason)
        {
            lock (_lock)
            {
                Account a = GetAccount(inName);
                Session s = a != null ? Online(a) : null;
                if (s != null) s.Send(Answer("fd", inType, inOn ? "1" : "0", inExpiresInSeconds.ToString(), inReason.ToString(), "0"));
            }
        }

        /// <summary>The moderators' tool: what the account may say (AccountChatType: 0 nothing, 1 bubbles, 2 typed), from its next login.</summary>
        public void SetChatType(string inName, int inChatType)
        {
            lock (_lock)
            {
                Account a = GetAccount(inName);
                if (a != null) a.ChatType = inChatType;
            }
        }

        /// <summary>The moderators' tool: a chat warning for the online player ("fw": player's user id, ChatSeverity, risk, ChatTag values).</summary>
        public void Warn(string inName, int inSeverity, int inRisk, int inTag)
        {
            lock (_lock)
            {
                Account a = GetAccount(inName);
                Session s = a != null ? Online(a) : null;
                if (s != null) s.Send(Answer("fw", s.SfsId.ToString(), inSeverity.ToString(), inRisk.ToString(), inTag.ToString()));
            }
        }

        /// <summary>
        /// The first row of DailyGiftChartData.csv current today (from DateAdd through DateRemove's
        /// day; an empty date leaves that side open), or null.
        /// </summary>
        Dictionary<string, string> DailyGiftToday()
        {
            if (_chartsFolder == null) return null;
            long now = DateTime.UtcNow.Ticks;
            const DateTimeStyles utc = DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal;
            foreach (var row in ReadCsv(Path.Combine(_chartsFolder, "DailyGiftChartData.csv")))
            {
                DateTime add, remove;
                bool hasAdd = DateTime.TryParse(P(row, "DateAdd"), CultureInfo.InvariantCulture, utc, out add);
                bool hasRemove = DateTime.TryParse(P(row, "DateRemove"), CultureInfo.InvariantCulture, utc, out remove);
                if ((!hasAdd || now >= add.Ticks) && (!hasRemove || now < remove.Ticks + TimeSpan.TicksPerDay)) return row;
            }
            return null;
        }

        static string P(Dictionary<string, string> inRow, string inColumn)
        {
            string v;
            return inRow.TryGetValue(inColumn, out v) ? v : string.Empty;
        }

        /// <summary>At login: the gifts still waiting ("gl"); at the end of a session: its open trade ends.</summary>
        void GiftsAtLogin(Session s)
        {
            if (Gifts(s.Account).Count > 0) s.Send(Answer("gl", GiftList(Gifts(s.Account))));
        }

        void TradeAtSessionEnd(Session s)
        {
            Trade trade = TradeOf(s.Account);
            if (trade != null) EndTrade(trade, trade.From == s.Account ? trade.To : trade.From, TRADE_CANCELED);
        }
    }
}
