/*
 * Two environment settings, Day and Night, for this mini-game.
 */
namespace MiniGames.PhantomBlast 
{
    public enum EnvironmentType
    {
        Day,
        Night
    }
}
