/*
 * Checks whether any command-line argument contains a fixed launch marker and, if none does, shows
 * a window listing every argument with an OK button that quits. IsValid must run first, because it
 * fills CommandArgs and sets the flags OnGUI reads; until then OnGUI draws nothing.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CommandLineChecker : MonoBehaviour {

	private string LaunchArgument = "AnimalJam-PlayWild!";
	
	List<string> CommandArgs; 
	
	private bool _commandLineChecked = false;
	private bool _commandFailed = false;
	
	private string _resolution;
	
	private Rect windowRect0 = new Rect(Screen.width * 0.5f - windowSize.x * 0.5f, Screen.height * 0.5f - windowSize.y * 0.5f, windowSize.x, windowSize.y);
	private static Vector2 windowSize = new Vector2(250, 150);
	
	void GetCommandLineArgs()
	{
		// Cached after the first call, so later IsValid calls reuse the same list.
		if( CommandArgs != null ) return;
		string[] arglist = Environment.GetCommandLineArgs();
		
		CommandArgs = new List<string>();

		foreach( string word in arglist )
		{
			CommandArgs.Add( word );
		}
	}

	bool ValidLaunchArg()
	{
		bool validArgs = false;
		
		foreach( string arg in CommandArgs )
		{
			// A substring match, so the marker may sit inside a longer argument.
			if( arg.Contains( LaunchArgument ) ) 
			{ 
				validArgs = true;
			}
		}
		
		return validArgs;
	}

	void GUICommandLineCheckingFailed()
	{
		// GUILayout.Window returns the possibly dragged rect, and storing it keeps the window
		// where the user left it.
		windowRect0 = GUILayout.Window(0, windowRect0, WindowFunction, "Launch argument fails!" );
	}

	void WindowFunction(int id)
	{
		GUILayout.Label( "Launch [Animal Jam - Play Wild!] with the Launcher! Application will now quit!" );

		for( int i = 0; i < CommandArgs.Count; i++ )
		{
			GUILayout.Label( "arg" + i.ToString() + " - " + CommandArgs[i] );
		}

		if( GUILayout.Button("OK") )
		{
			Application.Quit();
		}
	}

	public bool IsValid()
	{
		GetCommandLineArgs();
		bool valid = false;
		
		if( ValidLaunchArg() )
			valid = true;
		else
		{	
			_commandFailed = true;
			valid = false;
		}
		
		_commandLineChecked = true;
		return valid;
	}

	void OnGUI()
	{
		if( !_commandLineChecked ) return;
		
		if( _commandFailed )
		{	
			GUICommandLineCheckingFailed();
		}
	}
}
