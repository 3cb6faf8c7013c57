/*
 * Inspector-authored data describing keys, rows and layouts. KeyboardKeyInfo classifies a key by
 * its command and gives the text a Letter key types. Rows group keys with a width and
 * justification, and layouts select rows per keyboard type.
 */
using UnityEngine;
using System.Collections.Generic;

/// Key info Object
[System.Serializable]
public class KeyboardKeyInfo
{
	/// Grid options
	public string 				keyString;
	/// <summary>
	/// Shifted text. When it is empty, GetString falls back to keyString.
	/// </summary>
	public string 				keyString_alt;
	public KeyboardKeyCommand   command;
	public float				sizeMult = 1;
	public KeyboardSkinID		skinIconID;

	/// Internal
	[System.NonSerialized]  public bool isPopupKey;
	/// Flags
	public bool					isTypeable = true;

	/// Popup Keys
	public List<string> 		popupKeyList = new List<string>();
	public List<string> 		altPopupKeyList = new List<string>();

	/// <summary>
	/// Returns text only for Letter keys. With keyString "a" and keyString_alt "A", shifted gives
	/// "A" and unshifted gives "a". With an empty alt string, shifted also gives "a". An empty
	/// keyString unshifted gives null.
	/// </summary>
	public string	GetString( bool inShifted )
	{
		if( IsLetter == false )
			return null;
		
		string returnString = null;

		if( inShifted == true )
		{
			if( string.IsNullOrEmpty( keyString_alt ) == false )
			{
				returnString = keyString_alt;
			}
			else
			{
				returnString = keyString;
			}
		}
		else
		{
			if( string.IsNullOrEmpty( keyString ) == false )
			{
				returnString = keyString;
			}
		}

		return returnString;
	}

	public bool IsLetter
	{
		get
		{
			return command == KeyboardKeyCommand.Letter;
		}
	}

	public bool IsRepeater
	{
		get
		{
			return command == KeyboardKeyCommand.Backspace;
		}
	}

	/// <summary>
	/// Constant false, so on release the touch handler clicks every key except shift.
	/// </summary>
	public bool IsHoldable
	{
		get
		{
			return 
			false;
		}
	}

	public bool IsShift
	{
		get
		{
			return command == KeyboardKeyCommand.Shift;
		}
	}

	/// <summary>
	/// Only popupKeyList counts here. A key with only altPopupKeyList entries isn't a popup key.
	/// </summary>
	public bool IsPopup
	{
		get
		{
			return popupKeyList.Count > 0;
		}
	}

	/// <summary>
	/// Only the shift key accepts a double tap.
	/// </summary>
	public bool IsDoubleTappable
	{
		get
		{
			return 
				command == KeyboardKeyCommand.Shift;
		}
	}
}

[System.Serializable]
public class KeyboardRow
{
	public enum EJustification
	{	
		Right,
		Center
	}

	public int 							keyWidth;
	public EJustification 				justification;
	public List<KeyboardKeyInfo> 		keys;
}

/// Keyboard Layout
[System.Serializable]
public class KeyboardLayout
{
	public KeyboardType 				layoutType;

	[Header("Outer Rows")]
	public List<KeyboardRow> 			topRow;
	public List<KeyboardRow> 			bottomRow;

	[Header("Middle Rows")]
	public bool 						useMiddleRowsInsteadOfBaseRows;

	public List<KeyboardRow>			middleRow1;
	public List<KeyboardRow>			middleRow2;
	public List<KeyboardRow>			middleRow3;
}
