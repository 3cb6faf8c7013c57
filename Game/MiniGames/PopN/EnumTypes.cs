/*
 * Balloon colours and roles, random balloon categories, and who popped a balloon.
 */
using JetBrains.Annotations;

namespace MiniGames.PopN
{
	public enum BalloonType {
        Yellow  = 0,
        Purple  = 1,
        Negative  = 2,
        Positive  = 3
    }
    public enum BalloonRandomType{
        Good = 0,
        Bad = 1,
        Bonus = 2
    }
    public enum PoppedType{
        LocalPlayer = 0,
        NetworkedPlayer = 1,
        RemoveIt = 2,
        /// <summary>
        /// Alias of LocalPlayer, so both names share the value 0.
        /// </summary>
        Player = LocalPlayer
    }
}
