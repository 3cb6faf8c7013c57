/*
 * A serializable, empty MiniGameData subclass that adds no fields or behaviour.
 */
using System;

namespace MiniGames.ClawMachine
{
    [System.Serializable]
    public class ClawData : MiniGameData
    {
        public ClawData()
        {
        }
    }
}
