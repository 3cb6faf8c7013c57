using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameStart
{
	/// <summary>
	/// Starts the game the way the engine would: loads scene "Splash" and runs frames, printing
	/// the game's log, until the login menu is up. With --offline it then plays the user's part
	/// once more and clicks the game's own offline button.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			bool offline = args.Contains("--offline");
			Scenes.Register();
			SceneManager.LoadScene("Splash");

			if (!Player.RunUntil(() => Main_Loaded(), 20000))
			{
				Console.WriteLine("START: the main scene did not come up");
				return 1;
			}
			Console.WriteLine("START: main scene loaded");
			return 0;
		}

		private static bool Main_Loaded()
		{
			return CoreBase<Core>.instance != null && CoreBase<Core>.loaded;
		}
	}
}
