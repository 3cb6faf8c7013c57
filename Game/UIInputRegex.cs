/*
 * Filters an NGUI input field as the user types by deleting every character the pattern matches.
 * The pattern is a string read from global chart data under a def ID chosen by the input type, so
 * Start waits for that chart to load; until then Validate does nothing. UIInput is used when set,
 * otherwise UIInputAJ.
 */
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIInputRegex : MonoBehaviour {

	/// <summary>
	/// Unity serializes this field by number, so changing a value changes what existing components
	/// select.
	/// </summary>
	private enum RegexInputType
	{
		UserNameCreate	= 0,
		UserNameEnter	= 3,
		Chat			= 1,
		Email			= 2,
		Redemption		= 4,
		PackName		= 5,
	}

	[SerializeField]
	private UIInput                 _input;
	[SerializeField]
	private UIInputAJ               _inputAJ;
	[SerializeField]
	private RegexInputType          _regexType;
	
	private Regex                   _regex;
	
	private string Value
	{
		get
		{
			if( _input != null )
            {
                return _input.value;

            }
			if( _inputAJ != null )
			{
				return _inputAJ.value;

			}
			return string.Empty;
		}
		set
		{
			if( _input != null )
            {
                _input.value = value;
            }
			else if( _inputAJ != null )
			{
				_inputAJ.value = value;
			}
		}
	}
	
	// Unity Methods 
	void Awake()
	{
		if( _input != null )
        {
			// Insert allows us to have our event first before the UIInput object
			_input.onChange.Insert( 0, new EventDelegate( OnInputChanged ) );
		}
		else if( _inputAJ != null )
		{
          	// Insert allows us to have our event first before the UIInput object
			_inputAJ.onChange.Insert( 0, new EventDelegate( OnInputChanged ) );
        }
	}
	
	IEnumerator Start()
	{
		while( ChartDataObject<GlobalDef,GlobalChartData>.instance == null ) 
		{
			yield return null;
		}
		_regex  = new Regex( GetRegexPattern() );
		Validate();
	}
	
	/// <summary>
	/// Picks up whichever input components share this object when the component is added or reset
	/// in the editor.
	/// </summary>
	private void Reset()
    {
        _input = GetComponent<UIInput>();
        _inputAJ = GetComponent<UIInputAJ>();
	}
	
	// Helper Methods 
	
	private void OnInputChanged()
	{
		Validate();
	}
	
	private void Validate()
	{
		if( _regex == null )
		{
			return;
		}
		// Deletes every match, so the pattern describes the characters that are not allowed.
		string newValue = _regex.Replace(Value, string.Empty);
		
		switch( _regexType )
		{
		// New user names keep their first character as typed and lower the rest, e.g. "JoHN"
		// becomes "John".
		case RegexInputType.UserNameCreate:
			if( newValue.Length > 0 )
			{
				newValue = newValue[ 0 ] + newValue.Substring( 1 ).ToLower();
			}
			break;
		}

		// Avoids rewriting the field when nothing was removed.
		if( Value != newValue )
		{
			Value = newValue;
		}
	}
	
	private string GetRegexPattern()
	{
		string defId = string.Empty;
		switch( _regexType )
		{
		case RegexInputType.Chat:
			defId = "18136";
			break;
		case RegexInputType.UserNameCreate:
		case RegexInputType.UserNameEnter:
			defId = "3158";
			break;
		case RegexInputType.Email:
			defId = "17486";
			break;
		case RegexInputType.Redemption:
			defId = "32663";
			break;
		case RegexInputType.PackName:
			defId = "45623";
			break;
		}
		
		return GlobalChartData.GetStringWithDefID( defId );
	}
}
