/*
 * Pairs one letter with two scene objects and shows the "on" object when collected, the "off" one
 * otherwise.
 */
using UnityEngine;

namespace MiniGames.CarnivalDarts
{
	[System.Serializable]
	public class LetterObject
	{
		public GameObject offGameObject;
		public GameObject onGameObject;
		public char letter;

		public LetterObject(char inLetter)
		{
			letter = inLetter;
		}

		public void SetCollected(bool inIsCollected)
		{
			offGameObject.SetActive(!inIsCollected);
			onGameObject.SetActive(inIsCollected);
		}
	}
}
