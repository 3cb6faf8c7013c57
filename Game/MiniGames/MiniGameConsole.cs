using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;



using UnityEngine;



using DG.Tweening;

namespace MiniGames
{
    /// <summary>
    /// Console window that is toggled with activateKey and runs commands gathered by reflection
    /// from itself and from MiniGameBase.baseInstance.
    /// </summary>
    public class MiniGameConsole : MonoBehaviour
	{
		public KeyCode activateKey = KeyCode.BackQuote;
		public Color backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);
		public Color inputTextColor = new Color(1.0f, 1.0f, 1.0f, 0.75f);
		public Color outputTextColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);
		public Color scrollBarBackgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.3607843f);
		public Color scrollBarThumbColor = new Color(0.375f, 0.375f, 0.375f, 0.375f);
		public int inputTextSize = 14;
		public int inputTextHeight = 16;
		public int maxVisibleLinesInOutput = 10;
		public int outputTextSize = 12;
		public int outputTextLineHeight = 14;
		public int consolePadding = 4;
		public bool hideUIHierarchy = true;
		public Font font;

		private class ConsoleGUI
		{
			public GameObject root;
			public Canvas canvas;
			public UnityEngine.UI.Image background;
			public UnityEngine.UI.Text inputText;
			public UnityEngine.UI.Text inputCarrot;
			public UnityEngine.UI.Text outputText;
			public UnityEngine.UI.Image scrollBar;
			public UnityEngine.UI.Image scrollThumb;
		}

		ConsoleGUI _console;
		List<string> _output;
		List<string> _commandHistory;
		List<CommandInfo> _commandInfos = new List<CommandInfo>();
		bool _opened;
		/// <summary>
		/// Index into _commandHistory, where 0 is the newest entry because entries are inserted at
		/// the front. A value of -1 means no history entry is being shown.
		/// </summary>
		int _historyIndex;
		/// <summary>
		/// Caret position within _input. A value of -1 means the caret sits at the end of the text,
		/// and new characters are appended there.
		/// </summary>
		int _insertIndex;
		/// <summary>
		/// Index one past the last visible output line. Once scrolling is active it is clamped to
		/// the range maxVisibleLinesInOutput to _output.Count, so a full page always has lines to
		/// show.
		/// </summary>
		int _outputVisibleIndex;
		string _input;

		public virtual void Start()
		{
			_commandHistory = new List<string>();
			_output = new List<string>();
			_outputVisibleIndex = 0;
		}

		void LateUpdate()
		{
			// Unity auto-selects any UI elements that are clicked on, in this case we want to always de-select
			// so that the user can keep entering text into console and not have the UI steal input away.
			if (_opened)
			{
				UICamera.selectedObject = null;
			}
		}

		void Update()
		{
			if (Input.GetKeyDown(activateKey))
			{
				if (_opened == false)
				{
					OpenConsole();
				}
				else
				{
					CloseConsole();
				}
			}
			else if (_opened == true)
			{
				if (Input.GetKeyDown(KeyCode.UpArrow))
				{
					// Older entries have higher indexes. With an empty history, Count - 1 is -1,
					// so the index stays at -1 and the input is left unchanged.
					_historyIndex = Mathf.Min(_historyIndex + 1, _commandHistory.Count - 1);
					if (_historyIndex >= 0)
					{
						_input = _commandHistory[_historyIndex];
					}
					_insertIndex = -1;
				}
				else if (Input.GetKeyDown(KeyCode.DownArrow))
				{
					// Stepping down past the newest entry returns to an empty input line instead
					// of stopping on history.
					if (_historyIndex <= 0)
					{
						_input = string.Empty;
						_historyIndex = -1;
					}
					else
					{
						_historyIndex--;
						if (_historyIndex >= 0)
						{
							_input = _commandHistory[_historyIndex];
						}
					}
					_insertIndex = -1;
				}
				else if (Input.GetKeyDown(KeyCode.LeftArrow))
				{
					if (_insertIndex > 0)
					{
						_insertIndex = Mathf.Max(_insertIndex - 1, 0);
					}
					else if (_insertIndex < 0)
					{
						// Moving left from the end-of-text state lands on the last character. For
						// "abc" the caret goes to index 2.
						_insertIndex = _input.Length > 0 ? (_input.Length - 1) : -1;
					}
				}
				else if (Input.GetKeyDown(KeyCode.RightArrow))
				{
					if (_insertIndex >= 0 && _insertIndex < _input.Length - 1)
					{
						_insertIndex++;
					}
					else
					{
						// Moving right from the last character returns to the end-of-text state of
						// -1, not to Length.
						_insertIndex = -1;
					}
				}
				else if (Input.GetMouseButtonDown(1))
				{
					// right click to paste clip board
					AddToInputText(GUIUtility.systemCopyBuffer);
				}
				else if (Input.GetKeyDown(KeyCode.Delete))
				{
					if (_input.Length > 0)
					{
						//remove the next character from the input string at the cursor position
						if (_insertIndex >= 0 && _insertIndex < _input.Length)
						{
							// This removes the character under the caret. For "abcd" with the
							// caret at 1 the result is "acd".
							_input = _input.Substring(0, _insertIndex) + _input.Substring(_insertIndex + 1, (_input.Length - (_insertIndex + 1)));
						}
						if (_insertIndex >= _input.Length)
						{
							_insertIndex = -1;
						}
					}
				}
				else if (Input.GetKeyDown(KeyCode.PageUp))
				{
					if (_output.Count > maxVisibleLinesInOutput)
					{
						// A page moves one line less than a full screen, so one line stays in view
						// for context. The lower clamp keeps a full screen of lines visible.
						_outputVisibleIndex = Mathf.Clamp(_outputVisibleIndex - (maxVisibleLinesInOutput - 1), maxVisibleLinesInOutput, _output.Count);
					}
				}
				else if (Input.GetKeyDown(KeyCode.PageDown))
				{
					if (_output.Count > maxVisibleLinesInOutput)
					{
						_outputVisibleIndex = Mathf.Clamp(_outputVisibleIndex + (maxVisibleLinesInOutput - 1), maxVisibleLinesInOutput, _output.Count);
					}
				}
				else
				{
					AddToInputText(Input.inputString);
				}

				// update scroll bar if the amount of text in the output is greater than can be displayed
				if (_output.Count > maxVisibleLinesInOutput)
				{
					_console.scrollBar.gameObject.SetActive(true);

					// output area height
					float scrollAreaHeight = maxVisibleLinesInOutput * outputTextLineHeight;

					// thumb size
					float thumbHeight = Mathf.Max(scrollAreaHeight * ((float)maxVisibleLinesInOutput / (float)_output.Count),  8); // minimum thumb height = 8
					_console.scrollThumb.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, thumbHeight);

					// thumb position
					float scrollBarPosition = scrollAreaHeight * 0.5f - thumbHeight * 0.5f;
					// t is 0 at the oldest full page and 1 at the newest. The thumb moves from the
					// top of the area (positive y) down to the bottom.
					float thumbPosition = Mathf.Lerp(scrollBarPosition, -scrollBarPosition, ((float)(_outputVisibleIndex - maxVisibleLinesInOutput) / (float)(_output.Count - maxVisibleLinesInOutput)));

					_console.scrollThumb.rectTransform.anchoredPosition = new Vector2(0.0f, thumbPosition);

					// scroll wheel scrolls the console
					float mWheelDelta = Input.GetAxis("Mouse ScrollWheel");

					// calculate screen lines per mouse wheel 'click'
					int scrollLinesPerWheelTick = Mathf.RoundToInt(mWheelDelta / 0.1f);
					if (scrollLinesPerWheelTick != 0)
					{
						_outputVisibleIndex = Mathf.Clamp(_outputVisibleIndex - scrollLinesPerWheelTick, maxVisibleLinesInOutput, _output.Count);
					}
				}
				else
				{
					_console.scrollBar.gameObject.SetActive(false);
				}

				// update text displays
				_console.inputText.text = "  " + _input;
				StringBuilder builder = new StringBuilder();
				// The spaces are one longer than the input so the caret can also sit after the
				// last character. The ">" prefix lines these spaces up with the two leading spaces
				// of inputText.
				builder.Append(' ', _input.Length + 1);
				int index = _insertIndex >= 0 ? _insertIndex : _input.Length;

				//flashing caret effect
				if (Mathf.Repeat(Time.time, 1.5f) < 0.75f)
				{
					builder[index] = '|';
				}
				_console.inputCarrot.text = ">" + builder.ToString();

				// blank the output
				_console.outputText.text = string.Empty;

				if (_output.Count > 0)
				{
					// When there is less output than one page, every line is shown. This relies on
					// _outputVisibleIndex equalling _output.Count in that case.
					int numVisibleLines = (_output.Count < maxVisibleLinesInOutput) ? _output.Count : maxVisibleLinesInOutput;
					for (int i = _outputVisibleIndex - numVisibleLines; i < _outputVisibleIndex; i++)
					{
						if (i > _outputVisibleIndex - numVisibleLines)
						{
							_console.outputText.text += "\n";
						}

						_console.outputText.text += _output[i];
					}
				}
			}

		}

		void AddToInputText(string inStr)
		{
			char keyChar;
		
			for(int i=0; i<inStr.Length; i++)
			{
				keyChar = inStr[i];
				// Input.inputString reports backspace as the character 8 instead of a key code.
				if (keyChar == 8) // backspace
				{
					if (_input.Length > 0)
					{
						// if we are at default insert point, remove character at end of string
						if (_insertIndex < 0)
						{
							_input = _input.Remove(_input.Length - 1);
						}
						// if we are not at beginning
						else if (_insertIndex > 0)
						{
							_input = _input.Substring(0, _insertIndex - 1) + _input.Substring(_insertIndex, (_input.Length - _insertIndex));
							_insertIndex--;
						}
					}
				}
				else if (keyChar == '\n' || keyChar == '\r') // enter/return
				{
					// split by , to allow command chaining
					string[] commands = _input.Split(new char[] { ',' });

					// add to the input history
					_commandHistory.Insert(0, _input);
					_historyIndex = -1;
					_insertIndex = -1;

					// handle multiple commands
					for (int iCmd = 0; iCmd < commands.Length; iCmd++)
					{
						// trim off any whitespace and break into space separated sub-strings
						string currCmd = commands[iCmd].Trim();
						// Repeated spaces create empty arguments, which count toward the parameter
						// count.
						string[] inputSplit = currCmd.Split(new char[] { ' ' });

						// handle the command
						string msg = HandleCommand(inputSplit);

						// add to the input and output list (if there are any contents)
						if (string.IsNullOrEmpty(msg) == false)
						{
							string[] splitLineFeeds = msg.Split(new char[] { '\n' });
							foreach (string line in splitLineFeeds)
							{
								_output.Add(line);
								// Every new line snaps the view back to the newest output.
								_outputVisibleIndex = _output.Count;
							}
						}
						else
						{
							// A command that returns null or empty, such as /clear, echoes the
							// typed text instead.
							_output.Add(currCmd);
							_outputVisibleIndex = _output.Count;
						}
					}

					// clear the input string
					_input = string.Empty;
					// After Enter the background is resized to the new number of visible lines.
					ResizeBackground();
				}
                else if (char.IsLetterOrDigit(keyChar) || char.IsPunctuation(keyChar) || char.IsWhiteSpace(keyChar))
                {
                    // append at end
                    if (_insertIndex < 0 || _insertIndex >= _input.Length)
                    {
                        _input += keyChar;
                    }
                    // insert the character at this point
                    else
                    {
                        _input = _input.Insert(_insertIndex, keyChar.ToString());
                        _insertIndex++;
                    }
                }
			} //end for each char in inStr
		}

		void OpenConsole()
		{
		}

		//
		// Build a List of commands by looking for all methods (static and non-static) with the Attribute,
		// then pairing them up with a target object for later invokation
		//
		void BuildCommandInfoList()
		{
			_commandInfos.Clear();

			// first handle the local class commands
			MonoBehaviour mono = this;
			IEnumerable<MemberInfo> info = mono.GetType().GetMembers(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy).Where(o => Attribute.IsDefined(o, typeof(MGConsoleCommandAttribute)));
			foreach (var member in info)
			{
				// This assumes the attribute is only placed on methods; any other member gives a
				// null here.
				var methodInfo = member as MethodInfo;
				ParameterInfo[] parameters = methodInfo.GetParameters();

				object[] attrib = member.GetCustomAttributes(typeof(MGConsoleCommandAttribute), false);
				MGConsoleCommandAttribute cmdAttribute = attrib[0] as MGConsoleCommandAttribute;
				string[] commands;
				// An empty command list falls back to the member's own name.
				if (cmdAttribute.cmdStrings.Length > 0)
				{
					commands = cmdAttribute.cmdStrings;
				}
				else
				{
					commands = new string[] { member.Name };
				}

				_commandInfos.Add(new CommandInfo(this, commands, methodInfo, parameters));
			}

			// next, search the mini game base instance for commands that use the MGConsoleCommandAttribute
			if (MiniGameBase.baseInstance != null)
			{
				mono = MiniGameBase.baseInstance;
				info = mono.GetType().GetMembers(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy).Where(o => Attribute.IsDefined(o, typeof(MGConsoleCommandAttribute)));
				foreach (var member in info)
				{
					var methodInfo = member as MethodInfo;
					ParameterInfo[] parameters = methodInfo.GetParameters();

					object[] attrib = member.GetCustomAttributes(typeof(MGConsoleCommandAttribute), true);
					MGConsoleCommandAttribute cmdAttribute = attrib[0] as MGConsoleCommandAttribute;
					string[] commands;
					if (cmdAttribute.cmdStrings != null && cmdAttribute.cmdStrings.Length > 0)
					{
						commands = cmdAttribute.cmdStrings;
					}
					else
					{
						commands = new string[] { member.Name };
					}

					_commandInfos.Add(new CommandInfo(mono, commands, methodInfo, parameters));
				}

				// convert fields with the MGConsoleFieldAttribute to a command that sets the field value
				info = mono.GetType().GetMembers(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy).Where(o => Attribute.IsDefined(o, typeof(MGConsoleFieldAttribute)));
				foreach (var member in info)
				{
					var fInfo = member as FieldInfo;
					// A field command is named after the field and takes exactly one value. That
					// value is converted with Convert.ChangeType, so only IConvertible target
					// types work.
					var commands = new string[] { fInfo.Name };

					_commandInfos.Add(new CommandInfo((string inValueString) =>
					{
						fInfo.SetValue(mono, Convert.ChangeType(inValueString, fInfo.FieldType));
					}, commands));
				}
			}

			//sort the command array alphabetically for the help command
			// this makes the help printout much more readable
			_commandInfos.Sort(delegate(CommandInfo a, CommandInfo b) { return a.CmdStrings[0].CompareTo(b.CmdStrings[0]); });
		}

		void CloseConsole()
		{
			if (_console != null)
			{
				// The panel slides down by its own height before it is hidden. _opened stays true
				// until the tween completes.
				_console.background.transform.DOMoveY(-GetBackgroundHeight(), 0.25f, false)
					.OnComplete(() =>
					{
						_console.root.SetActive(false);
						_opened = false;
					});
			}
		}

		float GetBackgroundHeight()
		{
			int numVisibleLines = (_output.Count < maxVisibleLinesInOutput) ? _output.Count : maxVisibleLinesInOutput;
			float outputLineHeights = numVisibleLines * outputTextLineHeight;
			// Example: 10 lines at 14 each, plus 16 for input and 4 padding on each side, gives
			// 140 + 16 + 8 = 164.
			float result = inputTextHeight + outputLineHeights + (consolePadding * 2.0f);
			return result;
		}

		void ResizeBackground()
		{
			float height = GetBackgroundHeight();
			_console.background.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
		}

		/// <summary>
		/// The returned text goes to output. Invalid input returns an error string, but conversion
		/// or invocation exceptions for method commands are not caught here.
		/// </summary>
		string HandleCommand(string[] inCommandData)
		{
			// make the command lowercase, so it is case-insensitive
			string command = inCommandData[0].ToLower();

			CommandInfo cmdInfo = GetCommandInfo(command);

			if (cmdInfo == null)
			{
				return "ERROR! " + command + " is not a valid command";
			}

			// commands can be either static or class (requires an instance to be set), we use invoke here
			if (cmdInfo.CustomAction != null)
			{
				// Field commands require exactly one value after the name.
				if (inCommandData.Length != 2)
				{
					return "ERROR! invalid number of parameters";
				}
				try
				{
					cmdInfo.CustomAction(inCommandData[1]);
				}
				catch (Exception ex)
				{
					return "Error! there was a problem executing this command (" + ex.Message + ")";
				}
			}
			else
			{
				// The argument count must exactly match the method's parameter count. There are no
				// optional parameters.
				if (cmdInfo.ParameterInfos.Length != (inCommandData.Length - 1))
				{
					return "ERROR! invalid number of parameters";
				}

				object[] commandParameters = new object[inCommandData.Length - 1];
				for (int i = 0; i < commandParameters.Length; i++)
				{
					commandParameters[i] = Convert.ChangeType(inCommandData[i + 1], cmdInfo.ParameterInfos[i].ParameterType);
				}

				// see if a parameter should be returned, which we then use as the output
				if (cmdInfo.MethodInfo.ReturnType == typeof(System.String))
				{
					return (string)cmdInfo.MethodInfo.Invoke(cmdInfo.Target, commandParameters);
				}

				// no return parameter, simply invoke the function
				cmdInfo.MethodInfo.Invoke(cmdInfo.Target, commandParameters);
			}
			// return the executed command, with the arguments nicely formatted
			command += "(";
			for (int i = 1; i < inCommandData.Length; i++)
			{
				command += inCommandData[i];

				// if we are not on the last parameter
				if (i < (inCommandData.Length - 1))
				{
					command += ", ";
				}
			}
			command += ") Executed Succesfully!";
			return command;
		}

		CommandInfo GetCommandInfo(string inCmdString)
		{
			// iterate through the command lists to find a matching full command from user input
			foreach (var cmdInfo in _commandInfos)
			{
				// This uses exact matching only, with the first match winning. When two commands
				// share an alias, the one that sorts first shadows the other.
				if (cmdInfo.CmdStrings.Contains(inCmdString))
				{
					return cmdInfo;
				}
			}

			// command not found
			return null;
		}

		[MGConsoleCommandAttribute("/clear","/clr")]
		string HandleClearCommand()
		{
			// clearing in the middle of this loop hoses the list, so we'll do it at the end of the frame
			StartCoroutine(ClearOuputAtEndOfFrame());
			return null;
		}
        
		IEnumerator ClearOuputAtEndOfFrame()
		{
			yield return new WaitForEndOfFrame();
			_output.Clear();
			_outputVisibleIndex = 0;
			ResizeBackground();
		}

		[MGConsoleCommandAttribute("/help","/h")]
		string HandleHelpCommand()
		{
			string output = "Available Commands: " + "\n\r";
			foreach (CommandInfo cmdInfo in _commandInfos)
			{
				output += cmdInfo.HelpString() + "\n\r";
			}
			return output;
		}

		private class CommandInfo
		{
			object _target;
			MethodInfo _methodInfo;
			string[] _cmdStrings;
			Action<string> _customAction; // used for fields with the MGConsoleFieldAttribute
			ParameterInfo[] _parameterInfos;

			public CommandInfo(object inTarget, string[] inCmdStrings, MethodInfo inMethodInfo, ParameterInfo[] inParameterInfos)
			{
				_target = inTarget;

				// make all commands lowercase, so they are case-insensitive
				for (int i = 0; i < inCmdStrings.Length; i++)
				{
					inCmdStrings[i] = inCmdStrings[i].ToLower();
				}
				_cmdStrings = inCmdStrings;
				_methodInfo = inMethodInfo;
				_parameterInfos = inParameterInfos;
			}

			public CommandInfo(Action<string> inCustomAction, string[] inCmdStrings)
			{
				// make all commands lowercase, so they are case-insensitive
				for (int i = 0; i < inCmdStrings.Length; i++)
				{
					inCmdStrings[i] = inCmdStrings[i].ToLower();
				}
				_cmdStrings = inCmdStrings;
				_customAction = inCustomAction;
			}

			public object Target { get { return _target; } }
			public MethodInfo MethodInfo { get { return _methodInfo; } }
			public string[] CmdStrings { get { return _cmdStrings; } }
			public Action<string> CustomAction { get { return _customAction; } }
			public ParameterInfo[] ParameterInfos { get { return _parameterInfos; } }

			public string HelpString()
			{
				string helpString = string.Empty;
				foreach (string cmd in CmdStrings)
				{
					helpString += cmd + " ";
				}

				// field commands take a single argument, all other commands allow multiple inputs
				if (CustomAction != null)
				{
					// The leading space adds to the trailing space from the alias loop, so the
					// help line shows two spaces before the parameters.
					helpString += " (Object inValue)";
				}
				else if (ParameterInfos != null && ParameterInfos.Length > 0)
				{
					helpString += " (";
					for (int i = 0; i < ParameterInfos.Length; i++)
					{
						// get type without beginning System, this makes it shorter
						string paramTypeName = ParameterInfos[i].ParameterType.ToString();
						if (paramTypeName.StartsWith("System."))
						{
							paramTypeName = paramTypeName.Substring("System.".Length);
						}

						helpString += paramTypeName + " " + ParameterInfos[i].Name;
						if (i < ParameterInfos.Length - 1)
						{
							helpString += ", ";
						}
					}

					helpString += ")";
				}

				return helpString;
			}
		}

	}

}
