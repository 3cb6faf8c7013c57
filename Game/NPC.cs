/*
 * Static helpers that look up an NPCDef by id from chart data and return a localized line picked
 * at random from its approach, leave or chat dialogue lists. They return null when the def is not
 * found or the chosen dialogue list is empty. The id overloads resolve the def and delegate to the
 * NPCDef overloads. The approach picker records its chosen dialogue and localization indices in
 * shared static fields. GetMatchingLeaveSpeech reuses those indices to pick the leave line at the
 * same position, and falls back to a random leave line when no approach pick has happened or an
 * index is out of range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NPC : ManagedBehaviour
{
	// static methods to help get NPC data
    protected static int _lastDialogueIdx = -1;
    protected static int _lastLocalizationIdx = -1;

    public static NPCDef GetNpcDef( string inDefID )
    {
        NPCDef def = ChartDataObject<NPCDef, NPCChartData>.GetDefWithDefID( inDefID, true );
        return ( def );
    }

    public static string GetRandomApproachSpeech( string inNpcDefID )
    {
        NPCDef def = GetNpcDef( inNpcDefID );
        if( def == null )
        {
            return ( null );
        }
        return ( GetRandomApproachSpeech( def ) );
    }

    public static string GetRandomLeaveSpeech( string inNpcDefID )
    {
        NPCDef def = GetNpcDef( inNpcDefID );
        if( def == null )
        {
            return ( null );
        }
        return ( GetRandomLeaveSpeech( def ) );
    }

    public static string GetRandomChatSpeech( string inNpcDefID )
    {
        NPCDef def = GetNpcDef( inNpcDefID );
        if( def == null )
        {
            return ( null );
        }
        return ( GetRandomChatSpeech( def ) );
    }

    public static string GetRandomApproachSpeech( NPCDef inNpcDef )
    {
        List<NPCDialogueDef> dialogueList = inNpcDef.AvailableDialogueApproach;
        // Range with int bounds excludes the upper one, so this picks 0..Count-1; an empty
        // localization list makes the indexing throw.
        if( dialogueList.Count == 0 )
        {
            return ( null );
        }
        // Stored in the static field rather than a local so a later GetMatchingLeaveSpeech call
        // can pair the leave line with this approach line by position.
        _lastDialogueIdx = UnityEngine.Random.Range( 0, dialogueList.Count );
        NPCDialogueDef dialogue = dialogueList[ _lastDialogueIdx ];
        List<LocalizationDef> localizationList = dialogue.LocalizationRefArray;
        _lastLocalizationIdx = UnityEngine.Random.Range( 0, localizationList.Count );
        return ( LocalizationChartData.GetString( localizationList[ _lastLocalizationIdx ].defID ) );
    }

    public static string GetRandomLeaveSpeech( NPCDef inNpcDef )
    {
        List<NPCDialogueDef> dialogueList = inNpcDef.AvailableDialogueLeave;
        if( dialogueList.Count == 0 )
        {
            return ( null );
        }
        // Unlike the approach picker, the leave and chat pickers keep their indices local, so they
        // do not change what GetMatchingLeaveSpeech will match.
        int rand = UnityEngine.Random.Range( 0, dialogueList.Count );
        NPCDialogueDef dialogue = dialogueList[ rand ];
        List<LocalizationDef> localizationList = dialogue.LocalizationRefArray;
        int locRand = UnityEngine.Random.Range( 0, localizationList.Count );
        return ( LocalizationChartData.GetString( localizationList[ locRand ].defID ) );
    }

    public static string GetMatchingLeaveSpeech( NPCDef inNpcDef )
    {
        if( _lastDialogueIdx == -1 || _lastLocalizationIdx == -1 )
        {
            return GetRandomLeaveSpeech( inNpcDef );
        }
        List<NPCDialogueDef> dialogueList = inNpcDef.AvailableDialogueLeave;
        if( _lastDialogueIdx >= dialogueList.Count )
        {
            return GetRandomLeaveSpeech( inNpcDef );
        }
        NPCDialogueDef dialogue = dialogueList[ _lastDialogueIdx ];
        List<LocalizationDef> localizationList = dialogue.LocalizationRefArray;
        if( _lastLocalizationIdx >= localizationList.Count )
        {
            return GetRandomLeaveSpeech( inNpcDef );
        }
        return ( LocalizationChartData.GetString( localizationList[ _lastLocalizationIdx ].defID ) );
    }

    public static string GetRandomChatSpeech( NPCDef inNpcDef )
    {
        List<NPCDialogueDef> dialogueList = inNpcDef.AvailableDialogueChat;
        if( dialogueList.Count == 0 )
        {
            return ( null );
        }
        int rand = UnityEngine.Random.Range( 0, dialogueList.Count );
        NPCDialogueDef dialogue = dialogueList[ rand ];
        List<LocalizationDef> localizationList = dialogue.LocalizationRefArray;
        int locRand = UnityEngine.Random.Range( 0, localizationList.Count );
        return ( LocalizationChartData.GetString( localizationList[ locRand ].defID ) );
    }}
