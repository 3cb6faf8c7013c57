/*
 * Drives the mini-game's on-screen UI. This covers the ready/set/go countdown, the new-game button
 * and personal results panel that slide in and out with tweens, the results popup, and a bonus-gem
 * label placed over a world point. It also runs the quit-confirmation flow, which pauses the game
 * while the popup is up. Start caches the game manager and calls ResetUI so every element begins
 * hidden. The button handlers forward to the game manager's Replay, ExitGame, Pause and UnPause.
 */
using UnityEngine;
using System.Collections;

namespace MiniGames.FallingPhantoms
{
    public class FallingPhantomsUIManager : MonoBehaviour
    {
        public UIRoot uiRoot;
        public Camera uiCamera;
        
        public UIButton newGameButton;
        public UIButton closeButton;
        
        public GameObject instructions;
        public GameObject instructions_PCMAC;
        
        [Header("Countdown UI")]
        public float countdownInterval = 1f;
        
        public GameObject clock;
        
        public UILabel bonusGemFlashup;
        
        [Header("Personal Results UI")]
        public GameObject personalResultsContainer;
        public UILabel personalResultsRank;
        public UILabel personalResultsReward;
        
        public UILabel[] countdownStrings;
        
        [Header("Quit Confirmation")]
        public GameObject popup_QuitConfirmation;
        /// <summary>
        /// Tween group numbers handed to UIUtils.PlayTweenGroup when the quit popup opens and
        /// closes.
        /// </summary>
        public int popup_QuitConfirmationTweenIn = 3;
        public int popup_QuitConfirmationTweenOut = 4;
        FallingPhantomsGameManager _game;
        void Start ()
        {
            _game = FallingPhantomsGameManager.instance;
            
            ResetUI();
        }
        
        /// <summary>
        /// Coroutine, so the caller must start it with StartCoroutine. It shows each countdown
        /// label in turn for countdownInterval seconds. The last label plays the go sound and the
        /// others play the ready/set sound. With three labels and 1 s, they appear at 0 s, 1 s and
        /// 2 s, and the coroutine ends at 3 s.
        /// </summary>
        public IEnumerator StartCountdown ()
        {
            WaitForSeconds wait = new WaitForSeconds(countdownInterval);
            int count = 0;
            while (count < countdownStrings.Length)
            {
                countdownStrings[count].gameObject.SetActive(true);
                
                if (count == countdownStrings.Length - 1)
                {
                    FallingPhantomsAudio.PlayPopupGo();
                }
                else
                {
                    FallingPhantomsAudio.PlayPopupReadySet();
                }
                
                yield return wait;
                countdownStrings[count].gameObject.SetActive(false);
                count++;
            }
        }
        
        public void HideCountdownUI ()
        {
            for (int i = 0; i < countdownStrings.Length; ++i)
            {
                // Null entries are skipped here, unlike in StartCountdown.
                if (countdownStrings[i] != null)
                {
                    countdownStrings[i].gameObject.SetActive(false);
                }
            }
        }
        
        public void ShowNewGameButton()
        {
            // Turns interaction back on and slides the button in with its TweenPosition if it has
            // one. HideNewGameButton plays the same tween in reverse.
            newGameButton.isEnabled = true;
            
            TweenPosition t = newGameButton.gameObject.GetComponent<TweenPosition>();

            if(t)
            {
                t.PlayForward();
            }
        }
        
        public void HideNewGameButton()
        {
            newGameButton.isEnabled = false;
            
            TweenPosition t = newGameButton.gameObject.GetComponent<TweenPosition>();

            if(t)
            {
                t.PlayReverse();
            }
        }
        
        /// <summary>
        /// Fills in the rank and reward labels before the panel slides in.
        /// </summary>
        public void ShowPersonalResults (int place, int reward)
        {
            SetPersonalResultsText(place, reward);
            
            TweenPosition t = personalResultsContainer.GetComponent<TweenPosition>();

            if(t)
            {
                t.PlayForward();
            }
        }
        public void HidePersonalResults ()
        {
           TweenPosition t = personalResultsContainer.GetComponent<TweenPosition>();

            if(t)
            {
                t.PlayReverse();
            }
        }
        
        /// <summary>
        /// Changes the caller's rewards array: the player's bonus gems are added to their entry
        /// before it goes to the popup. For example, rewards [10, 5] with playerIndex 1 and bonus 3
        /// become [10, 8]. The close and new-game buttons are hidden until OnPopupClosed in
        /// FallingPhantomsUIActions brings them back.
        /// </summary>
        public void ShowRoundResults (int[] ranks, string[] players, int[] rewards, int playerIndex, int playerBonusGems)
        {
            //Add the bonus gems and resort!
            rewards[playerIndex] += playerBonusGems;
            
            MiniGamePopupUIManager.PopupResultSingleRoundMultiplayer(rewards, players, ranks, playerIndex);
            
            newGameButton.gameObject.SetActive(false);
            HideCloseButton();
            
            FallingPhantomsAudio.PlayPopupGameOver();
        }
        
        public void HideRoundResults ()
        {
        }
        
        public void ShowInstructions ()
        {
            instructions.SetActive(true);
        }
        
        public void HideInstructions ()
        {
            instructions.SetActive(false);
        }
        
        public void ShowClockUI ()
        {
        }
        
        public void HideClockUI ()
        {
        }

