using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

/*
 * See also:
 *  UI_Window_Profile_MiniGameRewards 
 *    - Contains the tab button logic and a link to open this window.
 *  UI_MiniGameRewardGroup 
 *    - Shows a single Minigame Reward.
 *    
 * Note: 
 *   This window must be a BundledWindow and able to be loaded/unloaded.
 *   Do not open &/or load this window without using the
 *   BundledWindow system.
 */

public class UI_Window_MiniGameRewards : AJPWWindow
{
    /// <summary>
    /// The bundled-window id that OpenWindow and CloseWindow both use.
    /// </summary>
    private const string _windowId = "UI_Window_MiniGameRewards";

    public UIScrollView rewardScrollView;
    public UI_MiniGameRewardGroup rewardGroupPrefab;
    public float rewardGroupSpacing = 16;

    private List<UI_MiniGameRewardGroup>    _rewards;
    private List<AchievementGroupDef>      _rewardGroups;

    public static void OpenWindow()
    {
        GCR.instance.StartCoroutine(
            AJPWWindowManager.OpenBundledWindow(_windowId, (window) =>
            {
                UI_Window_MiniGameRewards rewardsWindow = window as UI_Window_MiniGameRewards;
                rewardsWindow.Setup();
            }));
    }

    public static void CloseWindow()
    {
        AJPWWindowManager.CloseWindow(_windowId, true);
    }

    private void Setup()
    {
       
    }
    
    /// <summary>
    /// Sort order: groups not yet complete first, those with more available rewards first, then
    /// higher progress. Ties fall back to the group's index in _rewardGroups, the order the defs
    /// came in, so the sort result stays the same on every run.
    /// </summary>
    private int CompareRewardGroups(UI_MiniGameRewardGroup x, UI_MiniGameRewardGroup y)
    {
        int returnValue = 0;

        // see if either group is complete.
        bool xComplete = x.AllRewardsComplete && x.RewardsAvailable == 0;
        bool yComplete = y.AllRewardsComplete && y.RewardsAvailable == 0;

        // if either or both are complete, check if the reward group itself 
        // is complete or progressing.
        if (xComplete || yComplete)
        {
            if (xComplete && !yComplete) // only the left is complete.
            {
                returnValue = 1; // move the completed group down by returning positive 1
            }
            else if (!xComplete && yComplete) // only the right is complete
            {
                returnValue = -1; // move the completed group down by returning negative 1
            }
        }
        // if neither is complete, see how many available rewards they have
        else if(x.RewardsAvailable == y.RewardsAvailable)
        {
            // check rewards progress if they have the same amount available
            if(x.CurrentAchievementProgress == y.CurrentAchievementProgress)
            {
                returnValue = 0;
            }
            else if (x.CurrentAchievementProgress > y.CurrentAchievementProgress)
            {
                returnValue = -1;
            }
            else 
            {
                returnValue = 1;
            }
        }
        // check available rewards
        else if (x.RewardsAvailable > y.RewardsAvailable)
        {
            returnValue = -1;
        }
        else 
        {
            returnValue = 1;
        }

        // if all else is equal sort by rewardGroupDef order (which is what the default order is when this function is called)
        if (returnValue == 0)
        {
            int xIndex = _rewardGroups.IndexOf(x.RewardGroupDef);
            int yIndex = _rewardGroups.IndexOf(y.RewardGroupDef);
            returnValue = xIndex - yIndex;
        }

        return returnValue;
    }

    protected override void OnOpen()
    {
        base.OnOpen();

        _rewards = new List<UI_MiniGameRewardGroup>();
        
        _rewardGroups = 
            AchievementGroupChartData.instance.GetAchievementGroupsForCategoryDefId(
                "45974");
      
        // setup rewardgroups - sort them after setup.
        foreach (AchievementGroupDef progress in _rewardGroups)
        {
            var newReward = Instantiate(rewardGroupPrefab, rewardScrollView.transform);

            // A failed instantiate is skipped, so _rewards may hold fewer entries than
            // _rewardGroups.
            if (!newReward) continue;

            newReward.Setup(progress);
            _rewards.Add(newReward);
        }
        _rewards.Sort(CompareRewardGroups);

        var widget = rewardGroupPrefab.GetComponent<UIWidget>();
        float groupHeight = widget.height;
        // Groups are stacked downward from half a group height. For example, with a height of 100
        // and spacing of 16, centres are at -50, -166, -282.
        var currentPosition = new Vector3(0, -groupHeight * 0.5f, 0); // begin 1/2 group height down

        // currently showing all rewards
        for (int i = 0; i < _rewards.Count; i++)
        {            
            _rewards[i].gameObject.SetActive(true);
            _rewards[i].transform.localPosition = currentPosition;
            currentPosition.y -= groupHeight + rewardGroupSpacing;
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
    }
}
