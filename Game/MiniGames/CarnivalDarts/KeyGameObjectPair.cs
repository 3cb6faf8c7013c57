/*
 * Serializable pair of a char key and a GameObject, set in the inspector and read-only from code;
 * the balloon target uses it to find a letter's visual by its character.
 */
namespace MiniGames.CarnivalDarts
{

	using UnityEngine;

	[System.Serializable]
	public class KeyGameObjectPair
	{
		[SerializeField]
		private GameObject _value;
		[SerializeField]
		private char _key;

		public GameObject Value
		{
			get
			{
				return _value;
			}
		}

		public char Key
		{
			get
			{
				return _key;
			}
		}

		public KeyGameObjectPair(GameObject value, char key)
		{
			_value = value;
			_key = key;
		}
	}
}
