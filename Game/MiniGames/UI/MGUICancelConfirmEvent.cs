/*
 * UnityEvent with a bool: true for confirm, false for cancel.
 */
namespace MiniGames.UI
{
	[System.Serializable]
	public class MGUICancelConfirmEvent : UnityEngine.Events.UnityEvent<bool>	{ }
}
