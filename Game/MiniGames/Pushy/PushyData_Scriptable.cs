/*
 * Asset holding the obstacle patterns that a round picks by index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.Pushy
{
    public class PushyData_Scriptable : ScriptableObject
    {
        public List<PushyData.GamePattern> gamePatterns = new List<PushyData.GamePattern>();
    }
}
