/*
 * Plays back an XP award. OpenWindow loads the bundled window and passes the message to Setup,
 * which sets the previous level and bar fill, spawns one item per point def, and records whether
 * the level changed and the new completion fraction. MUpdate waits for setup and a hidden loading
 * canvas, then slides the panel in. After that, StartAnimations scrolls the list one row and
 * starts the progress bar. A countdown reset after each scroll triggers the next row, and the
 * panel slides out and closes once the rows run out, with a level-up display inserted when the bar
 * completes on a level change.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class UI_Popup_XPNotify : FENSANOR.NGUI.AJPWWindow
{
	private const string _windowId = "UI_Popup_XPNotify";

	public UIWidget widgetDescriptionControl;
	public UILabel labelCurrentLevel;
	public UI_XPNotifyItem notifyItemPrefab;

	/// <summary>
	/// Assigned in MAwake and cleared in MOnDestroy.
	/// </summary>
	public static UI_Popup_XPNotify instance { get; private set; }

	/// <summary>
	/// Counted down in MUpdate only while positive; reaching zero calls TimerFinished once, until
	/// ResetTimer or OnLeveledUp sets it again.
	/// </summary>
	float _timer;
	/// <summary>
	/// Read from the grid in MAwake; ShowNext lowers the notification list by this height per step.
	/// </summary>
	float _gridHeight;

	public UIGrid gridXPItems;

	public Transform tweenNotifications;
	public Transform tweenShow;

	public UITexture imageProgressBar;

	public GameObject groupLeveledUp;
	public Transform transformLeveledUp;

	public string[] tempStringList;
	/// <summary>
	/// The number of point defs in the message; the bar fill lasts 1.6 s per item.
	/// </summary>
	int _numberOfItems;
	bool _leveledUp;
	float _levelCompletionPercentage;
	bool _shown;
	bool _setup;

	private float _nextItemTimerDelay = 1f;
	private float _levelUpTime = 2f;

	public CoreAudioSource sfxXpGained;

	List<UI_XPNotifyItem> _unshownItemList = new List<UI_XPNotifyItem>();

	public static void OpenWindow(PackPointUpdateMessage inMessage)
	{
		System.Action<FENSANOR.NGUI.AJPWWindow> callback = delegate(FENSANOR.NGUI.AJPWWindow window)
		{
			UI_Popup_XPNotify notifyWindow = AJPWWindowManager.GetWindow(_windowId) as UI_Popup_XPNotify;
			notifyWindow.Setup(inMessage);
		};

		GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow(_windowId, callback));
	}

	public override void MUpdate()
	{
		base.MUpdate();

		if (UI_Loading.instance == null)
		{
			return;
		}

		// All three conditions are required: setup is done, the loading canvas is inactive, and
		// the panel has not been shown yet. _shown limits the slide-in to a single run.
		if (!_shown && !UI_Loading.instance.canvas.gameObject.activeSelf && _setup)
		{
			OpenTween();
			_shown = true;
		}

		if (_timer > 0f)
		{
			_timer -= Time.deltaTime;

			if (_timer <= 0f)
			{
				TimerFinished();
			}
		}

	}

	void OpenTween()
	{
		// Moves from the y = 300 set in MAwake down to 0 over 0.35 s, then begins the row and bar
		// animations.
		tweenShow.DOLocalMoveY(0f, 0.35f).OnComplete(StartAnimations);
	}

	void StartAnimations()
	{
		ShowNext();
		StartProgressBar();
	}

	void CloseTween()
	{
		tweenShow.DOLocalMoveY(300f, 0.35f).OnComplete(Close);
	}

	public override void MAwake()
	{
		base.MAwake();
		instance = this;
		_gridHeight = gridXPItems.cellHeight;
		tweenShow.transform.localPosition = new Vector3(0f, 300f, 0f);
	}

	void TimerFinished()
	{
		if (_unshownItemList.Count > 0)
		{
			// if we have more XP to show, show it
			ShowNext();
		}
		else if (_leveledUp && !groupLeveledUp.activeSelf)
		{
			// if we haven't shown the level up yet, do that
			// will happen in OnProgressBarComplete
		}
		else
		{
			// if we have no more xp, and no level up notification, close
			tweenNotifications.DOLocalMoveY(0f, 0.35f).SetEase(Ease.InOutCubic).SetDelay(0.5f).OnComplete(CloseTween);
			// Shrinks the level-up badge back while the list and panel animate out.
			transformLeveledUp.DOScale(0.5f, 0.3f);
		}
	}

	void ShowNext()
	{
		// For example, a list at y = 0 with a cell height of 80 moves to -80; each later call
		// moves it down one more row.
		float _diff = tweenNotifications.transform.localPosition.y + (_gridHeight * -1f);
		tweenNotifications.DOLocalMoveY(_diff, 0.35f).OnComplete(ResetTimer).SetEase(Ease.InOutCubic);

		// remove from unshown
		if (_unshownItemList.Count > 0)
		{
			// The list is used only as a count of rows still to show, so removing the last entry
			// does not affect which row scrolls.
			_unshownItemList.RemoveAt(_unshownItemList.Count - 1);
		}
	}

	void StartProgressBar()
	{
		UITweener[] allBounceTweens = labelCurrentLevel.GetComponents<UITweener>();
		foreach (UITweener bounceTween in allBounceTweens)
		{
			bounceTween.enabled = true;
		}

		labelCurrentLevel.transform.DOScale(0.8f, 0.3f);

		// For example, 3 items give a 4.8 s fill.
		float time = _numberOfItems * 1.6f;
		float completion;

		// On a level change the bar first fills to 1, and OnLeveledUp then restarts it from 0
		// toward the new fraction.
		if (_leveledUp)
		{
			completion = 1f;
		}
		else
		{
			completion = _levelCompletionPercentage;
		}

		DOTween.To(()=> imageProgressBar.fillAmount, x=> imageProgressBar.fillAmount = x, completion, time).SetEase(Ease.Linear).OnComplete(OnProgressBarComplete);

	}

	void OnProgressBarComplete()
	{
		UITweener[] allBounceTweens = labelCurrentLevel.GetComponents<UITweener>();
		foreach (UITweener bounceTween in allBounceTweens)
		{
			bounceTween.enabled = false;
		}

		labelCurrentLevel.transform.DOScale(0.5f, 0.3f);
		// Resets the label colour to its TweenColor's start colour, so the label needs a
		// TweenColor component.
		labelCurrentLevel.color = labelCurrentLevel.GetComponent<TweenColor>().from;

		Debug.Log("progres complete");

		if (_leveledUp)
		{
			OnLeveledUp();
		}
	}

	void OnLeveledUp()
	{
		labelCurrentLevel.DOColor(Color.green, 0.3f);
		SharedUtils.SetActiveUI(groupLeveledUp, true);
		transformLeveledUp.DOScale(0.8f, 0.3f);
		labelCurrentLevel.transform.DOScale(0.8f, 0.3f);

		// TimerFinished runs 2 s later; because groupLeveledUp is now active, it closes the popup
		// if no rows remain.
		_timer = _levelUpTime;

		imageProgressBar.fillAmount = 0f;
		labelCurrentLevel.text = UserInfo.Me.User.level.ToString();

		DOTween.To(()=> imageProgressBar.fillAmount, x=> imageProgressBar.fillAmount = x, _levelCompletionPercentage, 1).SetEase(Ease.Linear);

		CoreAudioManager.PlayUISound(sfxXpGained);
	}

	void ResetTimer()
	{
		_timer = _nextItemTimerDelay;
	}

	public static void CloseWindow()
	{
		AJPWWindowManager.CloseWindow(_windowId, true);
	}

	void Setup(PackPointUpdateMessage inMessage)
	{
		labelCurrentLevel.text = "" + inMessage.PreviousLevel;
		float _completion = 0f;
		if (inMessage.PreviousPointsNeeded != 0)
		{
			// For example, 30 points toward a 120-point requirement gives a starting fill of 0.25;
			// a zero requirement leaves the fill at 0.
			_completion = (float)inMessage.PreviousPointsTowardNext / (float)inMessage.PreviousPointsNeeded;
		}
		imageProgressBar.fillAmount = _completion;

		_numberOfItems = inMessage.PointDefs.Length;

		for (int i = 0; i < inMessage.PointDefs.Length; i++)
		{
			// EarnedXp is indexed in step with PointDefs, so it must be at least as long.
			SpawnXPItem(inMessage.PointDefs[i], inMessage.EarnedXp[i]);
		}

		gridXPItems.repositionNow = true;

		// Any difference between the previous and new level counts as a level-up, regardless of
		// direction or size.
		_leveledUp = (inMessage.PreviousLevel != inMessage.Level);

		_levelCompletionPercentage = (float)inMessage.PointsTowardNext / (float)inMessage.PointsNeeded;

		if (_leveledUp)
		{
			// Enlarges the panel to 1.2x for a level-up.
			tweenShow.localScale = new Vector3(1.2f, 1.2f, 1f);
		}

		_setup = true;
	}

	void SpawnXPItem(PackPointsDef inDef, int xpAmount)
	{
		UI_XPNotifyItem newItem = GameObject.Instantiate(notifyItemPrefab) as UI_XPNotifyItem;
		newItem.transform.parent = gridXPItems.transform;
		newItem.transform.localPosition = Vector3.zero;
		newItem.transform.localScale = Vector3.one;
		newItem.transform.localRotation = Quaternion.identity;
		newItem.Setup(inDef, xpAmount);
		_unshownItemList.Add(newItem);
	}

	void SpawnXPItem(string inString)
	{
		UI_XPNotifyItem newItem = GameObject.Instantiate(notifyItemPrefab) as UI_XPNotifyItem;
		newItem.transform.parent = gridXPItems.transform;
		newItem.transform.localPosition = Vector3.zero;
		newItem.transform.localScale = Vector3.one;
		newItem.transform.localRotation = Quaternion.identity;
		newItem.labelDescription.text = inString;
		_unshownItemList.Add(newItem);
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		instance = null;
	}
}
