/*
 * Runs MadLibs rounds locally instead of a server. It loads story and word option definitions from
 * chart data, picks a random story, and sends the options for the next blank to the game manager
 * as a message array. A coroutine chain on GCR.instance then waits out the round and fills the
 * blank with the most-voted option, then reports that choice. It then sends either the next
 * options or, once every blank is filled, the completed story followed by a fresh story. Votes
 * arrive through ReceiveOptionVote and are tallied per option index, and the tally resets whenever
 * options are sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.MadLibs
{
	public class MadLibsFakeServer : ManagedBehaviour 
	{
		private List<MadLibsStoryDef> _storyDefs;
		private List<MadLibsWordOption> _fullOptionList;
		private MadLibsStory _story;
		private MadLibsWordOption[] _currentWordOptions;

		[SerializeField] private int _roundDuration = 15;
		[SerializeField] private int _roundWaitBuffer = 2;
		[SerializeField] private int _timeBetweenVotes = 5; // plus the appearance of the gem
		[SerializeField] private int _numWordOptions = 4;

		private Dictionary<int, int> _wordOptionTally = new Dictionary<int, int>(); 

		public override void MStart()
		{
			base.MStart();

			_storyDefs = ChartDataObject<MadLibsStoryDef, MadLibsStoryChartData>.GetDefsWithDefIDs(ListChartData.GetListWithDefID("39702"), true);

			_fullOptionList = new List<MadLibsWordOption>();
			List<MadLibsWordOptionDef> wordOptionDefs = ChartDataObject<MadLibsWordOptionDef, MadLibsWordOptionChartData>.GetDefsWithDefIDs(ListChartData.GetListWithDefID("39701"), true);
			for(int i = 0; i < wordOptionDefs.Count; i++)
			{
				_fullOptionList.Add(new MadLibsWordOption(wordOptionDefs[i]));
			}

			// Each story is built in turn, which leaves _story on the last one until PickNewStory
			// replaces it.
			TestAllStories(); // just quick tests to see everything works
			
			PickNewStory();

			SendWordOptions();
		}

		private void TestAllStories()
		{
			for(int i = 0; i < _storyDefs.Count; i++)
			{
				_story = new MadLibsStory(_storyDefs[i], _fullOptionList);
			}
		}

		private void PickNewStory()
		{
			MadLibsStoryDef storyDef = SharedUtils.Random(_storyDefs);
			_story = new MadLibsStory(storyDef, _fullOptionList);
		}

		private IEnumerator WaitForRound()
		{
			// The extra buffer lets the vote still be counted when the manager submits it at the
			// end of its own _roundDuration timer.
			yield return new WaitForSeconds(_roundDuration + _roundWaitBuffer);

			int chosenOptionIndex = ProcessChosenWord();
			SendChosenWordOption(chosenOptionIndex);

			if(_story.AllSlotsFilled)
			{
				yield return new WaitForSeconds(_timeBetweenVotes);
				SendCompletedStory();
				GCR.instance.StartCoroutine(WaitAndStartNewRound()); // in a new container because this gameObject is about to be destroyed
			}
			else
			{
				GCR.instance.StartCoroutine(WaitAndSendOptions());
			}
		}

		private IEnumerator WaitAndSendOptions()
		{
			yield return new WaitForSeconds(_timeBetweenVotes);
			SendWordOptions();
		}

		private IEnumerator WaitAndStartNewRound()
		{
			yield return new WaitForSeconds(_roundDuration);
			PickNewStory();
			SendWordOptions();
		}

		private int ProcessChosenWord()
		{
			// Only a strictly larger tally wins, so ties go to the lower index and no votes at all
			// picks index 0. For example, tallies {0:1, 1:3, 2:3, 3:0} pick 1.
			int largestIndex = 0;
			int largestIndexWeight = 0;

			for(int i = 0; i < _wordOptionTally.Count; i++)
			{
				if(_wordOptionTally[i] > largestIndexWeight)
				{
					largestIndexWeight = _wordOptionTally[i];
					largestIndex = i;
				}
			}

			_story.SetChoiceForNextEmptySlot(_currentWordOptions[largestIndex]);

			return largestIndex;
		}

		private void SendWordOptions()
		{
			// The tally is rebuilt with one zero entry per option, so votes only count for the
			// current blank.
			_wordOptionTally.Clear();

			_currentWordOptions = _story.NextEmptySlot.GetWordOptions(_numWordOptions).ToArray(); // create a static list I can query without creating a new list on every send
			string tag = _story.NextEmptySlot.Tag;

			for(int i = 0; i < _currentWordOptions.Length; i++)
			{
				_wordOptionTally.Add(i, 0);
			}

			// Entries 0–2 are blank padding because the manager starts reading at index 3. They
			// are followed by the duration, the instructions ID, the option count and the words.
			MadLibsGameManager.instance.ReceiveWordOptionsMessage(new string[]{ 
				string.Empty, // these are the params that would be sent out in the full implementation
				string.Empty, 
				string.Empty,
				_roundDuration.ToString(),
				_story.NextEmptySlot.InstructionsLocalizationDefID,
				"4",
				_currentWordOptions[0].GetWordVariant(tag), 
				_currentWordOptions[1].GetWordVariant(tag), 
				_currentWordOptions[2].GetWordVariant(tag),
				_currentWordOptions[3].GetWordVariant(tag)
			});

			GCR.instance.StartCoroutine(WaitForRound());
		}

		private void SendChosenWordOption(int inChosenOptionIndex)
		{
			MadLibsGameManager.instance.ReceiveWordChoiceMessage(new string[]{ 
				string.Empty, // these are the params that would be sent out in the full implementation
				string.Empty, 
				string.Empty,
				inChosenOptionIndex.ToString()
			});
		}

		private void SendCompletedStory()
		{
			string[] slotChoices = _story.GetSlotChoices();

			// Entries 3 and 4 hold the story string and the slot count, and the slot choices
			// follow from index 5.
			string[] messageParams = new string[5 + slotChoices.Length];
			messageParams[0] = string.Empty;
			messageParams[1] = "mm";
			messageParams[2] = "completedStory";
			messageParams[3] = _story.StoryString;
			messageParams[4] = slotChoices.Length.ToString();
			
			for(int i = 0; i < slotChoices.Length; i++)
			{
				messageParams[5 + i] = slotChoices[i];
			}

			MadLibsGameManager.instance.ReceiveCompletedStoryMessage(messageParams);
		}

		public void ReceiveOptionVote(int inVotedForOptionIndex)
		{
			// Votes for indices that are not in the current tally are ignored.
			if(_wordOptionTally.ContainsKey(inVotedForOptionIndex))
			{
				_wordOptionTally[inVotedForOptionIndex] += 1;
			}
		}
	}
}
