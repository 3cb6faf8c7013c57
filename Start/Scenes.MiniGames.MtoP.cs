using System;
using System.Collections.Generic;
using MiniGames;
using MiniGames.MadLibs;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The scenes of the minigames M–P (MadLibs, Marbles, Match3, MatchingCube, MazeRunner and the
	/// PVP games Checkers, HotAirBalloon, Stack and WoodChop): each game's own objects under its
	/// level root, as the scene files would hold them (blank art; the objects the code reads, casts
	/// at, finds by name or instantiates).
	/// </summary>
	public static partial class Scenes
	{
		static partial void AddMiniGameScenesMtoP(Dictionary<string, Action<GameObject, Component>> ioScenes)
		{
			ioScenes.Add("MG_MadLibs", (root, manager) => FillMadLibs(root, (MadLibsGameManager)manager));
		}

		#region MadLibs

		/// <summary>
		/// MadLibs: the round's server in the scene (MadLibsFakeServer, stories and words from the
		/// charts), the floor's four quadrants around the origin that the avatar stands in, a word
		/// sign with its geyser in each (choice 0 front left, 1 front right, 2 back left, 3 back right).
		/// </summary>
		private static void FillMadLibs(GameObject inRoot, MadLibsGameManager inGame)
		{
			FillScene(inGame, inRoot);
			for (int i = 0; i < 4; i++)
			{
				MadLibsWordSign sign = NewChild<MadLibsWordSign>(inRoot, "Sign" + i);
				sign.transform.localPosition = new Vector3(i % 2 == 0 ? -3f : 3f, 0f, i < 2 ? 3f : -3f);
				MadLibsGeyser geyser = NewChild<MadLibsGeyser>(sign.gameObject, "Geyser");
				SetField(geyser, "_animator", geyser.gameObject.AddComponent<Animator>());
				SetField(geyser, "_flipFX", NewChild(geyser.gameObject, "FlipFX"));
				SetField(geyser, "_geyser", NewChild(geyser.gameObject, "Water"));
				SetField(sign, "_wordOptionIndex", i);
				SetField(sign, "_wordLabel", NewChild<UILabel>(sign.gameObject, "Word"));
				SetField(sign, "_geyser", geyser);
			}
		}

		#endregion
	}
}
