using System;
using System.Collections.Generic;
using System.Linq;
using MiniGames;
using MiniGames.ArtStudio;
using MiniGames.CarnivalDarts;
using MiniGames.ClawMachine;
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

	}
}
