/*
 * Defines a chat phrase entry with a score and a chat-only flag, and lists its misspellings in the
 * shared ChatChartData lookup. IsValid decides whether the phrase may be used through a given
 * communication method.
 */
using System;

using UnityEngine;

[ Serializable ]
public class ChatDef : BaseDef
{
	public int score; //used for chat panel scoring
	public bool chatOnly; //chat only use

	public ChatDef() {}

	public override void LoadEntry()
	{
		// The base LoadEntry is not called; the def ID is read here and both names are cleared.
		defID = LoadString("DefID", "Missing");
		lowerDefName = string.Empty;
		defName = string.Empty;
		score = LoadInt( "Weight" );
		// Any nonzero UsageFlags value marks the phrase as chat-only.
		chatOnly = !IsZero( LoadInt( "UsageFlags" ) );

		string misspellingString = LoadString( "Misspellings", "Missing" );
		if( !String.IsNullOrEmpty( misspellingString ) )
		{
			// The misspellings are split on commas with empty pieces dropped. The dictionary is
			// shared, so the first def to list a misspelling keeps it.
			string[] misspellings = misspellingString.Split( new []{ ',' }, StringSplitOptions.RemoveEmptyEntries );
			for( int i = 0; i < misspellings.Length; i++ )
			{
				//	Populate overrides for incorrect spellings.
				if (!ChatChartData.misspellingToDefDict.ContainsKey(misspellings[i]))
					ChatChartData.misspellingToDefDict.Add( misspellings[ i ], this );
			}
		}
	}

	public bool IsValid(CommunicationMethod inChatMethod)
	{
		// Chat accepts every phrase, while other methods accept only phrases that are not
		// chat-only.
		if (inChatMethod == CommunicationMethod.Chat)
			return true;

		return !chatOnly;
	}
}
