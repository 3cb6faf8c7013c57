using UnityEngine;
using System;
using System.Collections.Generic;

// Summary:
//     List of supported platform sent in headers when using analytics service (Jio).
public enum EEditorPlatform
{
	
	// Summary:
	//     Mobile.
	MOBILE,
	// Summary:
	//     Standalone.
	STANDALONE,
	// Summary:
	//     Console.
	CONSOLE,
	// Summary:
	//     WebPlayer.
	WEBPLAYER
}
