using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one minigame's tiered prizes, the progress of the current tier and buttons to collect
/// finished tiers.
/// </summary>
public class UI_MiniGameRewardGroup : MonoBehaviour
{
	// References
	public UITexture minigameIcon;

	public UILabel rewardHeader;
	public UILabel rewardDescription;
	public UILabel rewardProgress;
	public UISlider rewardProgressBar;

	public List<GameObject> rewardLevels;
	public List<UIButton> prizeButtons;
	public List<GameObject> redeemedIcons;

	// Data
	AchievementGroupDef _rewardGroupDef;
	MiniGameDef _miniGameDef;
	// The achievement that should have its progress highlighted
	int _currentAchievementIndex;
	List<Achievement> _achievements;

	// Accessors
	public AchievementGroupDef RewardGroupDef { get { return _rewardGroupDef; } }

	public float CurrentAchievementProgress { get; private set; }
	public bool AllRewardsComplete { get; private set; }
	public int RewardsAvailable { get; private set; }

	/// <summary>
	/// rewardLevels, prizeButtons and redeemedIcons must have matching entries for each tier index.
	/// </summary>
	public void Setup(AchievementGroupDef inRewardGroupDef)
	{
		_rewardGroupDef = inRewardGroupDef;

		if(_rewardGroupDef == null)
		{
			return;
		}

		// Get the achievements associated with this challenge
		// Since not all of them might be in the Group Def (depending on how much of the challenge has been unlocked
		// we go through the achievements that we have and look for them there!
		Dictionary<string, Achievement> userAchievements = UserInfo.Me.User.achievements;
		// Holds only the achievements the user already has, in the group's order, so an index here
		// matches a tier only while no earlier tier is missing.
		_achievements = new List<Achievement>(_rewardGroupDef.achievementDefIDs.Count);
		for(int i = 0; i < _rewardGroupDef.achievementDefIDs.Count; ++i)
		{
			string defID = _rewardGroupDef.achievementDefIDs[i];
			if(!userAchievements.ContainsKey(defID))
			{
				continue;
			}
			Achievement achievement = userAchievements[defID]; 
			_achievements.Add(achievement);
		}

		// Set the reward
		string minigameID = _rewardGroupDef.AchievementDefs[0].triggerDefIDs[1];
		_miniGameDef = MiniGameChartData.GetDefWithDefID(minigameID, true);
		
		if (_miniGameDef == null)
		{
			return;
		}
		
		SharedUtils.SetIconUsingImageDefID(_miniGameDef.imageRef, minigameIcon, SharedUtils.EImageQuality.DeviceHigh);
		
		// Set the name
		rewardHeader.localizationDefID = _rewardGroupDef.localizedNameDefID;

		// Set the current achievement to -1
		_currentAchievementIndex = -1;
		AllRewardsComplete = false;

		// Set the reward levels
		for(int i = 0; i < rewardLevels.Count; ++i)
		{
			// Tiers beyond the group's achievement count get no reward row.
			int numRewardsAvailable = _rewardGroupDef.AchievementDefs.Count;

			// Disable this level if there is no reward defined for it
			if(i < numRewardsAvailable)
			{
				rewardLevels[i].SetActive(true);
				
				// Set the name and progress of the first uncompleted achievement
				AchievementsDef currAchievementDef = _rewardGroupDef.AchievementDefs[i];

				Achievement currAchievement = null;
				if (i < _achievements.Count)
				{
					currAchievement = _achievements[i];
				}
				
				// Is this achievement locked or unlocked?
				if (currAchievement == null)
				{
					// Only the first locked or unfinished tier fills the description and progress
					// bar.
					if(_currentAchievementIndex < 0)
					{
						_currentAchievementIndex = i;
						rewardDescription.localizationDefID = currAchievementDef.localizedNameDefID;
						rewardProgress.text = "0 / " + currAchievementDef.targetValueInt.ToString();
						CurrentAchievementProgress = 0.0f;
						rewardProgressBar.value = CurrentAchievementProgress;
					}
					// If this award is locked, then it is no longer redeemed
					redeemedIcons[i].SetActive(false);
					prizeButtons[i].gameObject.SetActive(true);
					prizeButtons[i].isEnabled = false;
				}
				else if (currAchievement.Completed)
				{
					// The icon that shows you have already redeemed this prize
					// Has to be activated if we have collected it, this is to save network traffic
					if(currAchievement.CanCollect)
					{
						// RewardsAvailable only ever grows, so calling Setup again adds to the old
						// count.
						RewardsAvailable++;
						redeemedIcons[i].SetActive(false);
						prizeButtons[i].gameObject.SetActive(true);
						prizeButtons[i].isEnabled = true;
						// One random delay of 0 to 0.8 s is shared by all tweens of this button,
						// so buttons fly in at different times.
						float tweenDelay = Random.Range(0.0f, 0.8f);
						
						// Set the delay so it won't look refined
						UITweener[] tweens = prizeButtons[i].gameObject.GetComponentsInChildren<UITweener>();
						foreach(UITweener tween in tweens)
						{
							tween.delay = tweenDelay;
						}
						
						UIUtils.PlayTweenGroup(prizeButtons[i].gameObject, (int)UIUtils.GENERIC_TWEEN_GROUP.FLYIN, true, true);
					}
					else
					{
						// Already collected: the redeemed icon is shown and the button hidden.
						redeemedIcons[i].SetActive(true);
						prizeButtons[i].gameObject.SetActive(false);
					}

				}
				else
				{
					if(_currentAchievementIndex < 0)
					{
						_currentAchievementIndex = i;
						rewardDescription.localizationDefID = currAchievementDef.localizedNameDefID;
						rewardProgress.text = currAchievement.progress.ToString() + " / " + currAchievementDef.targetValueInt.ToString();
						// Fraction of the target reached; progress 3 with target 10 gives a bar at
						// 0.3. A target of 0 would divide by zero.
						CurrentAchievementProgress = (float)currAchievement.progress / (float)currAchievementDef.targetValueInt;
						rewardProgressBar.value = CurrentAchievementProgress;
					}
					// If this award is locked, then it is no longer redeemed
					redeemedIcons[i].SetActive(false);
					prizeButtons[i].gameObject.SetActive(true);
					prizeButtons[i].isEnabled = false;
				}
			}
			else
			{
				// There is no reward here
				rewardLevels[i].SetActive(false);
			}
		}
		// If we didn't find a current achievement index, then we're done with this challenge
		if(_currentAchievementIndex < 0 && _achievements.Count > 0)
		{
			// Set only when at least one achievement exists and no tier is still open, so an empty
			// group never shows as complete.
			AllRewardsComplete = true;
			rewardProgress.text = LocalizationChartData.GetString("2570");
			rewardProgressBar.value = 1.0f;
			
			// Hide the description
			rewardDescription.gameObject.SetActive(false);
		}
	}

