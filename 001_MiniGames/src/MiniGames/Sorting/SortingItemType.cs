using UnityEngine;

namespace MiniGames.Sorting
{
    /// <summary>
    /// A, B and C are 0 to 2. Bad is 3, and BadA to BadC are 4 to 6.
    /// </summary>
    public enum SortingItemType
    {
        A,
        B,
        C,

        Bad,
        BadA,
        BadB,
        BadC,

        // Generic receptacles (values from 7 up) take every item.
        Generic_1,
    }
}
