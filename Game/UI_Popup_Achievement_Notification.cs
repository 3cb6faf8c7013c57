/*
 * Shows queued achievements one at a time in a grid. MUpdate spawns the next queued achievement
 * only when the grid has no children, and starts a countdown for it. When the countdown expires,
 * the oldest displayed item is told to tween out, and the next achievement waits until that item
 * has left the grid. AddToTimer sets the display time for items spawned later.
 */
using System.Collections.Generic;
using UnityEngine;
public class UI_Popup_Achievement_Notification : FENSANOR.NGUI.AJPWWindow
{
    public UIGrid grid;

    public UI_AchievementItem achievementItem;

    private Achievement _achievement;

    private float _displayTimer;

    private float _displayTime = 3f;

    private List<UI_AchievementItem> _displayedAchievements = new List<UI_AchievementItem>();

    private List<Achievement> _achievementDisplayQueue = new List<Achievement>();

    public List<Achievement> AchievementDisplayQueue
    {
        get
        {
            return _achievementDisplayQueue;
        }
    }

    public override void MUpdate()
    {
        base.MUpdate();
        // The queue advances only once the grid is empty, so it depends on the tweened-out item
        // leaving the grid.
        if (_achievementDisplayQueue.Count > 0 && grid.transform.childCount == 0)
        {
            SpawnNotification(_achievementDisplayQueue[0]);
            _achievementDisplayQueue.RemoveAt(0);
            // Example: with the default of 3 seconds, an item starts tweening out about 3 seconds
            // after it spawns.
            _displayTimer = _displayTime;
        }
        if (_displayTimer > 0f)
        {
            _displayTimer -= Time.deltaTime;
            if (_displayTimer <= 0f)
            {
                // Items are added and removed in the same order, so index 0 is the oldest
                // displayed item.
                _displayedAchievements[0].TweenOut();
                _displayedAchievements.RemoveAt(0);
            }
        }
    }

    public void AddToDisplayQueue(Achievement inAchievement)
    {
        _achievementDisplayQueue.Add(inAchievement);
    }

    private void SpawnNotification(Achievement inAchievement)
    {
        UI_AchievementItem item = Object.Instantiate(achievementItem);
        item.transform.parent = grid.transform;
        item.transform.localScale = CoreSharedUtils.One;
        item.transform.localPosition = CoreSharedUtils.Zero;
        item.transform.localRotation = Quaternion.identity;
        item.name = inAchievement.text;
        item.Setup(inAchievement);
        _displayedAchievements.Add(item);
    }

    public void AddToTimer(float inTime)
    {
        // This replaces the display time rather than adding to it, and a countdown already running
        // keeps its current value.
        _displayTime = inTime;
    }
}