	// Button events
	public void BtnClicked_Prize1()
	{
		// Tell the server to cash this in
		AchievementXtHandler.RequestCollectAchievement(_achievements[0].defID);

		// Immediately lock it
		_achievements[0].Collect();

		// The UI is switched to redeemed at once, without waiting for the server reply to the
		// collect request.
		prizeButtons[0].gameObject.SetActive(false);
		redeemedIcons[0].SetActive(true);

		// Tween it
		UIUtils.PlayTweenGroup(redeemedIcons[0],
				(int) UIUtils.GENERIC_TWEEN_GROUP.FLYOUT_IN_ONLY,
				true, true);

	}
	/// <summary>
	/// Same as the first prize for tier index 1.
	/// </summary>
	public void BtnClicked_Prize2()
	{
		AchievementXtHandler.RequestCollectAchievement(_achievements[1].defID);
		// Immediately lock it
		_achievements[1].Collect();
		prizeButtons[1].gameObject.SetActive(false);
		redeemedIcons[1].SetActive(true);
		// Tween it
		UIUtils.PlayTweenGroup(redeemedIcons[1],
				(int) UIUtils.GENERIC_TWEEN_GROUP.FLYOUT_IN_ONLY,
				true, true);

	}
	/// <summary>
	/// Same as the first prize for tier index 2.
	/// </summary>
	public void BtnClicked_Prize3()
	{
		AchievementXtHandler.RequestCollectAchievement(_achievements[2].defID);
		// Immediately lock it
		_achievements[2].Collect();
		prizeButtons[2].gameObject.SetActive(false);
		redeemedIcons[2].SetActive(true);
		// Tween it
		UIUtils.PlayTweenGroup(redeemedIcons[2],
				(int) UIUtils.GENERIC_TWEEN_GROUP.FLYOUT_IN_ONLY,
				true, true);
	}
	/// <summary>
	/// Same as the first prize for tier index 3.
	/// </summary>
	public void BtnClicked_Prize4()
	{
		AchievementXtHandler.RequestCollectAchievement(_achievements[3].defID);
		// Immediately lock it
		_achievements[3].Collect();
		prizeButtons[3].gameObject.SetActive(false);
		redeemedIcons[3].SetActive(true);
		// Tween it
		UIUtils.PlayTweenGroup(redeemedIcons[3],
				(int) UIUtils.GENERIC_TWEEN_GROUP.FLYOUT_IN_ONLY,
				true, true);
	}
}
