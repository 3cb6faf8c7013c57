/*
 * Runs a once-per-day prize wheel: OpenIfCanSpin reads a packed user variable to decide whether a
 * spin is allowed and what day multiplier applies, then loads or reuses the window and queues it.
 * Pressing spin subscribes to the "Network.gs" response and sends the "gs" request. A successful
 * reply stores the SpinResult and kicks the wheel with a torque impulse. MUpdate polls AutoSpin
 * every frame until the wheel is slow and near the prize slot's angle. Then it freezes the wheel
 * and RewardCoroutine reveals gems won, multiplier and total one after another. The _autoSpin and
 * _rewarding flags keep a new spin from starting while one is in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;
using UnityEngine.Events;

public class UI_Window_DailySpin : UIWindow{
	
	public enum EDailySpinRewards
	{
		GemPileSmall = 1,
		GemPileLarge = 2,
		GemBagSmall = 3,
		GemBagLarge = 4,
		GemJackpot = 5,
		TreasureChest = 6
	}
	
	[Header("ResultReferences")]
	public UILabel labelGemsWon;
	public GameObject groupGemsWon;
	public UILabel labelDayMult;
	public GameObject groupDayMult;
	public UILabel labalTotalGemsEarned;
	public GameObject groupTotalGemsEarned;
	
	[Header("Day")] 
	public GameObject groupX1;
	public GameObject groupX2;
	public GameObject groupX3;
	
	[Header("Pre/PostSpin")] 
	public TweenAlpha tweenGlowPostSpin;
	public TweenAlpha tweenGlowPreSpin;
	public UIButton buttonSpin;
	public TweenPosition tweenArrowPreSpin;
	public TweenPosition tweenArrowPostSpin;
	public TweenScale tweenSpinButtonPostSpin;
	
	public GameObject groupOnOff;
	
	public List<UI_DailySpin_Slot> slots = new List<UI_DailySpin_Slot>();
	
	public Transform wheel;
    private Rigidbody _wheelRigidbody;

	/// <summary>
	/// Impulse size applied against the wheel's forward axis, and the target Z angle that AutoSpin
	/// compares the wheel against; DoSpin overwrites the target with the prize slot's angle.
	/// </summary>
	private float _initialTorque = 1500f;
	private float _rotateTo = 360f;

	private bool _rewarding;
	private bool _autoSpin;
	private float _rotationOfPrize;
	private int _rndPrizeIdx;
	
	private bool _openWhenLoadingCloses = false;
	
	/// <summary>
	/// Set only through _OpenWithMultiplier, after OpenIfCanSpin clamps it to at least 1; OnOpen
	/// uses it to show the day groups.
	/// </summary>
	private int _multiplier; //1, 2 or 3
	
	/// <summary>
	/// Decremented by each successful spin; BtnClicked_Spin refuses to spin once it reaches 0.
	/// </summary>
	private int _spinsRemaining = 10;
	
	private SpinResult _spinResult;
	
	public override void Awake()
	{
		base.Awake();
		// All result and day groups start hidden; OnOpen and RewardCoroutine turn the needed ones
		// on later.
		SharedUtils.SetActiveUI(groupOnOff,false);
		SharedUtils.SetActiveUI(groupX1,false);
		SharedUtils.SetActiveUI(groupX2,false);
		SharedUtils.SetActiveUI(groupX3,false);
		SharedUtils.SetActiveUI(groupGemsWon,false);
		SharedUtils.SetActiveUI(groupTotalGemsEarned,false);
		SharedUtils.SetActiveUI(groupDayMult,false);
	}

	public override void MOnEnable()
	{
		base.MOnEnable();
		// Runs on every enable, so the rigidbody and cleared labels are refreshed each time the
		// window becomes active.
		Setup();
	}
	
	public static void OpenIfCanSpin()
	{
		if(SingletonManagerBase<LevelManager>.instance.previousLevelDef.levelType == ELevelType.TUTORIAL)
			return;
		
		int varVal = UserInfo.Me.GetUserVar("21674");
		// The user variable packs two values: the low 24 bits hold the day of the previous spin
		// and the top byte holds the last multiplier.
		int prevDay = varVal & 16777215;
		int unixTime = SingletonManagerBase<NetworkManager>.instance.GetCurrentJamaaTimeDay();
		int timeSincePrevSpin = unixTime - prevDay;
		// Zero or negative means a spin already happened on the current day, so nothing opens.
		if(!(timeSincePrevSpin > 0))
			return;
		
		int multiplier = varVal >> 24 & 255;
		// A streak continues only when exactly one day has passed. Example: previous day 100 with
		// multiplier 2 and current day 101 gives 3, but current day 103 resets it to 1. The value
		// never goes above 3.
		if(timeSincePrevSpin > 1)
		{
			multiplier = 1;
		}
		else
		{
			if(multiplier < 3)
				multiplier++;
		}

		if(multiplier <= 0)
			multiplier = 1;

		UI_Window_DailySpin dailySpinWindow = WindowManager.GetWindow("UI_Window_DailySpin") as UI_Window_DailySpin;
		//isn't loaded, so load it
		if(dailySpinWindow == null)
		{
			// When the window is not loaded yet, the multiplier is captured by the callback and
			// applied once the bundle finishes loading.
			GCR.instance.StartCoroutine(WindowManager.LoadBundledWindow("UI_Window_DailySpin", delegate(UIWindow downloadedWindow) {
				UI_Window_DailySpin downloadedDailySpin = (UI_Window_DailySpin)downloadedWindow;
				downloadedDailySpin._OpenWithMultiplier(multiplier);
			}));
		}
		else
			dailySpinWindow._OpenWithMultiplier(multiplier);
	}
	
	private void _OpenWithMultiplier(int inMultiplier)
	{
		DestroyOnClose = true;
		// Stored before the popup is queued, so OnOpen can read it when the window opens.
		_multiplier = inMultiplier;
		WindowManager.QueuePopup("UI_Window_DailySpin");
	}
	
	protected override void OnOpen()
	{
		base.OnOpen();
		// The groups light up cumulatively: multiplier 2 shows X1 and X2, and multiplier 3 shows
		// all three.
		SharedUtils.SetActiveUI(groupX1,_multiplier >= 1);
		SharedUtils.SetActiveUI(groupX2,_multiplier >= 2);
		SharedUtils.SetActiveUI(groupX3,_multiplier >= 3);
	}
	
	void Setup()
	{
		_wheelRigidbody = wheel.GetComponent<Rigidbody>();
        // Drag on the rigidbody makes the wheel lose speed after the impulse, which lets
        // AutoSpin's speed check eventually pass.
        _wheelRigidbody.angularDrag = 0.25f;
		ResetText();
	}

	public override void MUpdate()
	{
		base.MUpdate();

		if(UI_Window_Loading.instance != null)
		{
			// While the loading window is open, the window's content stays hidden.
			SharedUtils.SetActiveUI(groupOnOff,!UI_Window_Loading.instance.IsOpen);
		}

		AutoSpin();
	}


	public void BtnClicked_Spin()
	{
		// The three guards block a new request while the wheel is turning, while a reward is being
		// shown, or after the spin allowance is used up.
		if(!_autoSpin && !_rewarding && _spinsRemaining > 0)
		{
			// The listener is added before the request is sent so the response cannot arrive
			// unheard; OnSpinResponse removes it after handling one reply.
			MessageDispatcher.AddListener("Network.gs",OnSpinResponse);
			NetworkManager.MakeRequest("gs", new string[0]);
    		AutoSpin();
		}
	}
	
	private void OnSpinResponse(IMessage inMsg)
	{
		DictionaryMessage msg = (DictionaryMessage)inMsg;
		bool success = (bool)msg["success"];
		// The spin result is stored even on failure, but only DoSpin and RewardCoroutine read it.
		_spinResult = (SpinResult)msg["spinResult"];
		
		if(success)
		{
			DoSpin();
		}
		else
		{
			WindowManager.QueuePopupOK(string.Empty, string.Empty);
		}
		
		MessageDispatcher.RemoveListener("Network.gs",OnSpinResponse);
	}
	
	private void DoSpin()
	{
		ResetText();
		HandleUI();
		
		_spinsRemaining--;
		
		_autoSpin = true;
    	_rndPrizeIdx = -1;
		
		// The prize slot is the last slot whose chest definition ID equals the server's prize
		// chest ID. If none matches, the index stays -1 and the wheel is not kicked, even though
		// the UI has already switched to its post-spin state.
		for(int i = 0; i < slots.Count; i++)
		{
			if(slots[i].prizeChestDefID == _spinResult.prizeChestDefId)
			{
				_rndPrizeIdx = i;
			}
		}
    	
		if(_rndPrizeIdx >= 0)
		{
	    	// Each slot index maps to 60 degrees, so index 2 gives a target Z angle of 120.
	    	_rotationOfPrize = _rndPrizeIdx * 60;
			_rotateTo = _rotationOfPrize;
        	_wheelRigidbody.isKinematic = false;
			// The rigidbody is made non-kinematic first so the negative impulse actually spins it.
			_wheelRigidbody.AddTorque(Vector3.forward * -_initialTorque, ForceMode.Impulse);
			Dbg.LogWarning(" REWARD ----------> " + slots[_rndPrizeIdx].reward);
		}
	}

	private void AutoSpin()
	{
		if(_autoSpin == true)
		{
			float vel = _wheelRigidbody.angularVelocity.z;
			Vector3 rot = wheel.localEulerAngles;
			float dif = Mathf.Abs(rot.z - _rotateTo);
			
			// The wheel stops when its Z angular velocity is above -2 (nearly stopped, since the
			// spin is negative) and its Euler Z angle is within 10 degrees of the target. Example:
			// target 120 and angle 115 passes the angle check.
			if(vel > -2f && dif < 10f)
			{
				_wheelRigidbody.angularVelocity = SharedUtils.Zero;
				// Setting the rigidbody kinematic freezes the wheel at its current angle. Starting
				// the coroutine clears _autoSpin, so this branch fires once per spin.
				_wheelRigidbody.isKinematic = true;
				StartCoroutine(RewardCoroutine());
			}
		}
	}
	
	private void ResetText()
	{
		labelGemsWon.text = string.Empty;
		labelDayMult.text = string.Empty;
		labalTotalGemsEarned.text = string.Empty;
	}
	
	private void OnGiftWindowClosed(UIWindow inWindow)
	{
		inWindow.OnCloseEvent.RemoveListener(OnGiftWindowClosed);
		
		Close();
	}
	
    private IEnumerator RewardCoroutine()
	{
		// Moving from _autoSpin to _rewarding keeps the spin button blocked while the results are
		// revealed.
		_autoSpin = false;
		_rewarding = true;
		
		if(_spinResult.chestType == EChestType.AVATAR_ACCESSORY || _spinResult.chestType == EChestType.DEN_ACCESSORY)
		{
			for(int i = 0; i < _spinResult.giftIds.Length; i++)
			{
				GiftInfo giftInfo;
				UserInfo.Me.gifts.TryGetValue(_spinResult.giftIds[i], out giftInfo);
				if(giftInfo != null)
				{
					throw new NotImplementedException("Need a way to have a close callback for gift window (MessageDispatcher?)");
				}
			}
		}
		else
		{
			Dbg.LogWarning("------------ REWARD START --------------- ");
			
			// Gems won come from the chart definition of the prize chest, while the total shown is
			// the gems value returned in the spin result.
			PrizeChestDef prizeChestDef = PrizeChestChartData.GetDefWithDefID(_spinResult.prizeChestDefId);
			int won = prizeChestDef.gems;
			string sWon = SharedUtils.FormatNumber(won);
			string sMultiplier = _multiplier.ToString();
			int total = _spinResult.gems;
			string sTotal = SharedUtils.FormatNumber(total);

			labelGemsWon.text = sWon;
			SharedUtils.SetActiveUI(groupGemsWon,true);
			UIUtils.PlayTweenGroup(gameObject,(int)UITweenGroupEntry.GROUPS.DailySpin_GemsWon,true,true);

			// The staggered waits reveal the values in sequence: gems won, then the multiplier
			// half a second later, then the total 1.5 seconds after that.
			yield return new WaitForSeconds(0.5f);
			
			labelDayMult.text = sMultiplier;
			SharedUtils.SetActiveUI(groupDayMult,true);
			UIUtils.PlayTweenGroup(gameObject,(int)UITweenGroupEntry.GROUPS.DailySpin_DayMult,true,true);

			yield return new WaitForSeconds(1.5f);

			labalTotalGemsEarned.text = sTotal;
			SharedUtils.SetActiveUI(groupTotalGemsEarned,true);
			UIUtils.PlayTweenGroup(gameObject,(int)UITweenGroupEntry.GROUPS.DailySpin_GemsTotal,true,true);

			Dbg.LogWarning("------------ REWARD COMPLETE --------------- ");
			
			// Spinning is allowed again only after the full reveal finishes.
			_rewarding = false;
		}
    }
	
	void HandleUI()
	{
		#region Pre Spin
		
		tweenGlowPreSpin.enabled = false;
		tweenArrowPreSpin.enabled = false;
		
		// The post-spin arrow takes over from the pre-spin arrow's current position and tweens up
		// to 200 minus that Y value. Example: a pre-spin arrow at Y 30 tweens from 30 to 170.
		float fromArrowLocalPosY = tweenArrowPreSpin.transform.localPosition.y;
		tweenArrowPostSpin.transform.localPosition = tweenArrowPreSpin.transform.localPosition;
		
		tweenArrowPreSpin.transform.localPosition = SharedUtils.Zero;
		tweenArrowPostSpin.from = tweenArrowPostSpin.transform.localPosition;
		tweenArrowPostSpin.to.y = 200 - fromArrowLocalPosY;
		
		buttonSpin.isEnabled = false;

		#endregion
		
		#region Post Spin Prep

		// The tweens are reset before playing so every spin replays them from their start values.
		tweenGlowPostSpin.ResetToBeginning();
		tweenSpinButtonPostSpin.ResetToBeginning();
		tweenArrowPostSpin.ResetToBeginning();
		
		#endregion
		
		#region Post Spin Play

		tweenGlowPostSpin.Play(true);
		tweenSpinButtonPostSpin.Play(true);
		tweenArrowPostSpin.Play(true);
		
		#endregion
	}
	
	/// <summary>
	/// Returns the wheel UI to its pre-spin look: result groups hidden, arrows zeroed, pre-spin
	/// tweens running, spin button enabled, and post-spin scale and glow alpha restored.
	/// </summary>
	private void ResetUI()
	{
		SharedUtils.SetActiveUI(groupGemsWon,false);
		SharedUtils.SetActiveUI(groupDayMult,false);
		SharedUtils.SetActiveUI(groupTotalGemsEarned,false);
		
		tweenArrowPostSpin.transform.localPosition = SharedUtils.Zero;
		tweenArrowPreSpin.transform.localPosition = SharedUtils.Zero;
		tweenArrowPreSpin.enabled = true;
		
		buttonSpin.isEnabled = true;
		
		tweenSpinButtonPostSpin.transform.localScale = SharedUtils.One;
		UIWidget tweenGlowPostSpinSprite = tweenGlowPostSpin.gameObject.GetComponent<UIWidget>();
		if(tweenGlowPostSpinSprite != null)
			tweenGlowPostSpinSprite.alpha = 1f;
		tweenGlowPreSpin.enabled = true;
	}

}
