/*
 * Serializable tuning values for the hidden-image game, extending MiniGameData. The Header and
 * Space attributes only group fields in the Unity inspector. Array lengths are not fixed here and
 * come from serialized data.
 */
using UnityEngine;

namespace MiniGames.HiddenImage
{
    [System.Serializable]
    public class HiddenImageData : MiniGameData
    {
        [Header("Control Tuning")]
        public float dragAmmount = 18;

        [Header("Gems Awards")] 
        public int gemsAwardedPerObjectFound = 5;

        public int gemsAwardedPerHintedObjectFound = 2;
        
        [Space(10)]
        public int[] gemStarPayouts;

        [Space(10)]
        public int[] Round1ItemsToFind;
        public int[] Round2ItemsToFind;
        public int[] Round3ItemsToFind;
        public int[] Round4ItemsFor2Star;
        public int[] Round4ItemsFor3Star;

        /// <summary>
        /// Defaults apply only when the serialized data lacks a value.
        /// </summary>
        public int hintLeftBonus = 5;

        public float hintMaskTime = 20f;

        [Header("Prizes")] public int[] prizeLevels;
    }
}
