/*
 * Represents one blank in a story. At construction it keeps only the options that are in its
 * category and carry its tag, and it stores one chosen option. IsFilled only reports whether a
 * choice has been set, and ChosenWord reads the chosen option's variant for this slot's tag.
 */
using System;
using System.Collections.Generic;
using DG.DeInspektor.Attributes;
using UnityEngine;


namespace MiniGames.MadLibs
{
	public class MadLibsWordSlot
	{
		public MadLibsWordSlot(
			string inInstructionsLocalizationDefID,
			string inCategory,
			string inTag,
			string inID,
			List<MadLibsWordOption> inFullOptionList)
		{		
			_instructionsLocalizationDefID = inInstructionsLocalizationDefID;
					
			_category = inCategory;
			_tag = inTag;
			_ID = inID;
			
			_wordOptions = new List<MadLibsWordOption>();
			
			for(int i = 0; i < inFullOptionList.Count; i++)
			{
				if(inFullOptionList[i].IsInCategory(_category) && inFullOptionList[i].HasTag(_tag))
					_wordOptions.Add(inFullOptionList[i]);
			}			
		}
		
		
		#region PROPERTIES
		/// <summary>
		/// Valid only once IsFilled is true; before that, _chosenWord is null.
		/// </summary>
		public string ChosenWord
		{ get { return _chosenWord.GetWordVariant(_tag); } }
		
		/// <summary>
		/// Returns the live list, so callers also see the reordering done by GetWordOptions.
		/// </summary>
		public List<MadLibsWordOption> WordOptions
		{ get { return _wordOptions; } }
		
		public string Tag
		{ get { return _tag; } }
		
		public string ID
		{ get { return _ID; } }
		
		public string InstructionsLocalizationDefID
		{ get { return _instructionsLocalizationDefID; } }
		
		public bool IsFilled
		{ get { return _chosenWord != null; } }
		#endregion
		
		/// <summary>
		/// Shuffles the slot's own option list in place, then takes the first inOptionsCount
		/// entries. When fewer options exist, the last shuffled option is repeated; for example,
		/// options A and B with a count of 3 give A, B, B.
		/// </summary>
		public List<MadLibsWordOption> GetWordOptions(int inOptionsCount = 3)
		{
			List<MadLibsWordOption> toReturn = new List<MadLibsWordOption>(inOptionsCount);
			
			SharedUtils.ShuffleList(_wordOptions);
			
			for(int i = 0; i < inOptionsCount; i++)
			{
				if( i < _wordOptions.Count)
					toReturn.Add(_wordOptions[i]);
				else
					toReturn.Add(_wordOptions[_wordOptions.Count - 1]);
			}
			
			return toReturn;
		}
		
		public void SetChosenWord(MadLibsWordOption inChosenWord)
		{
			_chosenWord = inChosenWord;
		}
		
		
		private MadLibsWordOption _chosenWord = null;
		private List<MadLibsWordOption> _wordOptions = null;
		private string _category = string.Empty;
		private string _tag = string.Empty;
		private string _ID = string.Empty;
		
		private string _instructionsLocalizationDefID = string.Empty;
	}
}
