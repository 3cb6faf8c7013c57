/*
 * Serializable UnityEvent without parameters, for listeners assigned in the inspector.
 */
namespace MiniGames.UI
{
	[System.Serializable]
	public class MiniGameUI_LevelPageChange : UnityEngine.Events.UnityEvent
	{
	}
}
