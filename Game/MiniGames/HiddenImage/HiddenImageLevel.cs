/*
 * Holds a level's background, its level-select icon, per-round item counts by size (with
 * percentages for round 3) and two star values. Init must run after the level manager knows the
 * current level index, because that index selects the star thresholds from the shared data.
 */
using UnityEngine;

namespace MiniGames.HiddenImage
{
	public class HiddenImageLevel : MonoBehaviour
	{
		public HiddenImageLevelBackground backGround;

		public Texture levelSelectIcon;

		[Header("Round 0")]
		public int lgItemsRound0 = 3;

		public int mdItemsRound0;

		public int smItemsRound0;

		[Header("Round 1")]
		public int lgItemsRound1 = 3;

		public int mdItemsRound1;

		public int smItemsRound1;

		[Header("Round 2")]
		public int lgItemsRound2 = 2;

		public int mdItemsRound2 = 2;

		public int smItemsRound2 = 2;

		[Header("Round 3 (challenge)")]
		public float lgItemsPercentRound3 = 100f;

		public float mdItemsPercentRound3;

		public float smItemsPercentRound3;

		private float _starPecentage2 = 0.1f;

		private float _starPecentage3 = 0.1f;

		public float starPecentage2 => _starPecentage2;

		public float starPecentage3 => _starPecentage3;

		public void chq()
		{
		}

		public void Init()
		{
			int currentLevelIndex = MiniGameBase<HiddenImageGameManager, HiddenImageData>.instance.levelManager.currentLevelIndex;
			HiddenImageData data = MiniGameBase<HiddenImageGameManager, HiddenImageData>.data;
			// Uses the current level's entries; for example, a 2-star count of 6 gives 10 / 5 = 2.
			_starPecentage2 = 10f / (data.Round4ItemsFor2Star[currentLevelIndex] - 1f);
			// For example, a 3-star count of 10 with a 2-star count of 6 gives 10 / 4 = 2.5.
			_starPecentage3 = 10f / (data.Round4ItemsFor3Star[currentLevelIndex] - data.Round4ItemsFor2Star[currentLevelIndex]);
		}
	}
}
