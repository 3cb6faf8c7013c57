/*
 * One gem pickup that shows one of several variant objects and credits its value to the game
 * manager when first collected. SpawnGem picks the variant from that side's score, Collect plays
 * its sound, spawns a pooled effect, hides the gem and reports the pickup, and OnDisable hides
 * every variant before the next spawn.
 */
using UnityEngine;

namespace MiniGames.PVPWoodChop
{
	public class PVPWoodChopGem : MonoBehaviour
	{
		#region Unity_Inspector_Fields
		[SerializeField]
		private GameObject[] _gemObjects;
		[SerializeField]
		private GameObject _gemFXPrefab;

		[SerializeField]
		private int _gemVariationCount = 5;
		#endregion

		#region Member_Variables
		private bool _collected;

		private int _gemObjectIndex = -1;
		private int _value = 1;

		#endregion

		#region Public_Methods
		public void SpawnGem(bool _isPlayer)
		{
			_collected = false;

			//Check score to see if the gem is the collectible instead of red/blue/etc.
			int score = _isPlayer ? PVPWoodChopGameManager.instance.PlayerScore : PVPWoodChopGameManager.instance.OpponentScore;

			// With default data, a score of 15 or more shows the gem bag at index
			// _gemVariationCount (5) worth 5; a score of 14 picks a random index from 0 to 4 worth
			// 1. _gemObjects needs at least _gemVariationCount + 1 entries.
			if (score >= PVPWoodChopGameManager.data.gemBagSpawnScore)
			{
				_gemObjectIndex = _gemVariationCount;
				_gemObjects[_gemObjectIndex].SetActive(true);
				_value = PVPWoodChopGameManager.data.gemBagValue;
			}
			else
			{
				_gemObjectIndex = UnityEngine.Random.Range(0, _gemVariationCount);
				_gemObjects[_gemObjectIndex].SetActive(true);
				_value = 1;
			}
		}

		void OnDisable()
		{
			for (int i = 0; i < _gemObjects.Length; i++)
			{
				_gemObjects[i].SetActive(false);
			}
		}
		
		public void Collect(bool inCollectedByPlayer)
		{
			// The flag stops a second Collect from crediting the same gem twice until SpawnGem
			// clears it.
			if (!_collected)
			{
				_collected = true;

				PVPWoodChopAudio.PlayGemCollect(_gemObjectIndex);
				PVPWoodChopGameManager.instance.Pool.Spawn(_gemFXPrefab, _gemObjects[0].transform.GetChild(0).position, Quaternion.identity);
				gameObject.SetActive(false);

				if (inCollectedByPlayer)
				{
					PVPWoodChopGameManager.instance.ReportPlayerCollectedGem(_value);
				}
				else
				{
					PVPWoodChopGameManager.instance.ReportOpponentCollectedGem(_value);
				}
			}
		}
		#endregion
	}
}
