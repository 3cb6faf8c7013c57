using UnityEngine;

namespace MiniGames.GemBreaker
{
	/// <summary>
	/// Blue is 0, so an unset gem reads as Blue.
	/// </summary>
	public enum GemColors
	{
		Blue,
		Red,
		Green,
		Clear,
		Yellow,
		Purple,
		Rainbow,
		Rock,
		Phantom,
		Bomb,
		RandomColor,	//Color of regular gem to be chosen from remaining amounts.
		RandomPowerUp,	//Powerup to be chosen from list of which hasn't been thrown before.
		Empty,			//No gem (to replace with particle effect.)
	}
}
