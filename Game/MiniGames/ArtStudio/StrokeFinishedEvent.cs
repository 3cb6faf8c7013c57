using UnityEngine;
using UnityEngine.Events;

namespace MiniGames.ArtStudio
{
	/// <summary>
	/// Raised by ArtCanvas when a stroke ends: the stroke colour and where the colour was picked.
	/// </summary>
	[System.Serializable]
	public class StrokeFinishedEvent : UnityEvent<Color, Vector3>
	{
	}
}
