/*
 * UnityEvent carrying the MGUIGroup that raised it.
 */
namespace MiniGames.UI
{
	[System.Serializable]
	public class MGUIGroupEvent : UnityEngine.Events.UnityEvent<MGUIGroup>
	{
	}
}
