/*
 * Tags a spawn point with the size of object it should hold.
 */
using UnityEngine;

namespace MiniGames.HiddenImage
{
	public class HiddenImageObjectSpawnLocation : MonoBehaviour
	{
		public ObjectSize	objectSize;
		
		public enum ObjectSize :int
		{
			Large = 0,
			Medium = 1,
			Small = 2
		}
	}
}
