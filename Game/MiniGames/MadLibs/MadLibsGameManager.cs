/*
 * Runs the MadLibs client side. StartGame sets up the avatar and shows how to play, and closing
 * that screen sends a ready message. Server messages are routed by their attribute names. Word
 * options start a countdown, and when it reaches zero the avatar's current quadrant from the
 * choice detector is submitted as this player's vote. The chosen-word message compares that vote
 * and awards gems on a match. The completed-story message fills the localized template with the
 * chosen words. Each result reaches the UI through the On... actions, and an assigned in-scene
 * fake server also receives each vote.
 */
using System;
using UnityEngine;

namespace MiniGames.MadLibs
{
	public class MadLibsGameManager : WorldGameBase<MadLibsGameManager, MadLibsData> 
	{
		[SerializeField] private MadLibsUIManager _uiManager;
		[SerializeField] private MadLibsChoiceDetector _choiceDetector;
		[SerializeField] private MadLibsFakeServer _fakeServer;

		public Action<string, string[]> OnWordChoicesProvided;
		public Action<int> OnChosenWordProvided;
		public Action<string, string> OnCompletedStoryProvided;
		public Action<int, int> OnGemsEarned;

		private string[] _currentWordOptions;
		private bool _choosingWord;
		private float _roundTimer;
		private int _numVotesWon;
		private int _totalGemsWon;
		private bool _waitingForFirstRound = true;
		private int _choiceSentToServer = -1;

		public MadLibsChoiceDetector ChoiceDetector
		{
			get { return _choiceDetector; }
		}
		
		public int RoundTimer
		{
			// Rounds up, so 0.2 seconds left shows as 1.
			get { return Mathf.CeilToInt(_roundTimer); }
		}

		public bool WaitingForFirstRound
		{
			get { return _waitingForFirstRound; }
		}

		protected override void StartGame()
		{
			base.StartGame();

			StartCoroutine(InitializePlayerAvatar());

			_uiManager.ShowHowToPlay();
		}

		public override void MUpdate()
		{
			base.MUpdate();

			// Because of the > 0 guard, the timer stops at its first non-positive value, so the
			// vote is submitted once per round.
			if(_choosingWord && _roundTimer > 0.0f)
			{
				_roundTimer -= Time.deltaTime;

				if(_roundTimer <= 0.0f)
				{
					SubmitWordToServer(_choiceDetector.CurrentChoiceIndex);
				}
			}
		}

		public void ReportStoryWordSlotsFilled()
		{
		}
		
		public void ReportHowToPlayClosed()
		{
			MinigameXtHandler.SendMessage(miniGameID, new string[]{"ready"});
		}

		private void SubmitWordToServer(int inWordChoiceIndex)
		{
			_choiceSentToServer = inWordChoiceIndex;
			// The vote is sent as a mini-game message and also handed to the fake server when one
			// is set.
			MinigameXtHandler.SendMessage(miniGameID, new string[]{ "optionVote", inWordChoiceIndex.ToString()});
			if(_fakeServer != null)
			{
				// the round's server in the scene counts the vote
				_fakeServer.ReceiveOptionVote(inWordChoiceIndex);
			}
		}

		private void AwardGems()
		{
			_numVotesWon = 0; // reset for next round
		}

		[MinigameMessageAttribute("wordOptions")]
		public void ReceiveWordOptionsMessage(string[] inData)
		{
			int index = 3; // start at 3 to match other implementations, so marking messages in the _fakeServer will work

			// Layout: [3] duration in seconds, [4] story template ID, [5] option count, then the
			// words.
			int timerDuration = int.Parse(inData[index++]);
			string storyTemplateLocalizationID = inData[index++];
			int choiceCount = int.Parse(inData[index++]);

			// The count must fit within the remaining entries. For example, a length of 10 with
			// index at 6 allows at most 4.
			if(choiceCount < 0 || choiceCount > inData.Length - index)
			{
				return;
			}

			string[] choices = new string[choiceCount];
			for(int i = 0; i < choiceCount; i++)
			{
				choices[i] = inData[index++];
			}

			// Clearing the vote to -1 means a round with no submission never matches the chosen
			// index.
			_choiceSentToServer = -1;
			_roundTimer = timerDuration;
			_choosingWord = true;
			_waitingForFirstRound = false;
			_currentWordOptions = choices;

			if(OnWordChoicesProvided != null)
			{
				OnWordChoicesProvided(storyTemplateLocalizationID, choices);
			}

			Debug.Log("Received Word Choices! " + string.Join(" ", choices));
		}

