/*
 * Shows or hides a list of objects whenever the choice detector reports a new quadrant. With
 * _onIfMatch set, the objects are shown only on the target index; otherwise they are shown only
 * away from it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.MadLibs
{
	public class MadLibsChoiceToggle : ManagedBehaviour 
	{
		[SerializeField] private int _targetChoiceIndex = 0;
		[SerializeField] private bool _onIfMatch = true;
		[SerializeField] private List<GameObject> _objectsToToggle = new List<GameObject>();
		
		public override void MStart()
		{
			base.MStart();

			// The manager instance and its detector must already exist when MStart runs.
			MadLibsGameManager.instance.ChoiceDetector.OnChoiceChanged += OnChoiceChanged;
		}

		private void OnChoiceChanged(int inCurrentChoiceIndex)
		{
			for(int i = 0; i < _objectsToToggle.Count; i++)
			{
				// This is the same as setting active to (index matches) == _onIfMatch.
				_objectsToToggle[i].SetActive((inCurrentChoiceIndex == _targetChoiceIndex && _onIfMatch) || 
				                              (inCurrentChoiceIndex != _targetChoiceIndex && !_onIfMatch));
			}
		}
	}
}