        public void ShowBonusGemFlashup(int inGems, Vector3 inWorldPos)
        {
            if(bonusGemFlashup)
            {
                bonusGemFlashup.gameObject.SetActive(true);
                // World point to game-camera viewport (0 to 1), then to UI-camera screen pixels,
                // then scaled into UIRoot units with the origin at screen centre. With
                // manualHeight 720 on a 2560x1440 screen, the ratio is 0.5 and actualWidth is
                // 1280, so screen centre (1280, 720) maps to (0, 0).
                Vector3 viewportPoint = _game.gameCamera.WorldToViewportPoint(inWorldPos);
                Vector3 screenPoint = uiCamera.ViewportToScreenPoint(viewportPoint);
                
                float screenToUIRootRatio = (float)uiRoot.manualHeight / (float)Screen.height;
                
                float actualWidth = uiCamera.aspect * uiRoot.manualHeight;

                screenPoint.x = screenPoint.x * screenToUIRootRatio - actualWidth * 0.5f;
                screenPoint.y = screenPoint.y * screenToUIRootRatio - (uiRoot.manualHeight * 0.5f);
                screenPoint.z = 0;
                
                bonusGemFlashup.gameObject.transform.localPosition = screenPoint;
                // Shows the gem count as a plus sign, the number and an exclamation mark.
                bonusGemFlashup.text = "+" + inGems + "!";
            }
        }
        
        public void HideBonusGemFlashup()
        {
            bonusGemFlashup.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Hides every piece of in-game UI; called from Start.
        /// </summary>
        public void ResetUI ()
        {
            HideCloseButton();
            
            HideClockUI();
            HidePersonalResults();
            HideRoundResults();
            
            HideNewGameButton();
            
            HideBonusGemFlashup();
            
            HideCountdownUI();
        }
        
        void SetPersonalResultsText (int place, int reward)
        {
            personalResultsRank.text = SharedUtils.Ordinal(place);
            personalResultsReward.text = reward.ToString();
        }
        
        /// <summary>
        /// The bracketed hex tags are NGUI colour markup, and each "[-]" ends the most recent
        /// colour. Every column is wrapped in an outer colour, and the player's row is wrapped in a
        /// second, nested colour. The " + bonus" suffix is added only to the player's reward and
        /// only when the bonus is above zero.
        /// </summary>
        void SetRoundResultsText (int[] ranks, string[] playerNames, int[] rewards, int playerIndex, int playerBonusGems)
        {
            string rankText = "[664619]";
            string nameText = "[664619]";
            string rewardText = "[664619]";
            
            for (int i = 0; i < playerNames.Length; ++i)
            {
                if (i > 0)
                {
                    rankText += "\n";
                    nameText += "\n";
                    rewardText += "\n";
                }
                
                if (i == playerIndex)
                {
                    rankText += "[536DE3]";
                    nameText += "[536DE3]";
                    rewardText += "[536DE3]";
                }
            
                rankText += SharedUtils.Ordinal(ranks[i]);
                nameText += playerNames[i];
                rewardText += rewards[i].ToString();
                
                //Add on the bonus gems here only. Therefore it gets factored into the sorting.
                if (i == playerIndex && playerBonusGems > 0)
                {
                    rewardText += " + " + playerBonusGems.ToString();
                }
                
                if (i == playerIndex)
                {
                    rankText += "[-]";
                    nameText += "[-]";
                    rewardText += "[-]";
                }
            }
            
            rankText += "[-]";
            nameText += "[-]";
            rewardText += "[-]";
        }
        
        /// <summary>
        /// Hides the close and new-game buttons and pauses the game if it is not already paused,
        /// then opens the quit popup. HideQuitConfirmation restores both buttons.
        /// </summary>
        public void BtnClicked_TryClose ()
        {
            HideCloseButton();
            
            newGameButton.gameObject.SetActive(false);
            
            if(_game.IsPaused() == false)
            {
                _game.Pause();
            }
            
            ShowQuitConfirmation();
        }
        
        public void BtnClicked_Replay ()
        {
            _game.Replay();
        }
        
        public void BtnClicked_QuitConfirmationYes ()
        {
            _game.ExitGame();
        }
        
        /// <summary>
        /// Backing out of the quit popup resumes play if the game was paused and restores the
        /// hidden buttons.
        /// </summary>
        public void BtnClicked_QuitConfirmationNo ()
        {
            if(_game.IsPaused())
            {
                _game.UnPause();
            }
            
            HideQuitConfirmation();
        }
        
        /// <summary>
        /// Same as answering no, followed by a replay.
        /// </summary>
        public void BtnClicked_QuitConfirmationRestart ()
        {
            if(_game.IsPaused())
            {
                _game.UnPause();
            }
            
            HideQuitConfirmation();
            
            _game.Replay();
        }
        
         public void HideCloseButton ()
        {
            closeButton.gameObject.SetActive(false);
        }
        
        public void ShowCloseButton ()
        {
            closeButton.gameObject.SetActive(true);
        }
        
        public void ShowQuitConfirmation ()
        {
            popup_QuitConfirmation.SetActive(true);
            
            UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenIn);
        }
        /// <summary>
        /// Plays the popup's out tween; the popup object itself is not deactivated here.
        /// </summary>
        public void HideQuitConfirmation ()
        {
            UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenOut);
            
            ShowCloseButton();
            
            newGameButton.gameObject.SetActive(true);
        }
    }
}
