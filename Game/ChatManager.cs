/*
 * Checks chat text word by word and writes the corrected text, plus a color-marked copy, back to
 * input widgets. The string AdjustText overload does the core work. It truncates to a per-method
 * length, collapses spaces and checks for banned words. It then splits off trailing punctuation,
 * autocorrects unknown words while keeping their case pattern, and marks each word Valid or
 * Invalid against the chat dictionary. The two widget overloads turn that list into plain text and
 * bracket color markup ([RRGGBB]…[-]), and return Invalid if any word failed or SuperNaughty if a
 * banned word was found.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;



[Serializable]
public class ChatManager : FENSANORMonoSingleton<ChatManager>
{
	/// <summary>
	/// Matches runs of two or more spaces; compiled once and shared.
	/// </summary>
	private static readonly Regex MultipleSpaces = new Regex(" {2,}", RegexOptions.Compiled);

	public ChatManager() { }

	public override void Init()
    {
        base.Init();
        BubbleChat.Init();
    }
	    
	public ChatAdjustResult AdjustTextAJInput(UIInputAJ input, bool finishedTyping, CommunicationMethod chatMethod)
	{
		List<ChatWordValidationResult> wordValidationData = AdjustText(input.text, input.cursorPos, finishedTyping, chatMethod);

		System.Text.StringBuilder newText = new System.Text.StringBuilder();
		System.Text.StringBuilder newColoredText = new System.Text.StringBuilder();

		ChatAdjustResult result = ChatAdjustResult.Valid;
		// Length cap from global chart entry 17457, the same entry FixLength uses for Chat.
		int gCommChatMaxLength = GlobalChartData.GetIntWithDefID("17457", 0);

		if (wordValidationData.Count > 0)
		{
			for (int i = 0; i < wordValidationData.Count; i++)
			{
				switch (wordValidationData[i].result)
				{
					case ChatAdjustResult.Valid:
						// Each word carries a trailing space, so the cap is compared against max +
						// 1. Example: max 10 and text "hello world": after "world" newText is 12
						// long, diff = 1, newText becomes "hello worl " and the colored copy shows
						// "worl" in bold red.
						newText.Append(wordValidationData[i].text + " ");

						if (newText.Length > (gCommChatMaxLength + 1))
						{
							result = ChatAdjustResult.Invalid;
							int diff = newText.Length - gCommChatMaxLength - 1;
							newText.Length = gCommChatMaxLength;
							newText.Append(" ");
							newColoredText.Append("[FF0000]");
							newColoredText.Append("[b]");
							// After the cap is hit, each later valid word's overflow exceeds its
							// length, so Math.Max yields an empty bold red entry.
							newColoredText.Append(wordValidationData[i].text.Substring(0, Math.Max(0, wordValidationData[i].text.Length - diff)));
							newColoredText.Append("[/b]");
							newColoredText.Append("[-] ");
						}
						else
						{
							newColoredText.Append("[674425FF]");
							newColoredText.Append(wordValidationData[i].text);
							newColoredText.Append("[-] ");
						}

						break;

					// Invalid words are kept in full and are not checked against the cap.
					case ChatAdjustResult.Invalid:
						newText.Append(wordValidationData[i].text + " ");
						newColoredText.Append("[FF0000]");
						newColoredText.Append("[b]");
						newColoredText.Append(wordValidationData[i].text);
						newColoredText.Append("[/b]");
						newColoredText.Append("[-] ");
						result = ChatAdjustResult.Invalid;
						break;

					case ChatAdjustResult.SuperNaughty:
						{
							// Returns before touching input, so the typed text is left as it was.
							return ChatAdjustResult.SuperNaughty;
						}
				}
			}

		}

		// Drops the final trailing space; splitting always yields at least one token, so both
		// builders hold at least one character here.
		newText.Length--;
		newColoredText.Length--;
		input.coloredText = newColoredText.ToString();
		// Shifts the cursor by the change in length. Example: 12 characters cut to 11 moves it
		// back by one.
		input.cursorPos += newText.ToString().Length - input.text.Length;
		input.text = newText.ToString();
		return result;
	}
	
	/// <summary>
	/// Same rebuild as AdjustTextAJInput but with another valid color, no cap, no bold and no
	/// cursor update; a banned word clears both widgets.
	/// </summary>
	public ChatAdjustResult AdjustText(UIInput input, UILabel coloredLabel, bool finishedTyping, CommunicationMethod chatMethod)
	{
		List<ChatWordValidationResult> wordValidationData = AdjustText(input.value, input.cursorPosition, finishedTyping, chatMethod);
		
		System.Text.StringBuilder newText = new System.Text.StringBuilder();
		System.Text.StringBuilder newColoredText = new System.Text.StringBuilder();
		
		ChatAdjustResult result = ChatAdjustResult.Valid;
		
		for (int i = 0; i < wordValidationData.Count; i++)
		{
			switch (wordValidationData[i].result)
			{
			case ChatAdjustResult.Valid:				
				newText.Append(wordValidationData[i].text + " ");
				
				newColoredText.Append("[5E3617]");
				newColoredText.Append(wordValidationData[i].text);
				newColoredText.Append("[-] ");
				break;
			
			case ChatAdjustResult.Invalid:
				newText.Append(wordValidationData[i].text + " ");
				
				newColoredText.Append("[FF0000]");
				newColoredText.Append(wordValidationData[i].text);
				newColoredText.Append("[-] ");
				result = ChatAdjustResult.Invalid;
				break;
			
			case ChatAdjustResult.SuperNaughty:
				coloredLabel.text = string.Empty;
				input.value = string.Empty;
				return ChatAdjustResult.SuperNaughty;
			}	
		}
		
		
		newText.Length--;
		newColoredText.Length--;
		coloredLabel.text = newColoredText.ToString();
		input.value = newText.ToString();
		return result;
	}
	
	private bool ContainsSuperNaughtyWords(string[] words, bool finishedTyping, int currentWordIndex)
	{
		for (int i = 0; i < words.Length; i++)
		{ 
			// The token under the cursor is skipped until typing is finished; tokens are tested as
			// split, with their case and punctuation.
			if (finishedTyping || i != currentWordIndex)
			{
				if (ChartDataObject<GlobalDef, GlobalChartData>.instance.SuperNaughtyWords.Contains(words[i]))
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	public class ChatWordValidationResult
    {
		
        public ChatWordValidationResult() { }

		public ChatWordValidationResult(string inWord, ChatAdjustResult inResult)
		{
			text = inWord;
			result = inResult;
		}
		
		public string text;
		/// <summary>
		/// Defaults to Valid with null text, which is what empty tokens keep.
		/// </summary>
		public ChatAdjustResult result = ChatAdjustResult.Valid;
	}
	
	public List<ChatWordValidationResult> AdjustText(string text, int cursorPosition, bool finishedTyping, CommunicationMethod chatMethod)
	{
		List<ChatWordValidationResult> wordValidationData = new List<ChatWordValidationResult>();

		// Truncation comes before the spacing fix, so the limit counts the raw text.
		text = FixLength(text, chatMethod);

		text = FixSpacing(text);

		// A trailing space yields a final empty token: "hi " splits into "hi" and "".
		string[] words = text.Split(' ');

		int currentWordIndex = GetCurrWordIndex(words, cursorPosition);

		if (ContainsSuperNaughtyWords(words, finishedTyping, currentWordIndex))
		{
			// A banned word replaces the whole result with one SuperNaughty entry.
			wordValidationData.Add(new ChatWordValidationResult(string.Empty, ChatAdjustResult.SuperNaughty));
			return wordValidationData;
		}

		string caseInsensitiveWord = string.Empty;
		string caseInsensitiveWentOn = string.Empty;
		string remainder = string.Empty;

		for (int i = 0; i < words.Length; i++)
		{
			ChatWordValidationResult currentWordValidation = new ChatWordValidationResult();
			wordValidationData.Add(currentWordValidation);

			SplitWordAndRemainder(words[i], ref caseInsensitiveWord, ref remainder);

			// Empty tokens stay as default entries, with null text and Valid.
			if (caseInsensitiveWord == string.Empty)
				continue;

			// Anything other than . ! ? , in the remainder marks the token Invalid and keeps it
			// verbatim. Example: "hi!x" has remainder "!x", so it is Invalid.
			if ((remainder != string.Empty) && System.Text.RegularExpressions.Regex.IsMatch(remainder, "[^!.?,]"))
			{
				currentWordValidation.text = words[i];
				currentWordValidation.result = ChatAdjustResult.Invalid;
				continue;
			}

			// The case pattern is captured before lowercasing so it can be restored after lookup
			// and correction.
			CaseType caseType = GetCaseType(caseInsensitiveWord);
			caseInsensitiveWentOn = caseInsensitiveWord.ToLower();

			if (!IsWordInDictionary(caseInsensitiveWentOn, chatMethod))
			{
				if (finishedTyping)
				{
					caseInsensitiveWentOn = AutoCorrectWord(caseInsensitiveWentOn, chatMethod);
				}
				else
				{
					// While typing, the word under the cursor is corrected only once punctuation
					// follows it.
					if (i != currentWordIndex || remainder != string.Empty)
						caseInsensitiveWentOn = AutoCorrectWord(caseInsensitiveWentOn, chatMethod);
				}
			}

			caseInsensitiveWord = ToCaseType(caseInsensitiveWentOn, caseType);

			currentWordValidation.text = caseInsensitiveWord + remainder;
			// Validity is judged on the corrected lowercase word.
			currentWordValidation.result = IsWordInDictionary(caseInsensitiveWentOn, chatMethod) ? ChatAdjustResult.Valid : ChatAdjustResult.Invalid;
		}

		return wordValidationData;
	}

	/// <summary>
	/// Adds each token's length plus one separator and returns the first token whose end is at or
	/// past the cursor. Example: for "hi" and "there", cursor 2 gives 0 and cursor 3 gives 1. A
	/// cursor past the end gives the last index.
	/// </summary>
	private int GetCurrWordIndex(string[] words, int cursorPosition)
	{
		int index = 0; 
		for (int i = 0; i < words.Length; i++)
		{
			index += words[i].Length;
			if (cursorPosition <= index)
			{
				return i;
			}

			index++;
		}
		return words.Length - 1;
	}

	private void SplitWordAndRemainder(string text, ref string word, ref string remainder)
	{
		if (string.IsNullOrEmpty(text))
		{
			word = remainder = string.Empty;
			return;  
		}
		
		// Start iterating at position 1 to allow one punctuation mark in a word at the start of it.
		for (int i = 1; i < text.Length; i++)
		{
			char c = text[i];
			// The first such mark found splits the token, and the remainder runs to the end.
			// Example: "hello!!" gives "hello" and "!!".
			if (c == '.' || c == '!' || c == '?' || c == ',')
			{
				word = text.Substring(0, i);
				remainder = text.Substring(i, text.Length - i);
				return;
			}
		}
		
		word = text;
		remainder = string.Empty;
	}
	
	private string AdjustCase(string word)
	{
		if (word.Length <= 1)
			return word;
		
		System.Text.StringBuilder newWord = new System.Text.StringBuilder();
		newWord.Append(word[0]);
		
		bool secondCharacterWasUpperCase = System.Char.IsUpper(word[0]);
		
		if (secondCharacterWasUpperCase)
		{
			newWord.Append(word[1]);
			
			bool upperCase = System.Char.IsUpper(word[1]);
			
			for (int i = 2; i < word.Length; i++)
			{
				char c = word[i];
				
				if (upperCase && System.Char.IsLower(c))
				{
					c = System.Char.ToUpper(c);
				}
				else if (!upperCase && System.Char.IsUpper(c))
				{
					c = System.Char.ToLower(c);
				}
				
				newWord.Append(c);
			}
		}
		else
		{
			for (int i = 1; i < word.Length; i++)
			{
				newWord.Append(System.Char.ToLower(word[i]));
			}
		}
		
		return newWord.ToString();
	}
	
	/// <summary>
	/// Needs a non-empty word, and only the first two characters decide. "HEllo" is AllUpper,
	/// "Hello" is FirstUpper and "hELLO" is AllLower; a single character is AllUpper or AllLower.
	/// </summary>
	private CaseType GetCaseType(string inWord)
	{
		if (inWord.Length <= 1)
			return char.IsUpper(inWord[0]) ? CaseType.AllUpper : CaseType.AllLower;
		
		if (char.IsUpper(inWord[0]))
		{
			if (char.IsUpper(inWord[1]))
				return CaseType.AllUpper;
			
			return CaseType.FirstUpper;
		}
		
		return CaseType.AllLower;
	}
	
	private string ToCaseType(string inWord, CaseType inCaseType)
	{
		if (inCaseType == CaseType.AllLower)
			return inWord.ToLower();
		if (inCaseType == CaseType.AllUpper)
			return inWord.ToUpper();
		// FirstUpper capitalizes only the first character and keeps the rest as given; callers
		// pass lowercase, so "McDonald" comes back as "Mcdonald".
		return char.ToUpper(inWord[0]) + inWord.Substring(1, inWord.Length - 1); 
	}
	
	private string AutoCorrectWord(string inWord, CommunicationMethod chatMethod)
	{
		if (inWord.Length <= 1)
			return inWord;
		
		// Callers pass lowercase words, so this case type restores lowercase; AdjustText reapplies
		// the original case afterwards.
		CaseType caseType = GetCaseType(inWord);
		string lowerCaseComparaisonWord = ChatChartData.GetAutoCorrection(inWord, chatMethod);

		if ( lowerCaseComparaisonWord == inWord )
			return inWord;
		
		return ToCaseType(lowerCaseComparaisonWord, caseType);
	}
	
	private bool IsWordInDictionary(string inWord, CommunicationMethod chatMethod)
	{
		return ChatChartData.IsValidWord(inWord, chatMethod);
	}

	private string FixSpacing(string input)
	{
		// Only leading whitespace is trimmed; a run of trailing spaces is kept as one space.
		input = input.TrimStart();
		return MultipleSpaces.Replace(input, " ");
	}

	/// <summary>
	/// Handles maximum length limiting
	/// </summary>
	private string FixLength(string input, CommunicationMethod chatMethod)
	{
		// Methods other than Chat and JAG keep a limit of 0, so their text is cut to an empty
		// string.
		int maxLength = 0;
		if (chatMethod == CommunicationMethod.Chat)
		{
			maxLength = GlobalChartData.GetIntWithDefID("17457", 0);
		}
		else if (chatMethod == CommunicationMethod.JAG)
		{
			maxLength = GlobalChartData.GetIntWithDefID("27288", 0);
		}

		if (input.Length <= maxLength)
			return input;

		return input.Substring(0, maxLength);
	}
}
