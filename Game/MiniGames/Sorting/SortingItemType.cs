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

        // A generic receptacle (this value or above, the incinerator) takes every item: the phantoms
        // (Bad and up) are burnt, a good item (below) counts as a miss.
        Generic_1 = Bad,
    }
}
