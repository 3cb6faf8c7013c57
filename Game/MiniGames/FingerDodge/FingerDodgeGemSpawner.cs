/*
 * On start, may place one gem prefab, picked at random from gemList, at this object's position,
 * with the object spawner's percentChanceOfGemSpawning as the odds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.FingerDodge
{
	[System.Serializable]
	public class GemSpawnType
	{
		public GameObject gemObj;
	}

	public class FingerDodgeGemSpawner : MiniGameObject
	{
		public List<GemSpawnType> gemList;
		
		public override void MStart ()
		{
			base.MStart ();
			
			// An integer roll from 0 to 99, compared with the spawner's percentage.
			int chance = Random.Range(0, 100);
			
			if (chance <= MiniGameBase<FingerDodgeGameManager, FingerDodgeData>.instance.ObjectSpawner.percentChanceOfGemSpawning)
			{
				// The gem is parented to this spawner, so it moves with it.
				int rand = Random.Range(0, gemList.Count);
				GameObject gem = (GameObject)Instantiate(gemList[rand].gemObj, transform.position, Quaternion.identity);
				gem.transform.parent = transform;
			}
		}	
	}
}
