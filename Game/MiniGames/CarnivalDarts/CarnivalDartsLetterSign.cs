/*
 * Lights each letter on the sign as the manager reports it collected, and turns on the
 * all-collected lights with a stinger once no letter's off object is active in the hierarchy.
 * Initialize subscribes to the manager's letter-collected and reset events. The reset handler
 * removes both subscriptions, calls SetCollected(false) on every letter and turns the lights off.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.CarnivalDarts
{
	public class CarnivalDartsLetterSign : MonoBehaviour
	{
		#region Fields

		#region Inspectors
		[SerializeField] private GameObject _allCollectedLights = null;
		[SerializeField] private List<LetterObject> _letterObjects = new List<LetterObject>();
		#endregion

		private bool _allLettersCollected;
		#endregion

		#region Public API
		internal void Initialize()
		{
			// Subscriptions are removed in OnReset, so each Initialize must be paired with a
			// reset.
			CarnivalDartsGameManager.instance.OnLetterCollected += OnLetterCollected;
			CarnivalDartsGameManager.instance.OnGameplayReset += OnReset;
		}
		#endregion

		#region Helpers
		private void OnLetterCollected(char inLetter)
		{
			// A character with no matching entry changes no letter, but the all-collected check
			// below still runs.
			LetterObject letter = _letterObjects.Find((lo) => lo.letter == inLetter);

			if (letter != null)
			{
				letter.SetCollected(true);
			}

			// Reads the off objects' active state, so this relies on SetCollected having run on
			// every letter first.
			_allLettersCollected = CheckAllLettersCollected();

			if (_allLettersCollected)
			{
				OnAllLettersCollected();
			}
		}

		private void OnReset()
		{
			CarnivalDartsGameManager.instance.OnLetterCollected -= OnLetterCollected;
			CarnivalDartsGameManager.instance.OnGameplayReset -= OnReset;

			foreach (LetterObject letter in _letterObjects)
			{
				letter.SetCollected(false);
			}

			_allLettersCollected = false;
			_allCollectedLights.SetActive(false);
		}

		/// <summary>
		/// The first letter whose off object is still active returns false, and an empty list
		/// counts as all collected.
		/// </summary>
		private bool CheckAllLettersCollected()
		{
			foreach (LetterObject letter in _letterObjects)
			{
				if (letter.offGameObject.activeInHierarchy)
				{
					return false;
				}
			}

			return true;
		}

		private void OnAllLettersCollected()
		{
			CarnivalDartsAudio.PlayStingerLetters();
			_allCollectedLights.SetActive(true);
		}
		#endregion
	}
}
