/*
 * Describes one hurdle prefab by its type and box collider; on Start it moves the HurdleCenter
 * marker to the collider's center, so the marker sits where the box is centered.
 */
using UnityEngine;
using DG.Tweening;

namespace MiniGames.HorseRacePVP
{
	public class HorseRacePVPHurdle : MonoBehaviour 
	{	
		#region Structures
		
		public enum HurdleType
		{
			Grass,
			Mud,
			Water,
			Hay,
			Goop,
			Watcher,
			Bramble,

			Cactus,
			Bushes,
			Agave,
			Spore
		}
		
		public HurdleType type; //correspond to GameConstants constants!
		#endregion
		#region Configurables

		public Transform HurdleCenter;
		
		[SerializeField] private BoxCollider _collider;

		#endregion
		#region Accessors
		
		public BoxCollider Collider
		{
			get
			{
				return _collider;
			}
		}
		
		#endregion
		#region Mono Behaviors
		
		void Start()
		{
			HurdleCenter.localPosition = _collider.center;
		}
		
		#endregion
	}
}
