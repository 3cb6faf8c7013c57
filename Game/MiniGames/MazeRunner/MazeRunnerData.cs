/*
 * Serializable MazeRunner data type that adds no fields to MiniGameData.
 */
using System;

namespace MiniGames.MazeRunner
{
    [Serializable]
    public class MazeRunnerData : MiniGameData
    {
    }
}
