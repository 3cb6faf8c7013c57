/*
 * Holds the level and board-layout tables set in the inspector and answers lookups by level index.
 * The serializable classes describe a level as a choice of board layout, whether a heart is forced
 * at the start, and waves of phantoms with health, damage and turn settings.
 */
using UnityEngine;

namespace MiniGames.Match3
{
[System.Serializable]
public class PhantomInfo
{
	public PhantomType type;
	public bool useRandomRange = false;
	public float health, healthRangeEnd;
	public float attackDamageBase, attackDamageMaxBonus;
	public int turnsToAttack = 0;
	public int startingTurnCount = 0; // we will only count down turns on this one after it has been delayed this many turns.
	public int startingTurnCountEnd; // if we specify random range...
}


[System.Serializable]
public class BoardLayout
{
	public string name;
	[TextArea(7,7)]
	public string layout;
}

[System.Serializable]
public class WaveInfo
{
	public PhantomInfo[] phantoms;
}

[System.Serializable]
public class LevelInfo
{
	/// <summary>
	/// -1 makes GetBoardLayout pick a layout at random on every call.
	/// </summary>
	public int boardLayoutIndex; // -1 = random board
	public bool forceHeartAtStart = false;
	public WaveInfo[] waves;
}

public class Match3LevelManager : MonoBehaviour
{
	public BoardLayout[] boardLayouts = null;
	public LevelInfo[] levels = null;

	public LevelInfo GetLevel(int inLevel)
	{
		// An out-of-range index returns null instead of throwing.
		if(inLevel < 0 || inLevel >= levels.Length) { return null; }
		return levels[inLevel];
	}

	public int GetRandomLevelIndex()
	{
		// The integer Random.Range excludes its upper bound, so the result is a valid index
		// whenever levels is non-empty.
		return Random.Range(0, levels.Length);
	}

	public BoardLayout GetBoardLayout(int inLevel)
	{
		int boardLayoutIndex = GetLevel(inLevel).boardLayoutIndex;
		if(boardLayoutIndex == -1) {
			boardLayoutIndex = Random.Range(0, boardLayouts.Length);
		}
		// A stored index outside the layout array yields null.
		if(boardLayoutIndex < 0 || boardLayoutIndex >= boardLayouts.Length) { return null; }
		return boardLayouts[boardLayoutIndex];
	}
}

} // namespace MiniGames.Match3
