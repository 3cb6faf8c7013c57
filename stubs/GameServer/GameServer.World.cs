// Stand-in for the game's server (see GameServer.cs): the world answers. The avatar customiser's
// changes (az) keep each avatar's look beside the account, which the avatar replies (ac, ad, ag) then
// carry; the room hears the new look of the avatar in use as its avatar data (ad).
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        readonly Dictionary<Avatar, string[]> _looks = new Dictionary<Avatar, string[]>();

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

        partial void HandleWorld(Session s, string inCmd, string[] p, ref bool ioHandled)
        {
            Account a = s.Account;
            if (ioHandled || a == null || inCmd != "az") return;
            ioHandled = true;
            // new avatar inv id, new pet inv id, the avatars (inv id, clothing on, clothing off, "0" or
            // the 7 look fields), then the pets
            int i = 2, count;
            int.TryParse(P(p, i++), out count);
            for (int n = 0; n < count; n++)
            {
                Avatar av = a.Avatars.FirstOrDefault(x => x.InvId.ToString() == P(p, i));
                i++;
                for (int list = 0; list < 2; list++)
                {
                    int ids;
                    int.TryParse(P(p, i++), out ids);
                    i += ids;
                }
                if (P(p, i) == "0") { i++; continue; }
                if (av != null) _looks[av] = p.Skip(i).Take(7).ToArray();
                i += 7;
            }
            Avatar current = a.Avatars.FirstOrDefault(x => x.InvId.ToString() == P(p, 0));
            if (current != null && current != a.Avatars[0])
            {
                a.Avatars.Remove(current);
                a.Avatars.Insert(0, current);
                s.Send(Answer("as", "1", s.SfsId.ToString(), current.InvId.ToString()));
            }
            if (a.Avatars.Count > 0)
            {
                string[] data = AvatarData(a, a.Avatars[0]);
                foreach (var o in Others(s)) o.Send(data);
            }
        }
    }
}
