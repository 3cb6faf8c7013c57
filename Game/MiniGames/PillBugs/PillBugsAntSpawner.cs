/*
 * Keeps one ant per spawner: whenever the reference is null, including after the ant is destroyed,
 * it instantiates a new child ant at the spawner and passes it the spawner's board data.
 */
using UnityEngine;

namespace MiniGames.PillBugs
{
	public class PillBugsAntSpawner : MiniGameObject
	{		
		public PillBugsAnt prefabAnt = null;
		
		private PillBugsAnt _spawnedAnt = null;
		private PillBugsData.EBoardData _data = PillBugsData.EBoardData.NONE;
		
		public void Setup(PillBugsData.EBoardData inData)
		{
			_data = inData;
		}
		
		public override void MUpdate() 
		{
			base.MUpdate();	
			
			if(_spawnedAnt == null)
			{
				_spawnedAnt = SharedUtils.Instance(prefabAnt, gameObject.transform.position, gameObject.transform.rotation) as PillBugsAnt;
				_spawnedAnt.transform.parent = gameObject.transform;
				_spawnedAnt.Setup(_data);
			}
		}
	}
}
