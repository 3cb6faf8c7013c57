/*
 * Enables or disables parts of the scene by kitchen tier. When a Cookoff stage starts, the current
 * stage's tier is compared with a minimum, and the result drives all three lists at once. Until
 * the first stage start, everything keeps its scene state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.Cookoff
{
    public class CookoffTierDependent : ManagedBehaviour
    {
        [Range(1, 10)]
        [SerializeField]
        private int _minTier = 1;
        [SerializeField]
        private List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        [SerializeField]
        [Tooltip("Objects that are active only when this object is ON")]
        private List<GameObject> _onObjects = new List<GameObject>();
        [SerializeField]
        [Tooltip("Objects that are active only when this object is OFF")]
        private List<GameObject> _offObjects = new List<GameObject>();

        #region setup

        public override void MStart()
        {
            base.MStart();

            CookoffGameManager.instance.OnStageStarted += OnStageStarted;
        }

        private void OnStageStarted()
        {
            // With _minTier 3, a tier of 3 or more turns everything on, while a tier of 2 disables
            // the behaviours and shows only the off objects.
            SetEnabled(CookoffGameManager.instance.CurrentStageConfig.KitchenTier >= _minTier);
        }

        private void SetEnabled(bool inIsEnabled)
        {
            for (int i = 0; i < _behaviours.Count; i++)
            {
                _behaviours[i].enabled = inIsEnabled;
            }

            for (int i = 0; i < _onObjects.Count; i++)
            {
                _onObjects[i].SetActive(inIsEnabled);
            }

            for (int i = 0; i < _offObjects.Count; i++)
            {
                _offObjects[i].SetActive(!inIsEnabled);
            }
        }
        #endregion
    }
}
