/*
 * Serializable record pairing a name and object with a position offset.
 */
using UnityEngine;

namespace MiniGames.ClawMachine
{
	[System.Serializable]
	public class Plushie
	{
		public string name;
		public GameObject obj;
		public Vector3 offset;
	}
}
