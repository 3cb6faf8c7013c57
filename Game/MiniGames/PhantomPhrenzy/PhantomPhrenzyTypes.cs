/*
 * Enemy kinds, gesture kinds, and a contract supplying level intro and outro cut scenes as
 * IEnumerator sequences.
 */
using System.Collections;

namespace MiniGames.PhantomPhrenzy
{
    public enum EnemyType
    {
        Proto,
        Standard,
        Spiky,
        Heavy,
        Boss,
    }

    public enum GestureTypes
    {
        Horizontal,
        Vertical,
        ArrowUp,
        ArrowDown,
        ArrowLeft,
        ArrowRight,
        Cirlce,
        Infinity,
        Heart,
        /// <summary>
        /// Count is 9, the number of gestures declared above it.
        /// </summary>
        Count,
    }

    public interface ILevelCutScenes
    {
        IEnumerator LevelInCutScene();
        IEnumerator LevelOutCutScene();
    }
}
