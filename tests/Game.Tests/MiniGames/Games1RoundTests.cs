using System;
using System.Collections.Generic;
using System.Linq;
using MiniGames;
using MiniGames.ArtStudio;
using MiniGames.CarnivalDarts;
using MiniGames.ClawMachine;
using MiniGames.HorseRacePVP;
using MiniGames.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rounds of the single-player scoring games and the server-run games A–L that had none,
	/// launched the way the program launches them (SharedUtils.LoadMiniGame), with the objects
	/// of the game's scene filled the way the scene wires them.
	/// </summary>
	public class Games1RoundTests : MiniGameTestBase
	{
		private T Launch<T>(string inMiniGameID, Action<T> inSceneObjects = null, bool inPVP = false) where T : MiniGameBase
		{
			return NewGame<T>(inMiniGameID, g =>
			{
				if (inSceneObjects != null)
					inSceneObjects(g);
				Games3Scene.Fill(g, new Dictionary<Type, object> { { typeof(T), g } }, 4);
			}, inPVP, inLaunch: true);
		}

		#region HorseRacePVP

		[Theory]
		[InlineData(0.05f, EWinCondition.TIE, 125)]
		[InlineData(0.5f, EWinCondition.FAILURE, 100)]
		[InlineData(-1f, EWinCondition.SUCCESS, 250)]
		public void HorseRacePVPFirstOverTheLineWinsAndWithinATenthItIsATie(float inOpponentAhead, EWinCondition inResult, int inGems)
		{
			HorseRacePVPGameManager game = Launch<HorseRacePVPGameManager>("90117", null, true);

			// The two racers on the track (the boosts not all used: no perfect-round bonus).
			HorseRacePVPPlayer me = Prefab("me").AddComponent<HorseRacePVPPlayer>();
			HorseRacePVPPlayer them = Prefab("them").AddComponent<HorseRacePVPPlayer>();
			me._boostsAvailable = 3;
			SetSceneField(game, "_player", me);
			SetSceneField(game, "_opponent", them);
			SetSceneField(game, "_state", HorseRacePVPGameManager.GameState.RACING);

			// The opponent crosses the line inOpponentAhead seconds before us (or not at all).
			if (inOpponentAhead >= 0f)
			{
				game.OnPlayerFinished(them);
				Player.RunSeconds(inOpponentAhead);
			}
			game.OnPlayerFinished(me);
			Player.RunSeconds(2f);

			Assert.Equal(inResult, game.winCondition);
			Assert.Equal(inGems, GemsEarned());
		}

		#endregion
	}
}
