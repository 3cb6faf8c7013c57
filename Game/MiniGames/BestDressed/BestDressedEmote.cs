using UnityEngine;

namespace MiniGames.BestDressed
{
	/// <summary>
	/// An emote bubble over a player's seat: shown for showTime seconds after Reset, then hidden.
	/// </summary>
	public class BestDressedEmote : MonoBehaviour
	{
		public float showTime = 2f;

		private float _timeLeft;

		/// <summary>
		/// Restarts the display, also while a previous emote is still showing.
		/// </summary>
		public void Reset()
		{
			_timeLeft = showTime;
			gameObject.SetActive(true);
		}

		private void Update()
		{
			if (_timeLeft <= 0f)
				return;
			_timeLeft -= Time.deltaTime;
			if (_timeLeft <= 0f)
				gameObject.SetActive(false);
		}
	}
}
