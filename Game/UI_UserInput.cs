/*
 * Wraps a text field backed by either UIInput or a custom UIInputAJ and adds validation feedback
 * around it. MAwake picks the backend once, and the Text, focus, limit and label accessors forward
 * to it. SetState shows the yes, no or loading group, tweens the background height and swaps the
 * error message. In the YES state, a field with a button shows that button only when the height
 * tween completes. MUpdate keeps the tip, the clear button and the hide-when-active group in step
 * with focus and text. For a second after SetFocus, it also forces focus back to the field.
 */
using UnityEngine;
using DG.Tweening;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_UserInput : ManagedBehaviour {

	/// <summary>
	/// The tween script found on a parent. Whether it exists decides if the custom keyboard can be
	/// used.
	/// </summary>
	private 	UI_TweenForKeyboard				_keyboardTweenScript	= null;
	
	public 		UIInput							input					= null;
	public 		UIInputAJ						inputAJ					= null;
	public 		GameObject						groupClearInput			= null;

	private 	bool							_customKeyboard			= false;
	
	[RootSelectorAttribute("Localization Default", "LocalizationChartData", false, true)]
	public string				defaultLocalizationDefID 	= null;
	[RootSelectorAttribute("Localization Tip", "LocalizationChartData", false, true)]
	public string				instructionsLocalizationDefID= null;
	
	/// <summary>
	/// Seconds left during which MUpdate forces focus back to the field. SetFocus sets it to 1.
	/// </summary>
	private float				_focusTimer				= 0.0f;
	
	public GameObject			groupOffIfActive			= null;
	
	public 		TYPE						type						= TYPE.None;
	
	[Header("YesNo")]
	public 		GameObject					groupYes  					= null;
	public 		GameObject					groupNo  					= null;
	public 		GameObject					groupLoading  				= null;
	public 		GameObject					groupYesNo					= null;
	public 		GameObject					groupError					= null;
	public 		UILabel						labelError					= null;
	
	[Header("Instructions/Tips")]
	public 		GameObject					groupInstructions			= null;
	private 	UILabel						_labelInstructions			= null;
	private 	bool						_hasInstructions			= false;
	
	[Header("Tweening")]
	public 		UISprite					spriteBG					= null;
	public 		int							bgHeightDefault				= 0;
	public 		int							bgHeightWithButton			= 0;
	public 		GameObject					groupToTween				= null;
	
	[Header("HasButton")]
	private bool 						_hasButton 					= false;
	public GameObject					button 						= null;
	
	[Header("Option To Hide Input")]
	public 		GameObject 					groupHiddenInputOn			= null;
	private 	bool 						_hidingInput	 			= false;

	private STATE 						_currentState;
	public STATE CurrentState
	{
		get{return _currentState;}
	}

	public string Text
	{
		get
		{
			if (_customKeyboard)
				return inputAJ.value;
			else
				return input.value;
		}
		set
		{
			if (_customKeyboard)
				inputAJ.text = value;
			else
				input.value = value;
		}
	}

	public bool IsSelectedOrFocused
	{
		get
		{
			if (_customKeyboard)
				return inputAJ.isFocused;
			else
				return input.isSelected;
		}

		set
		{
			if (_customKeyboard)
				inputAJ.isFocused = value;
			else
				input.isSelected = value;
		}
	}

	public int CharacterLimit
	{
		set
		{
			if (_customKeyboard)
				inputAJ.characterLimit = value;
			else
				input.characterLimit = value;
		}
	}

	public UILabel Label
	{
		get
		{
			if (_customKeyboard)
				return inputAJ.label;
			else
				return input.label;
		}
		set
		{
			if (_customKeyboard)
				inputAJ.label = value;
			else
				input.label = value;
		}
	}

	private string _currentError;
	private float transTime				= 0.25f;	// time it takes to yank the usually-closed box
	private Ease easeType				= Ease.InOutCubic;
	public string DefaultID
	{
		get {return defaultLocalizationDefID;}
		set
		{
			// A null or empty value is ignored, so the previous ID stays in place.
			if (!string.IsNullOrEmpty(value))
			{
				if (input)
					input.defaultTextDefID = value;

				if (inputAJ)
					inputAJ.defaultTextDefID = value;

				defaultLocalizationDefID = value;
			}
		}
	}

	public enum STATE
	{
		NONE,
		NO,
		YES,
		LOADING
	}
	
	public enum TYPE
	{
		None,
		Username,
		Password
	}
	
	public override void MAwake()
	{
		base.MAwake();

		// This is worked out once. Assigning button later does not make ToggleButton show it.
		_hasButton = (button != null);
		ToggleButton(false);
		SetInstructionsIfNeeded();
		
		
		SharedUtils.SetActiveUI(groupLoading, false);
		SharedUtils.SetActiveUI(groupNo, false);
		SharedUtils.SetActiveUI(groupYes, false);
		SharedUtils.SetActiveUI(groupInstructions, false);
		
		
		
		_keyboardTweenScript = gameObject.GetComponentInParent<UI_TweenForKeyboard>();

		// Without a parent tween script, _customKeyboard stays false, UIInput is used, and both
		// inputs keep their inspector enabled state.
		if (_keyboardTweenScript)
		{
			_customKeyboard = KeyboardManager.CustomKeyboardAvailable && !_keyboardTweenScript.forceIOSKeyboard;

			if (input)
				input.enabled = !_customKeyboard;

			if (inputAJ)
				inputAJ.enabled = _customKeyboard;
		}


		// Runs the serialized ID through the setter so both inputs receive it.
		DefaultID = defaultLocalizationDefID;
		if (type == TYPE.Password)
		{
			// Password and username fields take their length limit from the global chart. Type
			// None keeps the input's own limit.
			CharacterLimit = GlobalChartData.GetIntWithDefID("17487", 0);
		}
		else if (type == TYPE.Username)
		{
			CharacterLimit = GlobalChartData.GetIntWithDefID("17485", 0);
		}
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		// Clears the keep-open flag that SetFocus sets, so the keyboard is not held open after
		// this field is gone.
		if (SingletonManagerBase<KeyboardManager>.instance != null && SingletonManagerBase<KeyboardManager>.instance.alwaysStayOpen)
		{
			SingletonManagerBase<KeyboardManager>.instance.alwaysStayOpen = false;
		}
	}

	public override void MUpdate()
	{
		base.MUpdate();
		// The tip shows only while the field has focus, a tip exists and the state is not YES.
		SharedUtils.SetActiveUI(groupInstructions, IsSelectedOrFocused && _hasInstructions && CurrentState != STATE.YES);
		
		if (groupClearInput != null)
		{
			// The clear button appears as soon as one character has been entered.
			SharedUtils.SetActiveUI(groupClearInput, Text.Length > 0);
		}
		
		
		if (_focusTimer > 0.0f)
		{
			// For example, after SetFocus this reasserts focus on every frame for about one
			// second.
			_focusTimer -= Time.deltaTime;
			
			// reset focus back to us if we're in isSelected
			IsSelectedOrFocused = true;
		}
		
		// turn off the box until u actually type to keep it small
		if (groupOffIfActive != null && groupClearInput != null)
		{
			// The group hides while the field has focus or the clear button is showing. The clear
			// button's state was updated a few lines earlier in the same frame.
			SharedUtils.SetActiveUI(groupOffIfActive, !IsSelectedOrFocused && !groupClearInput.activeSelf);
		}
	}
	
	public void SetState(STATE inState, string inErrorDefID = null)
	{
		// The button is hidden first. It comes back only through the completion callback of the
		// YES tween.
		ToggleButton(false);
		
		
		SharedUtils.SetActiveUI(groupNo,	inState == STATE.NO);
		SharedUtils.SetActiveUI(groupYes,   inState == STATE.YES);
		SharedUtils.SetActiveUI(groupLoading,inState == STATE.LOADING);
		
		// NONE, LOADING and NO all shrink the background to its default height.
		if (inState == STATE.NONE)
		{
			TweenWindowHeight(false);
		}
		else if (inState == STATE.LOADING || inState == STATE.NO)
		{
			TweenWindowHeight(false);
		}else if(inState == STATE.YES)
		{
			
			// just tween the plate if you dont have the run button
			TweenWindowHeight(_hasButton);
		}
		
		_currentState = inState;

		// The error display changes only when the ID changes. A null or empty ID hides it, and
		// repeating the same ID does nothing.
		if (_currentError != inErrorDefID)
		{
			bool showError = !string.IsNullOrEmpty(inErrorDefID);
			ToggleError(showError, inErrorDefID);
			_currentError = inErrorDefID;
		}

	}
	
	public void SetAllOff()
	{
		SharedUtils.SetActiveUI(groupYes,   false);
	 	SharedUtils.SetActiveUI(groupNo,  false); 
	}
	
	void TweenWindowHeight(bool inValue)
	{
		
		if (inValue)
		{
			// When the tween completes it calls ToggleButton(true). That still requires the YES
			// state, so the button stays hidden if the state changed during the 0.25-second tween.
			DOTween.To(()=> spriteBG.height, x=> spriteBG.height = x,  bgHeightWithButton, transTime).SetEase(easeType).OnComplete(()=>ToggleButton(true));
		}else
		{
			DOTween.To(()=> spriteBG.height, x=> spriteBG.height = x,  bgHeightDefault, transTime).SetEase(easeType);
		}
		
	}
	
	
	
	public void SetInstructionsIfNeeded()
	{
		
		if (!string.IsNullOrEmpty(instructionsLocalizationDefID))
		{
			string text = LocalizationChartData.GetString(instructionsLocalizationDefID);
			
			// A chart result of "-1" counts as having no instructions.
			if (text == "-1")
			{
				_hasInstructions = false;
				return;
			}
			
			_hasInstructions = true;
			// groupInstructions must be assigned whenever an instructions ID is set.
			_labelInstructions = groupInstructions.GetComponentInChildren<UILabel>();
			
			if (_labelInstructions)
			{
				_labelInstructions.text = text;
			}
		}
	}
	
	public void ToggleButton(bool inValue)
	{
		if (_hasButton)
		{
			// A request to show the button is honoured only in the YES state.
			if (inValue && CurrentState == STATE.YES)
			{
				SharedUtils.SetActiveUI(button.gameObject, true);
			}
			else
			{
				SharedUtils.SetActiveUI(button.gameObject, false);
			}
		}
	}
	
	public void ToggleError(bool inValue, string inDefID = null)
	{
		SharedUtils.SetActiveUI(groupError, inValue);
		
		if (inValue)
		{
			labelError.text = LocalizationChartData.GetString(inDefID);
		}
	}
	
	
	public void ToggleHideInput()
	{
		SetHideInput(!_hidingInput);
	}
	
	public void SetHideInput(bool inValue)
	{
		_hidingInput = inValue;

		// Both inputAJ and input must be assigned here, unlike in SetCharLimit and SetColor, which
		// check each one.
		inputAJ.hideCharactersWithAsterisks = inValue;
		input.hideInput = inValue;
		
		if (groupHiddenInputOn != null)
		{
			SharedUtils.SetActiveUI(groupHiddenInputOn, inValue);
		}
	}

	public void SetFocus()
	{
		// This keeps the keyboard open until MOnDestroy clears the flag.
		SingletonManagerBase<KeyboardManager>.instance.alwaysStayOpen = true;
		
		UICamera.selectedObject = gameObject;
		
		_focusTimer = 1f;
	}
	
	/// <summary>
	/// Clears the text and returns to NONE. Any error that is showing is hidden, because the null
	/// ID differs from it.
	/// </summary>
	public void Reset()
	{
		Text = string.Empty;
		SetState(STATE.NONE, null);
	}
	
	public void UpdateLabel()
	{
		input.UpdateLabel();
		inputAJ.Init(true);
	}

	// Button Callback

	public void BtnClicked_ClearInput()
	{
		Reset();
	}

	// Colors

	public void SetCharLimit(int inValue)
	{
		// Sets the limit on both inputs whichever one is active, skipping any that is unassigned.
		if (input)
			input.characterLimit = inValue;

		if (inputAJ)
			inputAJ.characterLimit = inValue;
	}

	public void SetColor(Color inColor)
	{
		if (inputAJ)
			inputAJ.activeTextColor = inColor;

		if (input)
			input.activeTextColor = inColor;
	}
}
