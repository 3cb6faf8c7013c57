/*
 * Drives one numbered sign in the world. It subscribes to the game manager's events in MStart, and
 * at each new round it flips its geyser and shows the word option at its configured index. When
 * the chosen word index matches its own index the geyser rises, and a completed story blanks the
 * label.
 */
using System.Collections;
using System.Collections.Generic;
using DG.DeInspektor.Attributes;
using UnityEngine;


namespace MiniGames.MadLibs
{
	public class MadLibsWordSign : ManagedBehaviour
	{	
		public override void MStart()
		{
			base.MStart();
			
			_wordLabel.text = string.Empty;
			
			MadLibsGameManager.instance.OnWordChoicesProvided += OnWordChoiceProvided;
			MadLibsGameManager.instance.OnChosenWordProvided += OnChosenWordProvided;
			MadLibsGameManager.instance.OnCompletedStoryProvided += OnCompletedStoryProvided;
		}
		
		private void OnCompletedStoryProvided(string inStoryTitle, string inStoryBody)
		{
			_wordLabel.text = string.Empty;
		}
		
		private void OnChosenWordProvided(int inChosenWordIndex)
		{
			if(inChosenWordIndex == _wordOptionIndex)
			{
				_geyser.PlayRise();						
			}			
		}

		/// <summary>
		/// New round is beginning
		/// </summary>
		private void OnWordChoiceProvided(string inCategoryNameDefID, string[] inWordOptionDefIDs)
		{	
			// A sign whose index is past the offered options is left untouched; for example, index
			// 3 with three options does nothing.
			if(_wordOptionIndex >= inWordOptionDefIDs.Length)
				return;
				
			_geyser.PlayFlip();

			LocalizationDef wordOptionToDisplay = LocalizationChartData.GetDefWithDefID(inWordOptionDefIDs[_wordOptionIndex]);
			
			// The label changes 0.15 seconds after the flip is triggered, not at once.
			StartCoroutine(WaitAndSetSignText(wordOptionToDisplay.localizedString));
		}
		
		private IEnumerator WaitAndSetSignText(string inText)
		{	
			yield return new WaitForSeconds(0.15f);		
			_wordLabel.text = inText;		
		}

		#region INSPECTOR FIELDS
		
		[SerializeField]
		private int _wordOptionIndex;
				
		[SerializeField]
		private UILabel _wordLabel;
		
		[SerializeField]
		private MadLibsGeyser _geyser;
		#endregion		
	}
}
