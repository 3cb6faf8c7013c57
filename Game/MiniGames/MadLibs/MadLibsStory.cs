/*
 * Holds one story's fill-in-the-blank state. The constructor builds one MadLibsWordSlot for each
 * entry of the story def's parallel slot lists, and each slot filters the shared word options for
 * itself. Slots are filled strictly in list order: NextEmptySlot finds the first unfilled one and
 * SetChoiceForNextEmptySlot writes to it, so GetSlotChoices returns the words in slot order.
 */
using System.Collections.Generic;
using DG.DeInspektor.Attributes;
using UnityEngine;


namespace MiniGames.MadLibs
{
	public class MadLibsStory
	{
		public MadLibsStory(MadLibsStoryDef inStoryDef, List<MadLibsWordOption> inWordOptions)
		{
			_storyString = inStoryDef.localizationDefID;
			
			// The other slot lists are read at the same index, so the instruction, tag and ID
			// lists must be at least as long as slotCategories.
			for(int i = 0; i < inStoryDef.slotCategories.Count; i++)
			{
				_wordSlots.Add(
					new MadLibsWordSlot(
						inStoryDef.slotInstructionLocalizationDefIDs[i],
						inStoryDef.slotCategories[i],
						inStoryDef.slotTags[i],
						inStoryDef.slotIDs[i],
						inWordOptions
					)			
				);
			}	
		}
		
		
		public string StoryString
		{ get { return _storyString; } }
		
		public bool AllSlotsFilled
		{ 
			get { 
			
				for(int i = 0; i < _wordSlots.Count; i++)
				{
					if(!_wordSlots[i].IsFilled)
						return false;
				}
				
				return true;
			} 
		}
		
		public MadLibsWordSlot NextEmptySlot
		{
			get
			{
				for(int i = 0; i < _wordSlots.Count; i++)
				{
					if(!_wordSlots[i].IsFilled)
						return _wordSlots[i];
				}			
				return null;
			}
		}
		
		/// <summary>
		/// Expects at least one empty slot, so check AllSlotsFilled first; NextEmptySlot returns
		/// null once every slot is filled.
		/// </summary>
		public void SetChoiceForNextEmptySlot(MadLibsWordOption inChosenOption)
		{
			MadLibsWordSlot nextEmptySlot = NextEmptySlot;
			
			string nextEmptySlotID = nextEmptySlot.ID;
			
			for(int i = 0; i < _wordSlots.Count; i++)
			{
				// Matches by ID rather than by the slot found above, so every slot that shares
				// that ID receives the same word.
				if(_wordSlots[i].ID == nextEmptySlotID)
				{
					_wordSlots[i].SetChosenWord(inChosenOption);
				}
			}
		}
		
		public string[] GetSlotChoices()
		{
			string[] toReturn = new string[_wordSlots.Count];
			
			for(int i = 0; i < _wordSlots.Count; i++)
			{
				toReturn[i] = _wordSlots[i].ChosenWord;
			}
			
			return toReturn;
		}

		private List<MadLibsWordSlot> _wordSlots = new List<MadLibsWordSlot>();
		
		private string _storyString = string.Empty;
	}
}
