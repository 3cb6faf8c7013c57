/*
 * An asset holding the list of Breakout level definitions, each a BreakoutLevelData.
 */
using MiniGames.Breakout;
using UnityEngine;
using static MiniGames.Breakout.BreakoutData;

namespace MiniGames.Breakout
{
    public class BreakoutData_Scriptable : ScriptableObject
    {


        public BreakoutLevelData[] levels;
    }
}
