/*
 * Adds the gem reward for a winning vote to the shared mini-game data, with a default of 50.
 */
using System;
using UnityEngine;

namespace MiniGames.MadLibs
{
    [System.Serializable]
    public class MadLibsData : MiniGameData
    {
	    public int correctVoteGemReward = 50;
    }
}
