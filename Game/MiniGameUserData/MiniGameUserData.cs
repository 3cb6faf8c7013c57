/*
 * Wraps the current user's stored variables (UserInfo.Me) in static accessors for each mini-game,
 * keyed by string var IDs. Shared is the one route to UserInfo.Me, and every other class picks its
 * IDs and goes through it. Most score setters read the stored value first and write only a higher
 * one; unlock, gold-bug and level-value setters write what they are given. PillBugs, PhantomBlast
 * and HiddenImage look up per-level IDs by reflecting on UserVarsDefDefines, so their InitUserVars
 * must run before any per-level accessor, which otherwise reads a null list.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using MiniGames;
using MiniGames.Overflow;

namespace MiniGameUserData
{
	/// <summary>
	/// Thin pass-through to UserInfo.Me; a change in how vars are read or written here applies to
	/// every mini-game.
	/// </summary>
	public static class Shared
	{
		public static int GetUserData( string inUserVarID)
		{
			return UserInfo.Me.GetUserVar( inUserVarID );
		}

		public static bool GetUserDataBit( string inUserVarID, int inBit )
		{
			return UserInfo.Me.GetUserVarBit( inUserVarID, inBit );
		}

		/// <summary>
		/// inBitState is forwarded as given, and the last SetUserVar argument is always false. For
		/// bit-style vars, callers pass a bit index as inValue.
		/// </summary>
		public static void SetUserData( string inUserVarID, int inValue, bool inBitState = true )
		{
			UserInfo.Me.SetUserVar( inUserVarID, inValue, inBitState, false );
		}
		
		public static int GetPlayCount(string inGameCountDefID)
		{
			return GetUserData( inGameCountDefID );
		}
		
		/// <summary>
		/// Passes 1 as the value; how the stored count changes is left to SetUserVar.
		/// </summary>
		public static void IncrementPlayCount(string inGameCountDefID)
		{
			SetUserData(inGameCountDefID, 1);
		}
	}

	public static class FallingPhantoms
	{
		public static int GetSurviveCount()
		{
			return Shared.GetUserData("17206");
		}

		public static void IncrementSurviveCount()
		{
			Shared.SetUserData("17206", 1);
		}

		public static int GetWinCount()
		{
			return Shared.GetUserData("17207");
		}

		public static void IncrementWinCount()
		{
			Shared.SetUserData("17207", 1);
		}

		public static int GetWinStreak()
		{
			return Shared.GetUserData("17208");
		}


		public static int GetBestWinStreak()
		{
			return Shared.GetUserData("17210");
		}

		/// <summary>
		/// Stores the current streak, then raises the best streak only if it is beaten. With a best
		/// of 4, a new streak of 5 stores 5 in both vars; a streak reset to 0 leaves the best at 4.
		/// </summary>
		public static void SetWinStreak(int inWinStreak)
		{
			Shared.SetUserData("17208", inWinStreak);

			int prevBestWinStreak = GetBestWinStreak();
			if(inWinStreak > prevBestWinStreak)
			{
				Shared.SetUserData("17210", inWinStreak);
			}
		}
	}

	public static class Overflow
	{
		public static int GetGemCount()
		{
			return Shared.GetUserData( "17205" );
		}

		/// <summary>
		/// Keeps only the highest gem count; a lower or equal value is ignored.
		/// </summary>
		public static void SetGemCount( int inGemCount )
		{
			int prevGemCount = GetGemCount();
			if( inGemCount > prevGemCount )
			{
				Shared.SetUserData( "17205", inGemCount );
			}
		}

		public static int GetLevelCount()
		{
			return Shared.GetUserData( "17212" );
		}


		public static void SetLevelCount( int inLevelCount )
		{
			int prevLevelCount = GetLevelCount();
			if( inLevelCount > prevLevelCount )
			{
				Shared.SetUserData( "17212", inLevelCount );
			}
		}

		/// <summary>
		/// The enum value is turned into a bit index, so each difficulty has its own bit in one
		/// shared var.
		/// </summary>
		public static bool GetDifficultyCompleted( OverflowGameManager.Difficulty inDifficulty )
		{
			int difficultyBit = EnumListAttribute.EnumValueToIndex<OverflowGameManager.Difficulty>(inDifficulty);
			return Shared.GetUserDataBit( "34226", difficultyBit );
		}

		public static void SetDifficultyCompleted( OverflowGameManager.Difficulty inDifficulty )
		{
			int difficultyBit = EnumListAttribute.EnumValueToIndex<OverflowGameManager.Difficulty>(inDifficulty);
			// Passes the bit index as the value with inBitState left true; GetDifficultyCompleted
			// reads back the same index.
			Shared.SetUserData( "34226", difficultyBit );
		}
	}

	public static class LongShot
	{
		public static int GetHighScore()
		{
			return Shared.GetUserData( "17277" );
		}

		public static void SetHighScore( int inScore )
		{
			int prevHighScore = GetHighScore();
			if( inScore > prevHighScore )
			{
				Shared.SetUserData( "17277", inScore );
			}
		}
	}

	public static class PillBugs
	{
		static List<string> _highScoreDefIDs;
		static List<string> _goldBugDefIDs;

		/// <summary>
		/// Must run before any per-level accessor. Walks levels 1, 2, 3 and so on, and stops at the
		/// first level missing either ID. If high-score and gold-bug constants exist for levels 1
		/// to 3, both lists end with 3 entries (index 0 is level 1) and the loop stops at level 4.
		/// </summary>
		public static void InitUserVars()
		{
			_highScoreDefIDs = new List<string>();
			_goldBugDefIDs = new List<string>();

			string highScoruIDAtLevel = "1";
			string goldBugIDAtLevel = "1";
			int level = 1;
			while( highScoruIDAtLevel != null && goldBugIDAtLevel != null )
			{
				highScoruIDAtLevel = GetHighScoreDefID( level );
				goldBugIDAtLevel = GetGoldBugDefID( level );

				if( highScoruIDAtLevel != null && goldBugIDAtLevel != null )
				{
					_highScoreDefIDs.Add( highScoruIDAtLevel );
					_goldBugDefIDs.Add( goldBugIDAtLevel );
				}


				level++;

			}
		}

		static string GetHighScoreDefID( int inLevel )
		{
			return GetLevelDefID( "MINIGAME_PILLBUGS_HIGHSCORE_", inLevel );
		}

		static string GetGoldBugDefID( int inLevel )
		{
			return GetLevelDefID( "MINIGAME_PILLBUGS_L", inLevel );
		}

		/// <summary>
		/// Builds a field name from the base plus the level number and reads that public static
		/// field of UserVarsDefDefines by reflection. If no such field exists it returns null,
		/// which ends the InitUserVars loop.
		/// </summary>
		static string GetLevelDefID( string inBaseIDName, int inLevel )
		{
			string levelDefID = null;

			System.Type userVarsDefDefinesType = typeof( UserVarsDefDefines );
			FieldInfo fiHighScore = userVarsDefDefinesType.GetField( inBaseIDName + inLevel );
			if( fiHighScore != null )
			{
				levelDefID = (string)fiHighScore.GetValue( null );
			}

			return levelDefID;
		}

		/// <summary>
		/// inLevel is a zero-based index into the lists; an out-of-range level reads as 0 instead
		/// of throwing.
		/// </summary>
		public static int GetHighScore( int inLevel )
		{
			if( inLevel < 0 || inLevel >= _highScoreDefIDs.Count )
			{
				return 0;
			}
			else
			{
				return Shared.GetUserData( _highScoreDefIDs[inLevel] );
			}
		}

		/// <summary>
		/// Out-of-range levels are ignored; within range, only a higher score is written.
		/// </summary>
		public static void SetHighScore( int inLevel, int inScore )
		{
			if( inLevel < 0 || inLevel >= _highScoreDefIDs.Count )
			{
				return;
			}

			int prevHighScore = GetHighScore( inLevel );
			if( inScore > prevHighScore )
			{
				Shared.SetUserData( _highScoreDefIDs[inLevel], inScore );
			}
		}

		public static int GetLevelUnLockedCount()
		{
			return Shared.GetUserData( "17213" );
		}

		public static void SetLevelUnLockedCount( int inLevelCount )
		{
			int prevLevelCount = GetLevelUnLockedCount();
			if( inLevelCount > prevLevelCount )
			{
				Shared.SetUserData( "17213", inLevelCount );
			}
		}

		/// <summary>
		/// True when the zero-based level is below the larger of the stored and session unlock
		/// counts. With a stored count of 2 and a session count of 3, levels 0 to 2 are unlocked
		/// and level 3 is locked.
		/// </summary>
		public static bool IsLevelUnLocked( int inLevel, int inSessionUnlockedCount = 0)
		{
			int levelsUnlocked = GetLevelUnLockedCount();
			levelsUnlocked = Mathf.Max(levelsUnlocked, inSessionUnlockedCount);

			if( inLevel < levelsUnlocked)
			{
				return true;
			}

			return false;
		}

		public static int GetGoldBugCount( int inLevel )
		{
			if( inLevel < 0 || inLevel >= _goldBugDefIDs.Count )
			{
				return 0;
			}
			else
			{
				return Shared.GetUserData( _goldBugDefIDs[inLevel] );
			}
		}

		/// <summary>
		/// Writes count as given, with no comparison to the stored value.
		/// </summary>
		public static void SetGoldBugCount( int inLevel, int count )
		{
			if( inLevel < 0 || inLevel >= _goldBugDefIDs.Count )
			{
				return;
			}
			Shared.SetUserData(_goldBugDefIDs[inLevel], count);
		}

		public static int CountThreeGoldBugLevels()
		{
			int levelsWithThreeGoldBugs = 0;
			for( int i = 0; i < _goldBugDefIDs.Count; i++ )
			{
				if( GetGoldBugCount(i) >= 3 )
				{
					levelsWithThreeGoldBugs++;
				}
			}
			return levelsWithThreeGoldBugs;
		}

		public static int GetBugsHitCount()
		{
			return Shared.GetUserData( "17214" );
		}

		/// <summary>
		/// Passes inAmount as the value; how it combines with the stored total is left to
		/// SetUserVar.
		/// </summary>
		public static void IncrementBugsHitCount( int inAmount )
		{
			Shared.SetUserData("17214", inAmount);
		}

		public static bool GetPrizeLevelCompleted( int inPrizeLevelBit )
		{
			return Shared.GetUserDataBit( "34449", inPrizeLevelBit );
		}

		/// <summary>
		/// Bit-style var: the bit index is passed as the value and read back by
		/// GetPrizeLevelCompleted.
		/// </summary>
		public static void SetPrizeLevelCompleted( int inPrizeLevelBit )
		{
			Shared.SetUserData( "34449", inPrizeLevelBit );
		}
	}

	public static class PhantomRunner
	{
		public static int GetHighScore()
		{
			return Shared.GetUserData( "17290" );
		}

		public static void SetHighScore(int inScore)
		{
			int prevHighScore = GetHighScore();
			if(inScore > prevHighScore)
			{
				Shared.SetUserData( "17290", inScore );
			}
		}

		public static bool IsTutorialCompleted()
		{
			return Shared.GetUserData( "19023" ) != 0;
		}

		public static void SetTutorialCompleted( bool completed )
		{
			Shared.SetUserData( "19023", completed ? 1 : 0 );
		}
	}

	public static class FingerDodge
	{
		public static int GetHighScore()
		{
			return Shared.GetUserData( "18692" );
		}

		public static void SetHighScore(int inScore)
		{
			int prevHighScore = GetHighScore();
			if(inScore > prevHighScore)
			{
				Shared.SetUserData( "18692", inScore );
			}
		}
	}

	public static class WhackAPhantom
	{
		public static int GetHighScore()
		{
			return Shared.GetUserData( "37161" );
		}

		public static void SetHighScore(int inScore)
		{
			// Writes the score as given, without the higher-only check the other high-score
			// setters make.
			Shared.SetUserData( "37161", inScore );
			
		}
	}
	public static class SkeeBall
	{
		public static int GetHighScore()
		{
			return Shared.GetUserData( "37274" );
		}

		public static void SetHighScore(int inScore)
		{
			Shared.SetUserData( "37274", inScore );
			
		}
	}

	public static class PhantomBlast
	{
		private static List<string> _bestTimeDefIDs;

		/// <summary>
		/// Each level's stored int packs stars earned into the top 8 bits and best time into the
		/// low 24, so a time above 16,777,215 cannot be kept whole.
		/// </summary>
		const int bestTimeMask = 0x00FFFFFF;
		const int starsEarnedMask = unchecked((int)0xFF000000);
		const int starsEarnedShiftBits = 24;

		/// <summary>
		/// Same walk as PillBugs.InitUserVars, but over one ID family, stopping at the first
		/// missing level; call it before any per-level accessor.
		/// </summary>
		public static void InitUserVars()
		{
			_bestTimeDefIDs = new List<string>();

			string highScoruIDAtLevel = "1";
			int level = 1;
			while( highScoruIDAtLevel != null )
			{
				highScoruIDAtLevel = GetHighScoreDefID( level );

				if( highScoruIDAtLevel != null )
				{
					_bestTimeDefIDs.Add( highScoruIDAtLevel );
				}

				level++;

			}
		}

		static string GetHighScoreDefID( int inLevel )
		{
			return GetLevelDefID( "MINIGAME_PHANTOMBLAST_BESTTIME", inLevel );
		}

		static string GetLevelDefID( string inBaseIDName, int inLevel )
		{
			string levelDefID = null;

			System.Type userVarsDefDefinesType = typeof( UserVarsDefDefines );
			FieldInfo fiHighScore = userVarsDefDefinesType.GetField( inBaseIDName + inLevel );
			if( fiHighScore != null )
			{
				levelDefID = (string)fiHighScore.GetValue( null );
			}

			return levelDefID;
		}

		public static int GetBestTime( int inLevel )
		{
			if( inLevel < 0 || inLevel >= _bestTimeDefIDs.Count )
			{
				return 0;
			}
			else
			{
				return bestTimeMask & Shared.GetUserData( _bestTimeDefIDs[inLevel] );
			}
		}

		public static int GetStarsEarned( int inLevel )
		{
			if( inLevel < 0 || inLevel >= _bestTimeDefIDs.Count )
			{
				return 0;
			}
			else
			{
				// Casts to uint before shifting so the top bit is not sign-extended. 3 stars are
				// stored as 0x03000000 and shift back to 3, and a count of 200 or more, which sets
				// the sign bit, still comes back positive.
				uint preConvertValue = (uint)(starsEarnedMask & Shared.GetUserData( _bestTimeDefIDs[inLevel] ));
				return (int)( preConvertValue >> starsEarnedShiftBits );
			}
		}

		public static void SetBestLevelValues( int inLevel, int inBestTime, int inStarsEarned )
		{
			if( inLevel < 0 || inLevel >= _bestTimeDefIDs.Count )
			{
				return;
			}

			int prevBestTime = GetBestTime( inLevel );
			// A stored time of 0 is treated as no time yet, so the new time wins the Min below
			// instead of 0.
			if( prevBestTime == 0 )
			{
				prevBestTime = inBestTime;
			}

			int prevStarsEarned = GetStarsEarned( inLevel );

			// Stars only go up and time only goes down. A first run of time 4500 with 2 stars
			// stores (2 << 24) | 4500. A later run of 5000 with 3 stars keeps 4500 and raises the
			// stars to 3.
			int starsEarnedToStore = Mathf.Max( inStarsEarned, prevStarsEarned ) << starsEarnedShiftBits;
			int bestTimeToStore = bestTimeMask & Mathf.Min( inBestTime, prevBestTime );

			int dataToStore = starsEarnedToStore | bestTimeToStore;

			Shared.SetUserData( _bestTimeDefIDs[inLevel], dataToStore );
		}
	}

	public static class Dash
	{
		/// <summary>
		/// Uses the same var IDs as PhantomRunner, so Dash and PhantomRunner read and write one
		/// shared high score and one shared tutorial flag.
		/// </summary>
		public static int GetHighScore()
		{
			return Shared.GetUserData( "17290" );
		}

		public static void SetHighScore(int inScore)
		{
			int prevHighScore = GetHighScore();
			if(inScore > prevHighScore)
			{
				Shared.SetUserData( "17290", inScore );
			}
		}

		public static bool IsTutorialCompleted()
		{
			return Shared.GetUserData( "19023" ) != 0;
		}

		public static void SetTutorialCompleted( bool completed )
		{
			Shared.SetUserData( "19023", completed ? 1 : 0 );
		}
	}

	public static class HiddenImage
	{
		static List<string> _progressDefIDs;

		const int progressMask = 0x00FFFFFF;
		const int starsEarnedMask = unchecked((int)0xFF000000);
		const int starsEarnedShiftBits = 24;

		/// <summary>
		/// Must run before SetLevelValues. Besides collecting IDs, it unpacks each level's stored
		/// value into the caller's arrays at index level - 1, so both arrays need a slot for every
		/// level that has a UserVarsDefDefines field.
		/// </summary>
		public static void InitUserVars( ref int[] refLevelsProgress, ref int[] refLevelsStarsEarned )
		{
			_progressDefIDs = new List<string>();

			string progressDefIDAtLevel = "1";
			int level = 1;
			while( progressDefIDAtLevel != null )
			{
				progressDefIDAtLevel = GetLevelDefID( "MINIGAME_HIDDENIMAGE_LEVEL" + level );

				if( progressDefIDAtLevel != null )
				{
					_progressDefIDs.Add( progressDefIDAtLevel );

					int progressData = Shared.GetUserData( progressDefIDAtLevel );

					refLevelsProgress[level - 1] = progressMask & progressData;
					// The top 8 bits hold stars; they are shifted down as uint so they come back
					// non-negative.
					refLevelsStarsEarned[level - 1] = (int)((uint)( starsEarnedMask & progressData ) >> starsEarnedShiftBits);
				}

				level++;

			}
		}

		static string GetLevelDefID( string inBaseIDName)
		{
			string levelDefID = null;

			System.Type userVarsDefDefinesType = typeof( UserVarsDefDefines );
			FieldInfo fiHighScore = userVarsDefDefinesType.GetField( inBaseIDName );
			if( fiHighScore != null )
			{
				levelDefID = (string)fiHighScore.GetValue( null );
			}

			return levelDefID;
		}

		public static void SetLevelValues( int inLevel, int inProgress, int inStarsEarned )
		{
			if( inLevel < 0 || inLevel >= _progressDefIDs.Count )
			{
				return;
			}

			// Shift binds tighter than |, so this is (stars << 24) | the low 24 bits of progress.
			// Only the low 8 bits of inStarsEarned survive, and the result overwrites whatever was
			// stored.
			int combinedValue = inStarsEarned << starsEarnedShiftBits | (progressMask & inProgress);
			Shared.SetUserData( _progressDefIDs[inLevel], combinedValue );
		}

		public static bool GetPrizeLevelCompleted( int inPrizeLevelBit )
		{
			return Shared.GetUserDataBit( "38145", inPrizeLevelBit );
		}

		public static void SetPrizeLevelCompleted( int inPrizeLevelBit )
		{
			Shared.SetUserData( "38145", inPrizeLevelBit );
		}
	}

	public static class Breakout
	{
		public static int GetHighestLevelUnLocked()
		{
			return Shared.GetUserData("33961");
		}

		public static void SetHighestLevelUnLocked( int inHighestLevelUnlocked )
		{
			Shared.SetUserData("33961", inHighestLevelUnlocked);
		}

		public static bool GetPrizeLevelCompleted( int inPrizeLevelBit )
		{
			return Shared.GetUserDataBit( "33959", inPrizeLevelBit );
		}

		public static void SetPrizeLevelCompleted( int inPrizeLevelBit )
		{
			Shared.SetUserData( "33959", inPrizeLevelBit );
		}
	}

	public static class PhantomVortexGame
	{
		public static bool GetPrizeLevelCompleted( int inPrizeLevelBit )
		{
			return Shared.GetUserDataBit( "34778", inPrizeLevelBit );
		}

		public static void SetPrizeLevelCompleted( int inPrizeLevelBit )
		{
			Shared.SetUserData( "34778", inPrizeLevelBit );
		}
	}


	public static class GemBreaker
	{
		public static int GetHighestLevelUnLocked()
		{
			return Shared.GetUserData( "33544" );
		}

		public static void SetHighestLevelUnLocked( int inHighestLevelUnlocked )
		{
			Shared.SetUserData( "33544", inHighestLevelUnlocked );
		}

		public static bool GetPrizeLevelCompleted( int inPrizeLevelBit )
		{
			return Shared.GetUserDataBit( "33901", inPrizeLevelBit );
		}

		public static void SetPrizeLevelCompleted( int inPrizeLevelBit )
		{		
			Shared.SetUserData( "33901", inPrizeLevelBit );
		}
	}
}
