/*
 * Corrects chat words to known chat definitions, keyed by definition ID. GetAutoCorrection tries
 * the explicit misspelling map first and then AdvancedAutoCorrect. AdvancedAutoCorrect searches
 * words one edit away from the input, and then two edits away, using Edits. Each candidate must
 * exist as a ChatDef that is allowed for the given CommunicationMethod, and the highest score
 * wins. Results, including failures, are stored in a static cache keyed only by the input word, so
 * state is shared across all callers.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChatChartData : ChartDataObject <ChatDef, ChatChartData>
{
	//NOTE: Dictionary is not being used for localization because the word text is changed by language.
	//NOTE: This is only being used for auto-correction of text.
	public static Dictionary<string, ChatDef> misspellingToDefDict = new Dictionary<string, ChatDef>();
	/// <summary>
	/// Keyed only by the typed word; an entry marked chat-only is ignored for other methods and
	/// then overwritten by a fresh search.
	/// </summary>
	private static Dictionary<string, AutoCorrectCacheItem> _advancedAutoCorrectCache = new Dictionary<string, AutoCorrectCacheItem>();
	/// <summary>
	/// Edits on the second pass may replace letters only below this word length.
	/// </summary>
	private static int _autoCorrectSkipReplaceWordLength = 9;
	/// <summary>
	/// Edits on the second pass may insert letters only below this word length.
	/// </summary>
	private static int _autoCorrectSkipInsertWordLength = 8;
	
	public override bool Localized {
		get { return true; }
	}
	public override string DatabaseName { get { return "charts_chat"; } }
	
	private static int AutoCorrectSkipReplaceWordLength {
		get {
			// The global chart is read only while the field holds -1 and GlobalChartData.instance
			// exists; the fetched value then stays for all later calls.
			if( _autoCorrectSkipReplaceWordLength == -1 && GlobalChartData.instance!=null )
			{
				_autoCorrectSkipReplaceWordLength = GlobalChartData.GetIntWithDefID( "20370", 0 );
			}
			return _autoCorrectSkipReplaceWordLength;
		}
	}
	private static int AutoCorrectSkipInsertWordLength {
		get {
			if( _autoCorrectSkipInsertWordLength == -1 && GlobalChartData.instance!=null )
			{
				_autoCorrectSkipInsertWordLength = GlobalChartData.GetIntWithDefID( "20369", 0 );
			}
			return _autoCorrectSkipInsertWordLength;
		}
	}
	public static string GetAutoCorrection(string word, CommunicationMethod chatMethod)
	{
		// Null or empty input comes back unchanged without touching the caches.
		if ( string.IsNullOrEmpty(word) )
		{
			return word;
		}
		else if ( misspellingToDefDict.ContainsKey( word ) && misspellingToDefDict[word].IsValid(chatMethod) )
		{
			return misspellingToDefDict[word].defID;
		}
		else
		{
			// Returns the input word itself when no valid candidate is found within two edits.
			string correction = AdvancedAutoCorrect( word, chatMethod );
			return correction;
		}
	}
	
	public static bool IsValidWord(string word, CommunicationMethod chatMethod)
	{
		// The word is looked up directly as a defID, so only an exact match counts.
		ChatDef chatDef = GetDefWithDefID(word, false );
		if ( chatDef == null )
		{
			return false;
		}
		else
		{
			return chatDef.IsValid(chatMethod);
		}
	}
	
	private static string AdvancedAutoCorrect(string word, CommunicationMethod chatMethod)
	{
		// A cached failure is stored as the word with chatOnly false, so it is valid for every
		// method and returned at once.
		if( _advancedAutoCorrectCache.ContainsKey( word ) && _advancedAutoCorrectCache[word].IsValid(chatMethod) )
		{
			return _advancedAutoCorrectCache[word].text;
		}
		// Iteration 0 gives the full set of deletes, transposes, replaces and inserts, one edit
		// away.
		HashSet<string> singleEdits = Edits( word, 0 );
		List<ChatDef> singleEditDefs = GetDefsWithDefIDs( new List<string>(singleEdits), false );
		ChatDef best = null;
		foreach (ChatDef chatDef in singleEditDefs)
		{
			if ( !chatDef.IsValid(chatMethod) )
			{
				continue;
			}
			// Strictly greater score, so on a tie the earlier def returned by GetDefsWithDefIDs is
			// kept.
			if( best==null || chatDef.score > best.score )
			{
				best = chatDef;
			}
		}
		if( best!=null )
		{
			_advancedAutoCorrectCache[word] = new AutoCorrectCacheItem( best.defID, best.chatOnly );
			return best.defID;
		}
		
		// Second pass applies Edits with iteration 1 to every one-edit word, so replace and insert
		// run only under the gates in Edits.
		HashSet<string> doubleEdits = new HashSet<string>();
		foreach (var singleEdit in singleEdits)
		{
		    HashSet<string> singleEditEdits = Edits( singleEdit, 1 );
			foreach (var singleEditEdit in singleEditEdits)
			{
				doubleEdits.Add(singleEditEdit);
			}
		}
		List<ChatDef> doubleEditDefs = GetDefsWithDefIDs( new List<string>(doubleEdits), false );
		foreach (ChatDef chatDef in doubleEditDefs)
		{
			if ( !chatDef.IsValid(chatMethod) )
			{
				continue;
			}
			if( best==null || chatDef.score > best.score )
			{
				best = chatDef;
			}
		}
		if( best!=null )
		{
			_advancedAutoCorrectCache[word] = new AutoCorrectCacheItem( best.defID, best.chatOnly );
			return best.defID;
		}
		else
		{
			// Caching the failure keeps a later call with the same word from repeating both
			// passes.
			_advancedAutoCorrectCache[word] = new AutoCorrectCacheItem( word, false );
			return word;
		}
	}
	
	private static HashSet<string> Edits(string word, int iteration)
	{
		HashSet<string> editSet = new HashSet<string>();
		// Returning early keeps the buffer sized word.Length-1 from getting a negative length.
		if( word.Length==0 )
		{
			return editSet;
		}
		
		string editWord;
		char[] leftChars;
		char[] rightChars;
		
		//Word made by left then right
		
		char[] tempDeletedCharStorage = new char[word.Length-1];
		char[] tempTransposeCharStorage = new char[word.Length];
		char[] tempReplacementCharStorage = new char[word.Length];
		char[] tempInsertCharStorage = new char[word.Length+1];
		
		// i runs to word.Length so that inserts can also go at the end; deletes and transposes
		// skip positions past the last letter.
		for( int i=0; i<=word.Length; i++ )
		{
			leftChars = word.ToCharArray( 0, i );
			rightChars = word.ToCharArray( i, word.Length-i );
			
			//Delete (on the right)
			if( rightChars.Length>0 )
			{
				for( int j=0; j<i; j++ )
				{
					tempDeletedCharStorage[j] = leftChars[j];
				}
				// Skipping rightChars[0] drops the letter at position i; for "abc" with i=1 this
				// gives "ac".
				for( int j=1; j<rightChars.Length; j++ )
				{
					tempDeletedCharStorage[j + i - 1] = rightChars[j];
				}
				editWord = new string(tempDeletedCharStorage);
				editSet.Add(editWord);
			}

			//Transpose (on the right)
			if( rightChars.Length>1 )
			{
				for( int j=0; j<i; j++ )
				{
					tempTransposeCharStorage[j] = leftChars[j];
				}
				for( int j=0; j<rightChars.Length; j++ )
				{
					tempTransposeCharStorage[j + i] = rightChars[j];
				}
				
				// Swaps the letters at i and i+1; for "abc" with i=1 this gives "acb".
				char tempChar = tempTransposeCharStorage[i];
				tempTransposeCharStorage[i] = tempTransposeCharStorage[i+1];
				tempTransposeCharStorage[i+1] = tempChar;
				
				editWord = new string(tempTransposeCharStorage);
				editSet.Add(editWord);
			}
		}
		
		//NOTE: We've just discovered our words are not long enough to merit "replace"
		//Since each letter turns into 26 extra tests, on small words this is just noise.
		//So we're going to try and perform faster edits first, which technically let us skip
		//a ton of tests. For instance, if we test insert and theres a match and "real" then
		//we won't need to try any of the replaces, see?
		if( iteration<1 || (editSet.Count<=0 && word.Length<AutoCorrectSkipReplaceWordLength ))
		{
			// Each position yields 26 words, one of them the unchanged word itself; "ab" gives 52
			// replacements.
			for( int i=0; i<=word.Length; i++ )
			{
				leftChars = word.ToCharArray( 0, i );
				rightChars = word.ToCharArray( i, word.Length-i );
				
				//Replacement (on the right)
				if( rightChars.Length>0 )
				{
					for( int j=0; j<i; j++ )
					{
						tempReplacementCharStorage[j] = leftChars[j];
					}
					for( int j=0; j<rightChars.Length; j++ )
					{
						tempReplacementCharStorage[j + i] = rightChars[j];
					}

					// Only lowercase 'a' to 'z' are tried, for replacements and inserts alike.
					for( char alphabet = 'a'; alphabet<='z'; alphabet++ )
					{
						tempReplacementCharStorage[i] = alphabet;
						editWord = new string(tempReplacementCharStorage);
						editSet.Add(editWord);
					}
				}
			}
		}
		
		// This check sees the count after replacements were added, so any replacement skips
		// inserts on the second pass.
		if( iteration<1 || (editSet.Count<=0 && word.Length<AutoCorrectSkipInsertWordLength ))
		{
			for( int i=0; i<=word.Length; i++ )
			{
				leftChars = word.ToCharArray( 0, i );
				rightChars = word.ToCharArray( i, word.Length-i );
				
				//Insert (on the right)
				for( int j=0; j<i; j++ )
				{
					tempInsertCharStorage[j] = leftChars[j];
				}
				for( int j=0; j<rightChars.Length; j++ )
				{
					// Shifts the right half up by one to leave slot i free for the inserted
					// letter; "ab" yields 3 × 26 = 78 inserts.
					tempInsertCharStorage[j + i + 1] = rightChars[j];
				}
					
				for( char alphabet = 'a'; alphabet<='z'; alphabet++ )
				{
					tempInsertCharStorage[i] = alphabet;
					editWord = new string(tempInsertCharStorage);
					editSet.Add(editWord);
				}
			}
		}
		
		return editSet;
	}

	/// <summary>
	/// Remembers a correction and whether it may be offered only in chat.
	/// </summary>
	private class AutoCorrectCacheItem
	{
		public string text;
		private bool _chatOnly;
		public AutoCorrectCacheItem( string inWord, bool inChatOnly )
		{
			text = inWord;
			_chatOnly = inChatOnly;
		}
		public bool IsValid( CommunicationMethod chatMethod )
		{
			// Chat accepts every entry; any other method accepts only entries not marked
			// chat-only.
			if( chatMethod==CommunicationMethod.Chat )
			{
				return true;
			}
			else
			{
				return _chatOnly==false;
			}
		}
	}
}
