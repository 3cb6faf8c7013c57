// Stand-in for the game's server (PVP part, the games FallingPhantoms to LongShot), not the server
// itself. HorseRacePVP (90117): its start ("ms" game) names the inviter, the seed both clients build the
// same course from, then each player's name and "-1" (the default horse), the inviter first; the rest
// ("stageSelect", "ready" from both answered with "start", "position", "jump", "boost", "emote", "mr")
// is the plain relay's (GameServer.MiniGames.Pvp.cs).
namespace GameServerStandIn
{
    public partial class GameServer
    {
        const string HORSE_RACE_PVP_GAME_ID = "90117";

        partial void PvpStartFtoL(PvpGame inGame, ref string[] ioStart)
        {
            if (inGame.GameId == HORSE_RACE_PVP_GAME_ID)
            {
                ioStart = new[] { inGame.GameId, inGame.Inviter.Account.Name, _random.Next(1, 100000).ToString(), inGame.Inviter.Account.Name, "-1", inGame.Invitee.Account.Name, "-1" };
            }
        }
    }
}
