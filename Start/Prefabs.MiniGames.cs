using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The minigame framework's window layouts: the minigame rewards window, whose reward group
	/// template (one a game's reward group of AchievementGroupChartData) shows four reward levels,
	/// each with its prize button (it calls the group's BtnClicked_PrizeN) and its redeemed mark.
	/// </summary>
	public static partial class Prefabs
	{
		static partial void AddMiniGameLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts)
		{
			ioLayouts.Add("ui_window_minigamerewards", inName =>
			{
				GameObject window = NewPrefab(inName);
				UI_Window_MiniGameRewards rewards = window.AddComponent<UI_Window_MiniGameRewards>();
				GameObject holder = Scenes.NewChild<Transform>(window, "RewardGroup (template)").gameObject;
				holder.SetActive(false);
				UI_MiniGameRewardGroup group = Scenes.NewChild<UI_MiniGameRewardGroup>(holder, "UI_MiniGameRewardGroup");
				group.gameObject.AddComponent<UIWidget>().height = 120;
				for (int i = 1; i <= 4; i++)
				{
					GameObject level = Scenes.NewChild<Transform>(group.gameObject, "RewardLevel" + i).gameObject;
					group.rewardLevels.Add(level);
					UIButton prize = Scenes.NewChild<UIButton>(level, "BtnPrize" + i);
					prize.onClick.Add(new EventDelegate(group, "BtnClicked_Prize" + i));
					group.prizeButtons.Add(prize);
					group.redeemedIcons.Add(Scenes.NewChild<Transform>(level, "Redeemed" + i).gameObject);
				}
				WindowClassMap.AddBlankParts(group, 1);
				rewards.rewardGroupPrefab = group;
				WindowClassMap.AddBlankParts(rewards);
				return window;
			});
		}
	}
}