		[MinigameMessageAttribute("wordChoice")]
		public void ReceiveWordChoiceMessage(string[] inData)
		{
			// Chosen-word messages that arrive before the first options are ignored.
			if(!_waitingForFirstRound)
			{
				int index = 3; // start at 3 to match other implementations, so marking messages in the _fakeServer will work

				int chosenIndex = int.Parse(inData[index++]);

				// An index outside the current options drops the whole message.
				if(_currentWordOptions == null || chosenIndex < 0 || chosenIndex >= _currentWordOptions.Length)
				{
					return;
				}

				// this user voted for the chosen word
				if(chosenIndex == _choiceSentToServer)
				{
					_numVotesWon += 1; // just checking how many this user has 
				}

				string chosenWord = _currentWordOptions[chosenIndex];
				if(OnChosenWordProvided != null)
				{
					OnChosenWordProvided(chosenIndex);
				}

				bool chosenCorrectly = _choiceSentToServer == chosenIndex;
				if(chosenCorrectly)
				{
					// The celebration action is played only if its definition is found.
					AvatarActionDef celebrationActionDef = ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID("1858");
					if(celebrationActionDef != null)
					{
						Avatar_Local.instance.Action(celebrationActionDef);
					}

					// Listeners get both this award and the running total for the session.
					GiveGems(data.correctVoteGemReward);
					_totalGemsWon += data.correctVoteGemReward;

					if(OnGemsEarned != null)
					{
						OnGemsEarned(data.correctVoteGemReward, _totalGemsWon);
					}
				}

				Debug.Log("Chosen Word Received! " + chosenWord);
			}
		}
	
		[MinigameMessageAttribute("completedStory")]
		public void ReceiveCompletedStoryMessage(string[] inData)
		{
			if(!_waitingForFirstRound)
			{
				int index = 3; // start at 3 to match other implementations, so marking messages in the _fakeServer will work

				// Layout: [3] story localization ID, [4] slot count, then one localization ID per
				// slot.
				string storyLocalizationID = inData[index++];
				int slotCount = int.Parse(inData[index++]);

				if(slotCount < 0 || slotCount > inData.Length - index)
				{
					return;
				}

				string[] slotChoicesLocalizationIDs = new string[slotCount];
				for(int i = 0; i < slotCount; i++)
				{
					// Each slot's ID is replaced by its localized word.
					slotChoicesLocalizationIDs[i] = ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID(inData[index++]).localizedString;
				}

				storyLocalizationID = ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID(storyLocalizationID).localizedString;
				// Each placeholder is wrapped in color markup, so {0} becomes [000000]{0}[-]. That
				// makes each inserted word appear in black.
				storyLocalizationID = storyLocalizationID.Replace("{", "[000000]{");
				storyLocalizationID = storyLocalizationID.Replace("}", "}[-]");
				// Placeholders {0}, {1} and so on take the slot words in order.
				storyLocalizationID = string.Format(storyLocalizationID, slotChoicesLocalizationIDs);

				// The localized text holds the title and the story separated by '|', with the
				// title first.
				string[] titleStoryPair = storyLocalizationID.Split('|');
				string title = titleStoryPair[0];
				storyLocalizationID = titleStoryPair[1];

				if(OnCompletedStoryProvided != null)
				{
					OnCompletedStoryProvided(title, storyLocalizationID);
				}

				Debug.Log("Completed Story Received! " + storyLocalizationID);
			}
		}
	}
}
