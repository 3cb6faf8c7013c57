/*
 * Sends avatar chat, emotes, actions, PvP hosting, slides and display settings as a two-field
 * string of payload and chat type number. It also dispatches incoming "uc" and "ua" replies. Chat
 * replies are split by chat type into dispatcher messages tagged with the sender's server user ID.
 * Moderated messages are reported separately instead of shown. System announcements raise popups,
 * including delayed relog or update prompts that share one random delay field, and a filter region
 * holds static case and spelling helpers sharing one StringBuilder and word dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;



public class UserCommXtHandler : XtHandlerBase
{
	/// <summary>
	/// Seconds to wait before a relog or update popup, where any negative value means none has been
	/// drawn yet. Once drawn it stays fixed, so repeated announcements reuse it until a yes answer
	/// or a forced relogin sets it back to -100.
	/// </summary>
	float _sysAnnounceRandomTime = -100;
	
	////////////////////////////////////////////////////////////
	// EMOTES
	////////////////////////////////////////////////////////////
	public static void SendAvatarEmote(string inDefID, int inOptionalData = 0)
	{
		// A value of 0 means no extra data; otherwise it is appended after '|', which
		// HandleUserCommResponse splits off again. For "12" and 3 the payload is "12|3".
		if (inOptionalData == 0)
		{
			SendUserCommMessage(inDefID, ChatType.Emote);
		}
		else
		{
			SendUserCommMessage(inDefID + "|" + inOptionalData, ChatType.Emote);
		}
	}
	
	////////////////////////////////////////////////////////////
	// HOST PVP
	////////////////////////////////////////////////////////////
	public static void SendHostPvp(string inDefID)
	{
		// A null def ID is sent as "0".
		SendUserCommMessage(inDefID ?? "0", ChatType.HostPVP);
	}
	
	////////////////////////////////////////////////////////////
	// AVATAR ACTION BARS
	////////////////////////////////////////////////////////////
	public static void SendAvatarAction(string inDefID, bool inRestartKeepAliveTimer = true)
	{
		SendUserCommMessage(inDefID, ChatType.Action, inRestartKeepAliveTimer);
	}
	
	////////////////////////////////////////////////////////////
	// TRANSLUCENCY
	////////////////////////////////////////////////////////////
	public static void SendAvatarBlendColor(UInt32 c)
	{
		SendUserCommMessage(c.ToString(), ChatType.BlendColor);
	}

	public static void SendAvatarAlphaLevel(UInt32 a)
	{
		SendUserCommMessage(a.ToString(), ChatType.AlphaLevel);
	}	
	
	////////////////////////////////////////////////////////////
	// CHAT
	////////////////////////////////////////////////////////////
	public static void SendChatMessage(string inMsg)
	{
		SendUserCommMessage(inMsg, ChatType.Safe);
	}

	public static void SendBubbleChatMessage(string inLocalizationDefId)
	{
		SendUserCommMessage(inLocalizationDefId, ChatType.Bubble);
	}
	
	////////////////////////////////////////////////////////////
	// EXTERNAL MOVEMENT CONTROL
	////////////////////////////////////////////////////////////
	public static void SendAvatarSlide(string name)
	{
		SendUserCommMessage(name, ChatType.Slide);
	}
	
	////////////////////////////////////////////////////////////
	// SECRET VISITOR
	////////////////////////////////////////////////////////////
   	public static void SendAvatarSecretArea(string name)
	{
		SendUserCommMessage(name, ChatType.Slide);
	}

	////////////////////////////////////////////////////////////
	// SEND
	////////////////////////////////////////////////////////////
	private static void SendUserCommMessage(string inMessage, ChatType inType, bool inRestartKeepAliveTimer = true)
	{
		// Nothing is sent while the local avatar is in invisible mode, so every Send method here
		// is silenced together.
		if (Avatar_Local.instance != null && Avatar_Local.instance.InvisibleMode)
		{
			return;
		}

		NetworkManager.SendString(new[] { inMessage, ((int)inType).ToString() }, inRestartKeepAliveTimer);
	}
	
	public override void HandleMessage(string[] inData)
	{
		switch (inData[0])
		{
			case "uc":
				HandleUserCommResponse(inData);
				break;
			
			case "ua":
				HandleSystemAnnounce(inData);
				break;
		}
	}

	private void HandleUserCommResponse(string[] inData)
	{
		// Index 2 holds the sender's server user ID, index 3 the payload and index 4 the chat
		// type. Slide and HostPVP use index 3 directly.
		int sfsUserId = int.Parse(inData[2]); // Extended response expects 1 extra parameter before message!
		ChatType chatType = (ChatType)int.Parse(inData[4]);
		
		if (SingletonManagerBase<NetworkManager>.instance.debugVerbose)
		{
			Dbg.Log("HandleChat: " + chatType + ", u=" + sfsUserId);
		}
		
		switch (chatType)
		{
			case ChatType.Slide:
					// Slides from the local user are ignored; only other users' slides are
					// broadcast.
					if (sfsUserId != UserInfo.Me.User.sfsUserId)
					{
						MessageDispatcher.SendDictionaryMessageWithTag("Network.AvatarStartSlide", sfsUserId.ToString(), new object[] {
							"slideName", inData[3],
						});
					}
					break;
					
			case ChatType.PetAction:
				break;

			case ChatType.CustomAdventure:
				break;
				
			case ChatType.HostPVP:
				string defID = inData[3];
				
                MessageDispatcher.SendDictionaryMessageWithTag("Network.ucpvp", sfsUserId.ToString(), new object[] { 
					"sfsUserId", sfsUserId,
					"defID", defID,
				});
				break;
			
			default: // normal chat
				// For the remaining types the reader restarts at index 3 for the text, then reads
				// index 4 again as messageType, then severity at 5. On a positive severity it also
				// reads a tag and ban hours at 6 and 7.
				int index = 3;
				string text = inData[index++];
				int messageType = int.Parse(inData[index++]);
				int severity = int.Parse(inData[index++]);
				
				// A positive severity means the message was moderated: listeners get Network.ucf
				// and the text is never displayed. For severity 2 followed by 4 and 24, the
				// message carries chatSeverity 2, chatTag 4 and chatBanHours 24.
				if (severity > 0)
				{
					int tag = int.Parse(inData[index++]);
					int banHours = int.Parse(inData[index++]);
					
					MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.ucf", new object[] {
						"sfsUserId", sfsUserId,
						"chatSeverity", severity,
						"chatTag", tag,
						"chatBanHours", banHours
					}));
					
					Dbg.LogWarning("msg=" + text + " messageType=" + messageType + " severity=" + severity + " tag=" + tag + " banHours=" + banHours);			
					return;
				}
				
				switch (chatType)
				{
					case ChatType.Safe:
					case ChatType.Bubble:
					case ChatType.Restricted:
						// For these three types, empty text sends nothing.
						if (!string.IsNullOrEmpty(text))
						{
							// Bubble chat is completely controlled by the server
							// so the client receives a Localization ID instead of
							// an actual chat message string. We need to convert
							// it to a string here before sending the message to
							// the rest of the client.
							if (chatType == ChatType.Bubble)
							{
								text = LocalizationChartData.GetString(text);
							}

							MessageDispatcher.SendDictionaryMessageWithTag("Network.uc", sfsUserId.ToString(), new object[] {
								"sfsUserId", sfsUserId,
								"message", text,
								"chatType", chatType
							});
						}
						break;

					case ChatType.Emote:
						// Splits off the optional data added by SendAvatarEmote. For "12|3" the
						// emote ID is "12" and optionalData is 3; without a '|', optionalData
						// stays 0.
						int index1 = text.IndexOf('|');
						int optionalData = 0;
						
						if (index1 >= 0)
						{
							optionalData = int.Parse(text.Substring(index1 + 1));
							text = text.Substring(0, index1);
						}
						
						MessageDispatcher.SendDictionaryMessageWithTag("Network.AvatarShowEmote", sfsUserId.ToString(), new object[] {
							"emoteDefID", text,
							"optionalData", optionalData
						});
						break;

					case ChatType.Action:
						MessageDispatcher.SendDictionaryMessageWithTag("Network.AvatarAction", sfsUserId.ToString(), new object[] {
							"defID", text,
						});
						break;

					case ChatType.BlendColor:
						break;

					case ChatType.AlphaLevel:
						break;
				}
				break;
			}
		}
		
	////////////////////////////////////////////////////////////
	// SYSTEM MESSAGES
	////////////////////////////////////////////////////////////
	
	private void HandleSystemAnnounce(string[] inData)
	{
		// inData[1] is split on '|' into a localization ID or command and an optional parameter
		// that fills the text's placeholder.
		string[] announceInfo = inData[1].Split('|');
		
		string param = string.Empty;
		if (announceInfo.Length > 1)
		{
			param = announceInfo[1];
		}
		
		switch (announceInfo[0])
		{
			// Special case for forcing a re-login ...
			case "__FORCE_RELOGIN__":
				// Resets the shared delay so the next relog or update announcement draws a fresh
				// one. The disconnect reason is set to Manual before the popup appears.
				_sysAnnounceRandomTime = -100;

				NetworkManager.DisconnectReason = DisconnectReason.Manual;

				// Yes relogs through DoRelog. Any other button disconnects, turns off auto-login
				// and calls SharedUtils.CoreReset.
				WindowManager.QueuePopupYesNo(LocalizationChartData.Format("21156", param), LocalizationChartData.GetString("21054"), (string button) =>
				{
					if (button == "btn_yes")
					{
						DoRelog();
					}
					else
					{
						NetworkManager.Disconnect(DisconnectReason.Manual);
						UI_Window_Account_Login.AutoLoginOnNextOpen = false;
						SharedUtils.CoreReset(SplashError.NONE);
					}
				}, LocalizationChartData.GetString("20491"), LocalizationChartData.GetString("17520"));

				break;

			case "21052":
			case "21051":
			case "21049":
			case "21050":
				// These IDs show their popup after a random delay run as a coroutine, not at once.
				GCR.instance.StartCoroutine(RandomTimerForRelogPopup(announceInfo));
				break;

			// Ghosts, goblins, boggarts, and boogieboos, OH MY!
			default:
				// Any other ID is shown as an OK popup with the parameter formatted into its text.
				WindowManager.QueuePopupOK(LocalizationChartData.Format(announceInfo[0], param), string.Empty, null, null);
				break;
		}
	}

	/// <summary>
	/// Draws a delay in the range 0 to 45 seconds only if none is pending, so several announcements
	/// in a row wait the same span. After the wait, two IDs offer an update, which opens the update
	/// URL and resets the client on yes. The other two fall through to the relog prompt below, and
	/// any other ID shows nothing.
	/// </summary>
	private System.Collections.IEnumerator RandomTimerForRelogPopup(string[] msgParams)
	{
		string time = string.Empty;
		if (msgParams.Length > 1)
		{
			time = msgParams[1];
		}

		if (_sysAnnounceRandomTime < 0f)
		{
			_sysAnnounceRandomTime = UnityEngine.Random.Range(0f, 45f);
		}

		// Wait for random time
		yield return new WaitForSeconds(_sysAnnounceRandomTime);

		switch (msgParams[0])
		{
			case "21052":
			case "21051":
				WindowManager.QueuePopupYesNo(LocalizationChartData.Format(msgParams[0], time), LocalizationChartData.GetString("21054"), (string button) =>
				{
					if (button == "btn_yes")
					{
						Application.OpenURL(SharedUtils.GetAppUpdateURL());
						SharedUtils.CoreReset(SplashError.NONE);
						_sysAnnounceRandomTime = -100f;
					}
				}, LocalizationChartData.GetString("20557"), LocalizationChartData.GetString("17580"));
				yield break;

			case "21049":
			case "21050":
				break;

			default:
				yield break;
		}

		WindowManager.QueuePopupYesNo(LocalizationChartData.Format(msgParams[0], time), LocalizationChartData.GetString("21054"), (string button) =>
		{
			if (button == "btn_yes")
			{
				DoRelog();
				_sysAnnounceRandomTime = -100f;
			}
		}, LocalizationChartData.GetString("20491"), LocalizationChartData.GetString("17580"));
	}

	/// <summary>
	/// Disconnects, enables auto-login for the next login window, then teleports to the configured
	/// login level.
	/// </summary>
	private void DoRelog()
	{
		NetworkManager.Disconnect(DisconnectReason.Manual);
		UI_Window_Account_Login.AutoLoginOnNextOpen = true;

		SingletonManagerBase<LevelManager>.instance.TeleportToLevel(SingletonManagerBase<GlobalSettingsManager>.instance.loginLevelID, false, true);
	}

	#region Filter
	/// <summary>
	/// Scratch buffer shared by GetLettersOnly and StripPunctuation; each call clears it first and
	/// returns its contents as a new string.
	/// </summary>
	private static StringBuilder _stringBuilder = new StringBuilder();
	/// <summary>
	/// Maps each adjusted word to the original it replaced; AdjustSpecialWords fills it, and
	/// ReverseSpecialWords reads and clears it.
	/// </summary>
	private static Dictionary<string, string> _replacedWords = new Dictionary<string, string>();
	private static Dictionary<string, string> _spellingCorrections = new Dictionary<string, string>();
	private static string[] _specialWords = new string[] { };

	/// <summary>
	/// Normalises mixed-case words: if a word's letters are neither all lower nor all upper case,
	/// it is lower-cased, keeping a leading capital. For "hELLo HeLLo ABC" the result is "hello
	/// Hello ABC"; all-lowercase and all-caps words are untouched.
	/// </summary>
	private static string AdjustCamelCase(string str)
	{
		string[] words = str.Split(' ');

		int caps2;
		string newWord = string.Empty;

		for (int i = 0; i < words.Length; i++)
		{
			newWord = GetLettersOnly(words[i]);
			if (newWord.Length == 0)
				continue;
			char firstLetter = newWord[0];

			caps2 = GetNumCaps(newWord);
			if (caps2 > 0 && caps2 != newWord.Length)
			{
				if (char.IsUpper(firstLetter))
				{
					// The first letter is located in the raw word, so leading non-letters survive;
					// "(HeLLo" becomes "(Hello".
					int index = words[i].IndexOf(firstLetter);
					words[i] = words[i].Substring(0, index) + firstLetter + words[i].Substring(index + 1).ToLower();
				}
				else
				{
					words[i] = words[i].ToLower();
				}
			}
		} //End of for loop

		return string.Join(" ", words);
	} //End of method: AdjustCamelCase

	static string GetLettersOnly(string str)
	{
		_stringBuilder.Length = 0;

		for (int i = 0; i < str.Length; i++)
		{
			if (char.IsLetter(str[i]))
				_stringBuilder.Append(str[i]);
		}

		return _stringBuilder.ToString();
	} //End of method: GetLettersOnly

	private static int GetNumCaps(string str)
	{
		int caps = 0;
		for (int i = 0; i < str.Length; i++)
		{
			if (char.IsUpper(str[i]))
				caps++;
		}

		return caps;
	} //End of method: GetNumCaps

	/// <summary>
	/// For each special word found in a word, its first occurrence is rewritten to the special
	/// word's spelling. The case pattern of the replaced text (lower, upper or capitalised) is
	/// kept. The result is recorded so ReverseSpecialWords can restore the original.
	/// </summary>
	private static string AdjustSpecialWords(string msg)
	{
		_replacedWords.Clear();
		string[] words = msg.Split(' ');
		string orig, check;
		int caseType = 0;
		for (int i = 0; i < words.Length; i++)
		{
			orig = words[i];
			check = orig.ToLower();
			for (int j = 0; j < _specialWords.Length; j++)
			{
				int index = check.IndexOf(_specialWords[j]);
				if (index >= 0)
				{
					string prefix = orig.Substring(0, index);
					string middle = orig.Substring(index, _specialWords[j].Length);
					string suffix = orig.Substring(index + _specialWords[j].Length);
					caseType = GetCaseType(middle);
					middle = SetCaseType(_specialWords[j], caseType);
					words[i] = prefix + middle + suffix;

					// The same adjusted word occurring twice in one message keeps a single entry.
					_replacedWords[words[i]] = orig;
				}
			} // End of for-loop
		} //End of for-loop

		return string.Join(" ", words);
	} //End of method: AdjustSpecialWords

	/// <summary>
	/// Returns 0 for all lower case, 1 for all upper case and 2 otherwise. SetCaseType turns 2 into
	/// an initial capital with the rest lower, so both "Word" and "wORD" come back as "Word".
	/// </summary>
	static int GetCaseType(string word)
	{
		//all lowercase, all uppercase, start with uppercase
		if (word.ToLower() == word)
			return 0;
		int caps = GetNumCaps(word);
		if (caps == word.Length)
			return 1;
		return 2;
	} //End of method: GetCaseType

	static string SetCaseType(string word, int caseType)
	{
		if (caseType == 0)
			return word.ToLower();
		if (caseType == 1)
			return word.ToUpper();
		return char.ToUpper(word[0]) + word.Substring(1).ToLower();
	} //End of method: SetCaseType

	/// <summary>
	/// Each word whose lower-case form is a key in _replacedWords goes back to its stored original,
	/// except "constructor". The map is then cleared so the next message starts empty.
	/// </summary>
	private static string ReverseSpecialWords(string msg)
	{
		if (_replacedWords.Count == 0)
		{
			return msg;
		}

		string[] words = msg.Split(' ');
		for (int i = 0; i < words.Length; i++)
		{
			string word = words[i].ToLower();
			if (_replacedWords.ContainsKey(word))
			{
				// we don't want to have "constructor" mucked around with
				if (word == "constructor")
				{
					continue;
				}

				words[i] = _replacedWords[word];
			}
		} //End of for-loop

		_replacedWords.Clear();

		return string.Join(" ", words);
	} //End of method: ReverseSpecialWords

	// Due to the way we operate the server and entirely from the client-side
	// We attempt to catch and fix common misspellings to avoid false positives
	// when these words are passed to the server.
	public static string FixMispellings(string msg)
	{
		// Each word is lower-cased and stripped of punctuation only for the lookup. A match
		// replaces the whole word, dropping its case and punctuation, while unmatched words keep
		// their original form. So "Teh!" with a correction stored under "teh" becomes just that
		// correction.
		string word;
		string[] words = msg.Split(' ');
		string fixedWord;
		for (int i = 0; i < words.Length; i++)
		{
			word = words[i].ToLower();
			word = StripPunctuation(word);

			if (_spellingCorrections.TryGetValue(word, out fixedWord))
			{
				word = _spellingCorrections[word];
				words[i] = word;
			}
		} //End of for-loop

		return string.Join(" ", words);
	} //End of method: FixMispellings

	/// <summary>
	/// Keeps every character char.IsPunctuation rejects, so letters, digits, spaces and symbols
	/// stay; "it's" becomes "its".
	/// </summary>
	public static string StripPunctuation(string word)
	{
		_stringBuilder.Length = 0;

		for (int i = 0; i < word.Length; i++)
		{
			if (!char.IsPunctuation(word[i]))
			{
				_stringBuilder.Append(word[i]);
			}
		}

		return _stringBuilder.ToString();
	} //End of method: StripPunctuation

	#endregion
}
