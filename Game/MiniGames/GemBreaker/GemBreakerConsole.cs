/*
 * Caches the gem breaker game instance on start so HandleClearRewardTracking can clear that game's
 * reward tracking.
 */
using UnityEngine;

namespace MiniGames.GemBreaker
{
	public class GemBreakerConsole:MiniGameConsole
	{
		private GemBreakerGame _game;

		public override void Start()
		{
			base.Start();

			_game = MiniGameBase<GemBreakerGame, GemBreakerData>.instance;
		}
			
		string HandleClearRewardTracking()
		{
			_game.ClearRewardTracking();

			return null;
		}
	}
}
