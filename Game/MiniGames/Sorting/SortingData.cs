/*
 * Serializable data type for the sorting game; it adds nothing to MiniGameData.
 */
using UnityEngine;

namespace MiniGames.Sorting
{
    [System.Serializable]
    public class SortingData : MiniGameData
    {

    }
}
