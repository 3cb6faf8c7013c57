// Stand-in for the game's server, screens part: the XP ("#pp", pack points) an action earns, as
// the program's offline server gives it (FakeServerManager.Screens.cs). The XP of an action is the
// PackPointsChartData row named after the request that earned it; each level takes
// GlobalChartData's PointsPerLevel (45701) more points. The totals live in memory with the accounts.
// The daily spin ("gs") as the offline server answers it, and a language change ("fl") answered
// with the language asked for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        const string POINTS_PER_LEVEL_ID = "45701";
        readonly Dictionary<Account, int> _xp = new Dictionary<Account, int>();

        /// <summary>
        /// Adds the action's XP to the account and pushes "#pp" level, total, points toward the
        /// next level, points a level takes, then the one earned row and its XP.
        /// </summary>
        void AwardPoints(Session s, Account a, string inAction)
        {
            if (_chartsFolder == null) return;
            var row = ReadCsv(Path.Combine(_chartsFolder, "PackPointsChartData.csv")).FirstOrDefault(r => r["Name"] == inAction);
            var level = ReadCsv(Path.Combine(_chartsFolder, "GlobalChartData.csv")).FirstOrDefault(r => r["DefID"] == POINTS_PER_LEVEL_ID);
            int xp, perLevel;
            if (row == null || level == null || !row.ContainsKey("UserXP") || !int.TryParse(row["UserXP"], out xp) || xp <= 0
                || !level.ContainsKey("Int") || !int.TryParse(level["Int"], out perLevel) || perLevel <= 0) return;
            int total;
            _xp.TryGetValue(a, out total);
            total += xp;
            _xp[a] = total;
            s.Send(Answer("#pp", (total / perLevel).ToString(), total.ToString(), (total % perLevel).ToString(), perLevel.ToString(),
                "1", row["DefID"], xp.ToString()));
        }

        partial void HandleScreens(Session s, string inCmd, string[] p, ref bool ioHandled)
        {
            if (ioHandled || s.Account == null) return;
            Account a = s.Account;
            switch (inCmd)
            {
                case "gs":
                    ioHandled = true;
                    DailySpin(s, a);
                    return;
                case "fl":
                {
                    // the language id the player asked for
                    ioHandled = true;
                    int language;
                    if (p.Length > 0 && int.TryParse(p[0], out language)) s.Send(Answer("fl", language.ToString()));
                    return;
                }
            }
        }

        /// <summary>
        /// "gs": one spin a day; the prize is a random gem chest of PrizeChestChartData, its gems times
        /// the day streak (user var 21674: the spin's day, the streak in the top byte).
        /// </summary>
        void DailySpin(Session s, Account a)
        {
            const string SPIN_VAR = "21674";
            int today = (int)(DateTime.UtcNow - new DateTime(2015, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalDays;
            var chests = _chartsFolder == null ? new List<Dictionary<string, string>>()
                : ReadCsv(Path.Combine(_chartsFolder, "PrizeChestChartData.csv")).Where(r => r["ChestType"] == CHEST_TYPE_GEMS.ToString()).ToList();
            int last;
            a.UserVars.TryGetValue(SPIN_VAR, out last);
            int gap = today - (last & 0xFFFFFF), gems;
            if (chests.Count == 0 || gap <= 0) { s.Send(Answer("gs", "0")); return; }
            var chest = chests[_random.Next(chests.Count)];
            int streak = gap > 1 ? 1 : Math.Min((last >> 24 & 255) + 1, 3);
            int.TryParse(chest["Gems"], out gems);
            a.UserVars[SPIN_VAR] = today | streak << 24;
            a.Gems += gems * streak;
            s.Send(Answer("gs", "1", chest["DefID"], CHEST_TYPE_GEMS.ToString(), (gems * streak).ToString()));
            s.Send(Answer("cu", "0", a.Gems.ToString()));
            s.Send(Answer("zs", SPIN_VAR, a.UserVars[SPIN_VAR].ToString()));
        }
    }
}
