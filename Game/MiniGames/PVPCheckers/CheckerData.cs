/*
 * Holds tunable gem values for checkers: payout bounds, 50 to 600 by default, and rewards for
 * single through quad jumps.
 */
using System;
using UnityEngine;

namespace MiniGames.PVPCheckers
{
    [Serializable]
    public class CheckerData : MiniGameData
    {
        public int maxGemPayout = 600;
        public int minGemPayout = 50;

        public int gemsPerSingleJump = 5;
        public int gemsPerDoubleJump = 25;
        public int gemsPerTripleJump = 50;
        public int gemsPerQuadJump = 150;
    }
}
