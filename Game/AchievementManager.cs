using System.Collections.Generic;

/// <summary>
/// Keeps the player's achievements in step with the server ("qli" list, "qu" update, "qc" collect;
/// the messages themselves write UserInfo.Me.achievements), shows a notification when one is
/// completed, and counts the mini-game rewards waiting to be collected for the HUD and games-window
/// markers ("OnMiniGameRewardUpdate").
/// </summary>
public class AchievementManager : SingletonManagerBase<AchievementManager>
{
	public const string NOTIFICATION_WINDOW = "UI_Popup_Achievement_Notification";

	private readonly List<Achievement> _pendingNotifications = new List<Achievement>();
	private bool _listening;

	public override void Init()
	{
		base.Init();
		AddListeners();
	}

	public override void MStart()
	{
		base.MStart();
		AddListeners();
	}

	public override void MOnDestroy()
	{
		if (_listening)
		{
			CoreMessageManager.RemoveListener<AchievementListMessage>("Network.qli", OnAchievementList);
			CoreMessageManager.RemoveListener<AchievementUpdateMessage>("Network.qu", OnAchievementUpdate);
			CoreMessageManager.RemoveListener<AchievementCollectMessage>("Network.qc", OnAchievementCollect);
			_listening = false;
		}
		base.MOnDestroy();
	}

	private void AddListeners()
	{
		if (_listening)
		{
			return;
		}
		_listening = true;
		CoreMessageManager.AddListener<AchievementListMessage>("Network.qli", OnAchievementList);
		CoreMessageManager.AddListener<AchievementUpdateMessage>("Network.qu", OnAchievementUpdate);
		CoreMessageManager.AddListener<AchievementCollectMessage>("Network.qc", OnAchievementCollect);
	}

	/// <summary>
	/// Completed achievements of the mini-game reward groups whose reward has not been collected.
	/// </summary>
	public int UncollectedMiniGameRewards
	{
		get
		{
			if (UserInfo.Me == null)
			{
				return 0;
			}
			HashSet<string> rewardIDs = new HashSet<string>();
			foreach (AchievementGroupDef group in AchievementGroupChartData.instance.defList)
			{
				if (group.achievementDefIDs != null)
				{
					rewardIDs.UnionWith(group.achievementDefIDs);
				}
			}
			int count = 0;
			foreach (Achievement a in UserInfo.Me.achievements.Values)
			{
				if (a.CanCollect && rewardIDs.Contains(a.defID))
				{
					count++;
				}
			}
			return count;
		}
	}

	/// <summary>
	/// Achievements completed but not yet shown (the notification window takes them when it opens).
	/// </summary>
	public List<Achievement> PendingNotifications
	{
		get { return _pendingNotifications; }
	}

	public Achievement GetAchievement(string inDefID)
	{
		Achievement a = null;
		if (UserInfo.Me != null)
		{
			UserInfo.Me.achievements.TryGetValue(inDefID, out a);
		}
		return a;
	}

	private void OnAchievementList(AchievementListMessage inMessage)
	{
		foreach (Achievement a in inMessage.Achievements)
		{
			SetText(a);
		}
		CoreMessageManager.SendMessage("OnMiniGameRewardUpdate");
	}

	private void OnAchievementUpdate(AchievementUpdateMessage inMessage)
	{
		Achievement a = inMessage.Achievement;
		SetText(a);
		// Completed by this update: it was short of its target before and is done now.
		if (a.Completed && a.prevProgress < a.progressTarget)
		{
			Notify(a);
		}
		CoreMessageManager.SendMessage("OnMiniGameRewardUpdate");
	}

	private void OnAchievementCollect(AchievementCollectMessage inMessage)
	{
		CoreMessageManager.SendMessage("OnMiniGameRewardUpdate");
	}

	private static void SetText(Achievement inAchievement)
	{
		if (!string.IsNullOrEmpty(inAchievement.text))
		{
			return;
		}
		AchievementsDef def = AchievementsChartData.GetDefWithDefID(inAchievement.defID, true);
		if (def != null && BaseDef.isValidDefID(def.localizedNameDefID))
		{
			inAchievement.text = LocalizationChartData.GetString(def.localizedNameDefID);
		}
	}

	/// <summary>
	/// Queues the completed achievement on the notification popup, opening it when needed.
	/// </summary>
	private void Notify(Achievement inAchievement)
	{
		_pendingNotifications.Add(inAchievement);
		CoreMessageManager.SendMessageOld("OnAchievementCompleted", "achievement", inAchievement);
		UI_Popup_Achievement_Notification popup = AJPWWindowManager.GetWindow(NOTIFICATION_WINDOW) as UI_Popup_Achievement_Notification;
		if (popup != null)
		{
			DeliverNotifications(popup);
			return;
		}
		AJPWWindowManager.OpenWindow<UI_Popup_Achievement_Notification>(NOTIFICATION_WINDOW, DeliverNotifications);
	}

	private void DeliverNotifications(UI_Popup_Achievement_Notification inPopup)
	{
		if (inPopup == null)
		{
			return;
		}
		for (int i = 0; i < _pendingNotifications.Count; i++)
		{
			inPopup.AddToDisplayQueue(_pendingNotifications[i]);
		}
		_pendingNotifications.Clear();
	}
}
