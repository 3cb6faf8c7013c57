/*
 * Defines the board cell types and the per-level settings: block rows, enemy timing and counts,
 * and power-up chances.
 */
using UnityEngine;
using MiniGames.Breakout;
using static MiniGames.Breakout.BreakoutData.BreakoutLevelData;

namespace MiniGames.Breakout
{
    public class BreakoutData : MonoBehaviour
    {
        const int MAX_COLUMNS = 9;

        /// <summary>
        /// Values fall into ranges. Colour blocks run from 2 to 8 in order, and the HITSx2, HITSx1
        /// and HITSx0 blocks are 50, 52 and 53. The paddle is 100, the ball 101, the walls 110 to
        /// 113 and the enemies 120 to 122.
        /// </summary>
        public enum EBoardData
        {
            NONE = 0,
            RED = 2,
            ORANGE,
            YELLOW,
            GREEN,
            BLUE,
            INDIGO,
            VIOLET,
            HITSx2 = 50,
            HITSx1 = 52,
            HITSx0 = 53,
            PADDLE = 100,
            BALL,
            WALL_LEFT = 110,
            WALL_RIGHT,
            WALL_TOP,
            WALL_BOTTOM,
            ENEMY_BOUNCY = 120,
            ENEMY_BLOCKDROPPER,
            ENEMY_FLOATY
        }

        [System.Serializable]
        public class BreakoutLevelData
        {
            public int numberOfFloatyEnemies;
            public int chanceOfPowerball;

            [Header("Block Patterns")]
            public rowInfo[] rowsInfo;

            [Header("Enemy Creation")]
            public float secondsBeforeFirstEnemy = 10.0f;
            public float secondsBetweenEnemies = 20.0f;

            public int numberOfBouncyEnemies = 999;

            public int maxNumberEnemiesOnScreen = 3;

            [Header("Powerup Creation")]
            public int chanceOfSlow = 30;
            public int chanceOfWide = 35;
            public int chanceOfExtra = 15;
            public int chanceOfSpread = 20;

            /// <summary>
            /// Allocates only the row array; each element stays null until it is assigned.
            /// </summary>
            public BreakoutLevelData(int inNumRows)
            {
                rowsInfo = new rowInfo[inNumRows];
            }
            [System.Serializable]
            public class rowInfo
            {
                /// <summary>
                /// Every row holds MAX_COLUMNS (9) column values.
                /// </summary>
                public int[] columnsInfo = new int[MAX_COLUMNS];
            }

        }
    }
}
