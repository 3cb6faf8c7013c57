// Stand-in for the game's server (see GameServer.cs): the world answers. The avatar customiser's
// changes (az) keep each avatar's look beside the account, which the avatar replies (ac, ad, ag) then
// carry; the room hears the new look of the avatar in use as its avatar data (ad). Clothing the account
// holds (bought with "ib", GameServer.DenShop.cs) is worn or taken off (iu, az) and saved in outfits
// (ioa, ior); both are sent after the account's last avatar data (ii, iol).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        readonly Dictionary<Avatar, string[]> _looks = new Dictionary<Avatar, string[]>();
        readonly Dictionary<Account, List<string>> _outfits = new Dictionary<Account, List<string>>();

        List<string> Outfits(Account a)
        {
            List<string> outfits;
            if (!_outfits.TryGetValue(a, out outfits)) _outfits[a] = outfits = new List<string>();
            return outfits;
        }

        /// <summary>"ii": the account's clothing (def, inv id, its four colours, the avatars wearing it joined with '|'); "iol": the saved outfits, each a count and its ids.</summary>
        void PushClothing(Session s)
        {
            var items = Hold(s.Account).Items.Where(x => x.Kind == "clothing").ToList();
            var ii = new List<string> { items.Count.ToString() };
            foreach (Item item in items)
            {
                // its colours: the first colour set of the chart's ColorList ("-1" where it has none)
                var row = Row("AvatarAccessoryChartData", item.DefId);
                var colors = (row != null && row.ContainsKey("ColorList") ? row["ColorList"].Split('|')[0].Split(',') : new string[0]).Concat(Enumerable.Repeat("-1", 4)).Take(4);
                ii.AddRange(new[] { item.DefId, item.InvId.ToString() }.Concat(colors).Concat(new[] { string.Join("|", item.WornBy) }));
            }
            s.Send(Answer("ii", ii.ToArray()));
            List<string> outfits = Outfits(s.Account);
            var iol = new List<string> { outfits.Count.ToString() };
            foreach (string outfit in outfits)
            {
                string[] ids = outfit.Split(new[] { '%' }, StringSplitOptions.RemoveEmptyEntries);
                iol.Add(ids.Length.ToString());
                iol.AddRange(ids);
            }
            s.Send(Answer("iol", iol.ToArray()));
        }

        /// <summary>The account's clothing of these inv ids is worn by the avatar or taken off it.</summary>
        void Wear(Account a, IEnumerable<string> inIds, string inAvatarInvId, bool inWear)
        {
            foreach (Item item in Hold(a).Items.Where(x => x.Kind == "clothing" && inIds.Contains(x.InvId.ToString())))
            {
                item.WornBy.Remove(inAvatarInvId);
                if (inWear) item.WornBy.Add(inAvatarInvId);
            }
        }

        /// <summary>An avatar's look as the avatar replies send it: body colours, pattern colour, eye colour, pattern, eye, lashes.</summary>
        string[] Look(Avatar inAvatar)
        {
            string[] look;
            return _looks.TryGetValue(inAvatar, out look) ? look : new[] { "-1", "-1", "-1", "-1", "-1", "-1", "0" };
        }

        /// <summary>"ad": the account's avatar (def, inv id, name) and its look.</summary>
        string[] AvatarData(Account inWho, Avatar inAvatar)
        {
            return Answer("ad", new[] { inWho.Name, inWho.IsGuest ? "0" : "2", "0", inAvatar.DefId, inAvatar.InvId.ToString(), inAvatar.Name }.Concat(Look(inAvatar)).ToArray());
        }

        /// <summary>The avatar becomes the one in use (the first), answered as a switch ("as").</summary>
        void SwitchAvatar(Session s, Account a, Avatar inAvatar)
        {
            a.Avatars.Remove(inAvatar);
            a.Avatars.Insert(0, inAvatar);
            s.Send(Answer("as", "1", s.SfsId.ToString(), inAvatar.InvId.ToString()));
        }

        partial void HandleWorld(Session s, string inCmd, string[] p, ref bool ioHandled)
        {
            Account a = s.Account;
            if (ioHandled || a == null) return;
            ioHandled = true;
            switch (inCmd)
            {
                case "iu":
                {
                    // counts on and off, then the ids: the avatar in use wears or takes off the clothing
                    int on, off;
                    if (a.Avatars.Count == 0 || !int.TryParse(P(p, 0), out on) || !int.TryParse(P(p, 1), out off)) { s.Send(Answer("iu", "0")); return; }
                    string avatar = a.Avatars[0].InvId.ToString();
                    Wear(a, p.Skip(2).Take(on).ToArray(), avatar, true);
                    Wear(a, p.Skip(2 + on).Take(off).ToArray(), avatar, false);
                    s.Send(Answer("iu", "1"));
                    s.Send(Answer("ilc", new[] { avatar, a.Name }.Concat(p).ToArray()));
                    return;
                }
                case "ioa":
                    // the outfit's clothing inv ids joined with '%'
                    Outfits(a).Add(P(p, 0));
                    return;
                case "ior":
                {
                    int index;
                    if (int.TryParse(P(p, 0), out index) && index >= 0 && index < Outfits(a).Count) Outfits(a).RemoveAt(index);
                    return;
                }
                case "az":
                    break;
                default:
                    ioHandled = false;
                    return;
            }
            // new avatar inv id, new pet inv id, the avatars (inv id, clothing on, clothing off, "0" or
            // the 7 look fields), then the pets
            int i = 2, count;
            int.TryParse(P(p, i++), out count);
            for (int n = 0; n < count; n++)
            {
                string invId = P(p, i++);
                Avatar av = a.Avatars.FirstOrDefault(x => x.InvId.ToString() == invId);
                for (int list = 0; list < 2; list++)
                {
                    int ids;
                    int.TryParse(P(p, i++), out ids);
                    Wear(a, p.Skip(i).Take(ids).ToArray(), invId, list == 0);
                    i += ids;
                }
                if (P(p, i) == "0") { i++; continue; }
                if (av != null) _looks[av] = p.Skip(i).Take(7).ToArray();
                i += 7;
            }
            CustomizePets(s, p, i);
            Avatar current = a.Avatars.FirstOrDefault(x => x.InvId.ToString() == P(p, 0));
            if (current != null && current != a.Avatars[0]) SwitchAvatar(s, a, current);
            if (a.Avatars.Count > 0)
            {
                string[] data = AvatarData(a, a.Avatars[0]);
                foreach (var o in Others(s)) o.Send(data);
            }
        }
    }
}
