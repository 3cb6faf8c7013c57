using UnityEngine;

namespace MiniGames
{
	/// <summary>
	/// The UI of a minigame played in a world room. The world's own windows (actions, emotes,
	/// bubble chat) show these close buttons while they are open over the game.
	/// </summary>
	public class WorldGameUIManager : SingletonManagedBehaviour<WorldGameUIManager>
	{
		public GameObject Group_ActionsClose;
		public GameObject Group_EmotesClose;
		public GameObject Group_BubbleChatClose;
		/// <summary>The game's own HUD (score, timer).</summary>
		public GameObject groupHud;

		/// <summary>
		/// Shows the game's HUD and lets the world HUD's buttons be pressed again.
		/// </summary>
		public void ShowHud()
		{
			if (groupHud != null)
				groupHud.SetActive(true);
			if (UI_HUD.instance != null)
				UI_HUD.instance.ToggleBoxColliders(true);
		}

		/// <summary>
		/// Hides the game's HUD and blocks the world HUD's buttons (e.g. under how-to-play).
		/// </summary>
		public void HideHud()
		{
			if (groupHud != null)
				groupHud.SetActive(false);
			if (UI_HUD.instance != null)
				UI_HUD.instance.ToggleBoxColliders(false);
		}
	}
}
