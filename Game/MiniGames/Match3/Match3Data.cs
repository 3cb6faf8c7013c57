/*
 * Serializable Match3 settings that extend MiniGameData with four Halloween custom color ids and a
 * Halloween prize chance.
 */
using System;

namespace MiniGames.Match3
{
    [System.Serializable]
    public class Match3Data : MiniGameData
    {
        /// <summary>
        /// Each color id is tagged with a RootSelectorCompact attribute naming a slot and
        /// "ColorChartData".
        /// </summary>
        [RootSelectorCompact( "HalloweenCustomColor1", "ColorChartData" )]
        public string halloweenDayCustomColorId1;

        [RootSelectorCompact( "HalloweenCustomColor2", "ColorChartData" )]
        public string halloweenDayCustomColorId2;

        [RootSelectorCompact( "HalloweenCustomColor3", "ColorChartData" )]
        public string halloweenDayCustomColorId3;

        [RootSelectorCompact( "HalloweenCustomColor4", "ColorChartData" )]
        public string halloweenDayCustomColorId4;

        /// <summary>
        /// Chance value, defaulting to 0.2.
        /// </summary>
        public float halloweenDayPrizeChance = 0.2f;
    }
}
