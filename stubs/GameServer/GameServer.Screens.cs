// Stand-in for the game's server, screens part: the XP ("#pp", pack points) an action earns, as
// the program's offline server gives it (FakeServerManager.Screens.cs). The XP of an action is the
// PackPointsChartData row named after the request that earned it; each level takes
// GlobalChartData's PointsPerLevel (45701) more points. The totals live in memory with the accounts.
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
    }
}
