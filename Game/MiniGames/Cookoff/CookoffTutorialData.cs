/*
 * Stores an ordered list of Cookoff tutorial steps as an asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.Cookoff
{
	public class CookoffTutorialData : ScriptableObject
	{
		public List<CookoffTutorialStep> tutorialSteps;
	}
}
