using System;
using System.Collections.Generic;
using System.Linq;
using MiniGames;
using MiniGames.BestDressed;
using Game.Tests.Screens;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// A round of the best dressed contest, run by the server: the player is seated with the
	/// server's AI players, dresses up, votes, and is paid by the rank of the votes the server
	/// counted.
	/// </summary>
	public class Games1BestDressedTests : IDisposable
	{
		/// <summary>A results row: its status sprite, then the player's and the others' layouts of labels.</summary>
		private static void ResultRow(GameObject inRow)
		{
			ScreenWorld.Child(inRow, "status").AddComponent<UISprite>();
			ScreenWorld.Child(inRow, "bg");
			foreach (string layout in new[] { "notYou", "you" })
			{
				GameObject group = ScreenWorld.Child(inRow, layout);
				for (int i = 0; i < 3; i++)
				{
					GameObject type = ScreenWorld.Child(group, layout + i);
					for (int j = 0; j < 4; j++)
						ScreenWorld.Child(type, "label" + j).AddComponent<UILabel>();
				}
			}
		}

		public void Dispose()
		{
			ScreenWorld.Leave();
		}

		/// <summary>The contest's level: its root holds the game and the objects of its scene the round touches.</summary>
		private static BestDressedGameManager Scene(string inScene)
		{
			GameObject root = new GameObject(inScene);
			root.SetActive(false);
			root.AddComponent<LevelBase>();
			BestDressedGameManager g = root.AddComponent<BestDressedGameManager>();
			g.miniGameID = "90102";

			// The game's sounds and music.
			BestDressedAudio audio = new GameObject("audio").AddComponent<BestDressedAudio>();
			audio.bestDressedMusic = new CoreAudioClip();
			audio.muffledMusic = new CoreAudioClip();
			audio.newThemeMusic = new CoreAudioClip();
			foreach (System.Reflection.FieldInfo f in typeof(BestDressedAudio).GetFields().Where(f => f.FieldType == typeof(CoreAudioSource)))
				f.SetValue(audio, new GameObject(f.Name, typeof(AudioSource)).AddComponent<CoreAudioSource>());

			// The trophies: a cup with its light (the third part) and the light's glow.
			GameObject[] trophies = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				trophies[i] = new GameObject("trophy" + i);
				trophies[i].SetActive(false);
				ScreenWorld.Child(trophies[i], "cup");
				ScreenWorld.Child(trophies[i], "base");
				ScreenWorld.Child(ScreenWorld.Child(trophies[i], "light"), "glow");
			}
			g.trophy1st = trophies[0];
			g.trophy2nd = trophies[1];
			g.trophy3rd = trophies[2];

			// The stage: ten seats, the lights over them, the results rows.
			g._avatarPositions = new GameObject("positions");
			for (int i = 1; i <= 10; i++)
				ScreenWorld.Child(g._avatarPositions, "Avatar_Pos_" + (i == 10 ? "10" : "0" + i));
			foreach (string stage in new[] { "arches", "ground" })
			{
				MeshRenderer r = new GameObject(stage).AddComponent<MeshRenderer>();
				r.material = new Material(Shader.Find("Unlit/Texture"));
				if (stage == "arches") g.arches = r.gameObject; else g.ground = r.gameObject;
			}
			GameObject ui = new GameObject("ui");
			ui.SetActive(false);
			g.uiManager = ui.AddComponent<BestDressedUIManager>();
			Games3Scene.Fill(g.uiManager, new Dictionary<Type, object> { { typeof(BestDressedGameManager), g } }, 2);
			ScreenWorld.Child(ui, "panel");
			for (int i = 0; i < 10; i++)
			{
				GameObject light = ScreenWorld.Child(g.uiManager.lights, "light" + i);
				light.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Texture"));
				light.AddComponent<UVScroll>();
			}
			for (int i = 0; i < 4; i++)
				ScreenWorld.Child(g.uiManager.grp_emoticonButtons, "emote" + i).AddComponent<UIButton>();
			ScreenWorld.Child(g.uiManager.grp_practicePop, "window");
			// An emote bubble over each seat, with its four emotes.
			for (int i = 0; i < 10; i++)
			{
				GameObject bubble = ScreenWorld.Child(g.uiManager.grp_EmoteBubbles, "bubble" + i);
				for (int j = 0; j < 5; j++)
					ScreenWorld.Child(bubble, "emote" + j);
				bubble.AddComponent<BestDressedEmote>();
			}
			foreach (System.Reflection.FieldInfo f in typeof(BestDressedUIManager).GetFields().Where(f => f.Name.StartsWith("grp_results_") && f.Name.Length == "grp_results_01".Length))
				ResultRow((GameObject)f.GetValue(g.uiManager));
			ui.SetActive(true);
			Games3Scene.Fill(g, new Dictionary<Type, object> { { typeof(BestDressedGameManager), g } }, 2);
			// The customiser is a window the game opens, not part of the scene.
			UnityEngine.Object.Destroy(g.avatarCustomizer.gameObject);
			g.avatarCustomizer = null;
			root.SetActive(true);
			return g;
		}

		[Fact]
		public void BestDressedServerCountsTheVotesAndThePlayerIsPaidByTheRankOfTheirVotes()
		{
			// The program as the start runs it (its windows and the avatar viewer), in the hub.
			ScreenWorld.Boot();
			if (KeyboardManager.instance == null)
				new GameObject("KeyboardManager").AddComponent<KeyboardManager>();
			// The clothing the player has (the login's clothing list; the charts hold none), which the
			// AI players dress in too.
			for (int i = 0; i < 3; i++)
				UserInfo.Me.avatarAccessories.Add(new ClothingInfo { def = new AvatarAccessoryDef { defID = "7000" + i }, invId = 7000 + i });
			int gems = UserInfo.Me.Gems;
			// The games list's launch: the join, then the contest's level.
			BestDressedGameManager game = null;
			SceneManager.SceneLoader = inScene =>
			{
				if (inScene == "MG_BestDressed")
					game = Scene(inScene);
				else
					GameStart.Scenes.Load(inScene);
			};
			SharedUtils.LoadMiniGame("90102");
			Assert.True(Player.RunUntil(() => game != null && game.IsManagedStarted, 600));

			string[] results = null;
			CoreMessageManager.AddListener("Network.mm", m =>
			{
				string[] data = m.GetParam<string[]>("message");
				if (data.Length > 2 && data[2] == "sr")
					results = data;
			});

			// The server seats the player, fills the other seats and gives the round's theme;
			// once it starts the player dresses up and says so.
			Assert.True(Player.RunUntil(() => game.customizerActive, 900));
			Assert.True(Player.RunUntil(() => game.avatarCustomizer != null, 300));
			game.uiManager.confirmDressedYourBest();

			// The vote: the player votes for seat 4; the AI players' votes go with it.
			Player.Run(30);
			game.voteForPlayer4();
			Assert.True(Player.RunUntil(() => results != null, 120));

			// The server's count: the player (seat 0) and the AI players in seats 1-9. The
			// player voted, so they are paid by the rank of their votes: 200 for the most,
			// then 150, 125, 100, 75, 50 and 25 gems, ties sharing the higher rank.
			int mine = int.Parse(results[5]);
			Assert.Equal("1", results[6]);
			List<int> votes = new List<int> { mine };
			for (int seat = 1; seat < 10; seat++)
				votes.Add(int.Parse(results[8 + 2 * seat]));
			Assert.Equal(10, votes.Sum());
			int rank = votes.Count(v => v > mine);
			int[] gemsByRank = { 200, 150, 125, 100, 75, 50, 25 };
			Player.RunSeconds(15f);
			Assert.Equal(gemsByRank[Math.Min(rank, 6)], UserInfo.Me.Gems - gems);
		}
	}
}
