/*
 * Serializable data for one tutorial step: a delay, the IDs of items active during it, start and
 * end paw positions, the event that completes it, and localized text with its screen position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.Cookoff
{
    [System.Serializable]
    public struct CookoffTutorialStep
    {
        public float delay;

        public List<string> activeItemIDs;

        public Vector2 pawStartPos;
        public Vector2 pawEndPos;

        public CookoffEventManager.TutorialEvent completeEvent;

        // now pointing to a localization item
        [RootSelector("Localization", "LocalizationChartData")]
        public string localizationDefID;
        public Vector2 textPos;
    }

}
