/*
 * Runs a data-driven tutorial one step at a time. Each step listens for its completion event,
 * limits the usable items, waits its delay and then shows a paw hint. When the event fires,
 * cleanup runs and the next step starts, until the steps run out. The coroutines run on GCR, so
 * they are stopped explicitly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

namespace MiniGames.Cookoff
{
    public class CookoffTutorialProcessor : ManagedBehaviour
    {
        public bool TutorialCompleted { get { return _tutorialCompleted; } }

        /// <summary>
        /// Starts true, so the processor reads as completed before any tutorial is given.
        /// </summary>
        private bool _tutorialCompleted = true;
        private int _tutorialStep = 0;
        private CookoffTutorialData _data;
        private Coroutine _processRoutine;

        public void ProcessTutorial(CookoffTutorialData inData)
        {
            _data = inData;
            _tutorialStep = 0;
            _processRoutine = GCR.instance.StartCoroutine(DoTutorialStep(_tutorialStep));
        }

        private IEnumerator DoTutorialStep(int inStep)
        {
            _tutorialStep = inStep;

            if (_tutorialStep < _data.tutorialSteps.Count)
            {
                _tutorialCompleted = false;
                CookoffTutorialStep curStep = _data.tutorialSteps[_tutorialStep];
                CookoffEventManager.instance.GetAction(curStep.completeEvent).AddListener(OnStepCompletionEvent);

                // The first step uses a one-entry list before the delay and switches to its own
                // item IDs only after the wait, while later steps use their own IDs at once.
                if (_tutorialStep == 0)
                {
                    CookoffGameManager.instance.ItemDisabler.DisableItemsExcept(new List<string>(){ "-1" } );
                }
                else
                {
                    CookoffGameManager.instance.ItemDisabler.DisableItemsExcept(curStep.activeItemIDs);
                }

                yield return new WaitForSeconds(curStep.delay);

                if (inStep == 0)
                {
                    CookoffGameManager.instance.ItemDisabler.DisableItemsExcept(curStep.activeItemIDs);
                }

                string tutorialText = string.Empty;
                // Text is looked up only for a non-empty ID; otherwise the hint shows an empty
                // string.
                if (curStep.localizationDefID != string.Empty && curStep.localizationDefID != null)
                {
                    tutorialText = LocalizationChartData.GetDefWithDefID(curStep.localizationDefID, true).localizedString;
                }
                CookoffGameManager.instance.UIManager.OpenPawTutorial(curStep.pawStartPos, curStep.pawEndPos, tutorialText, curStep.textPos);
            }
            else
            {
                _tutorialCompleted = true;
            }
        }

        private void OnStepCompletionEvent()
        {
            CookoffGameManager.instance.UIManager.ClosePawTutorial();
            CookoffGameManager.instance.ItemDisabler.ReEnableItems();
            // This removal uses the current _tutorialStep, so it must run before the step
            // advances.
            CookoffEventManager.instance.GetAction(_data.tutorialSteps[_tutorialStep].completeEvent).RemoveListener(OnStepCompletionEvent);

            // If the event fires before the delay ends, the earlier routine is still waiting;
            // stopping it keeps two hints from showing.
            if (_processRoutine != null)
            {
                GCR.instance.StopCoroutine(_processRoutine);
            }
            _processRoutine = GCR.instance.StartCoroutine(DoTutorialStep(_tutorialStep+1));
        }

        public override void MOnDestroy()
        {
            base.MOnDestroy();

            if (_processRoutine != null)
            {
                GCR.instance.StopCoroutine(_processRoutine);
            }
            if (_data != null)
            {
                // A listener stays attached only while a step is unfinished, so none is removed
                // once the steps have run out.
                if (!_tutorialCompleted)
                {
                    CookoffEventManager.instance.GetAction(_data.tutorialSteps[_tutorialStep].completeEvent).RemoveListener(OnStepCompletionEvent);
                }
                CookoffGameManager.instance.UIManager.ClosePawTutorial();
                CookoffGameManager.instance.ItemDisabler.ReEnableItems();
            }
        }
    }
}
