/*
 * Runs the horse race screen's widgets: the countdown text, the boost button and its carrot icons,
 * the emote buttons, the round results table, the gems-earned popup and the error popup. Start
 * caches the game manager singleton and binds the six emote buttons to showEmote with the indexes
 * 0 to 5. The other public methods show or hide their group and play a tween group on it when they
 * are called. Boost presses are passed to the game manager only while setBoostActive has last been
 * given true. Methods that use the game manager need Start to have run first.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

namespace MiniGames.HorseRace
{
    public class HorseRaceUIManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Start, so btnPressedBoost, showEmote, showRoundResults and onBtnClose depend on
        /// Start having run.
        /// </summary>
        private HorseRaceGameManager _theGame;
        
        public UIButton btn_exitGame;

        public GameObject group_startRaceText;

        public UILabel lbl_waitingForOtherHorsesFront;
        public UILabel lbl_waitingForOtherHorsesBack;

        public UILabel lbl_readyFront;
        public UILabel lbl_readyBack;
        public UILabel lbl_setFront;
        public UILabel lbl_setBack;
        public UILabel lbl_goFront;
        public UILabel lbl_goBack;

        public UILabel lbl_instructionTextFront;
        public UILabel lbl_instructionTextBack;

        public GameObject instructionText_iOS;
        public GameObject instructionText_PCMAC;

        public GameObject group_playerHasLeft;
        public UILabel lbl_playerHasLeftFront;
        public UILabel lbl_playerHasLeftBack;

        public GameObject group_nextRoundIn;
        public UILabel lbl_nextRace;
        public UILabel lbl_timeToNextRace;

        public GameObject group_errorMessagePopup;
        public UIButton btn_exitGameError;
        public UILabel lbl_errorHeader;
        public UILabel lbl_errorMessage;
        public UILabel lbl_exitButton;

        public GameObject group_ProgressSlider;
        public UISlider slide_player1;
        public GameObject spr_slidePlayer1;
        public UISlider slide_opponent1;
        public GameObject spr_slideOpponent1;
        public UISlider slide_opponent2;
        public GameObject spr_slideOpponent2;
        public UISlider slide_opponent3;
        public GameObject spr_slideOpponent3;
        public UISlider slide_opponent4;
        public GameObject spr_slideOpponent4;
        public UISlider slide_opponent5;
        public GameObject spr_slideOpponent5;

        public GameObject group_boostButton;
        public UIButton btn_boost;
        public GameObject spr_boost1;
        public GameObject spr_boost2;
        public GameObject spr_boost3;
        
        public UIButton btn_emo_cool;
        public UIButton btn_emo_ninja;
        public UIButton btn_emo_wink;
        public UIButton btn_emo_tongue;
        public UIButton btn_emo_shock;
        public UIButton btn_emo_sleep;
        
        public GameObject group_roundResults;
        
        public UIButton btn_roundResults_playAgain;
        public UIButton btn_roundResults_quit;

        public UITexture spr_funFactPic;
        public UILabel lbl_funFactText;

        public GameObject group_roundResults_place1;
        public UILabel lbl_place1_name;
        public UILabel lbl_place1_gems;

        public GameObject group_roundResults_place1_you;
        public UILabel lbl_place1_name_you;
        public UILabel lbl_place1_gems_you;

        public GameObject group_roundResults_place2;
        public UILabel lbl_place2_name;
        public UILabel lbl_place2_gems;

        public GameObject group_roundResults_place2_you;
        public UILabel lbl_place2_name_you;
        public UILabel lbl_place2_gems_you;

        public GameObject group_roundResults_place3;
        public UILabel lbl_place3_name;
        public UILabel lbl_place3_gems;

        public GameObject group_roundResults_place3_you;
        public UILabel lbl_place3_name_you;
        public UILabel lbl_place3_gems_you;

        public GameObject group_roundResults_place4;
        public UILabel lbl_place4_name;
        public UILabel lbl_place4_gems;
        
        public GameObject group_roundResults_place4_you;
        public UILabel lbl_place4_name_you;
        public UILabel lbl_place4_gems_you;
        
        public GameObject group_roundResults_place5;
        public UILabel lbl_place5_name;
        public UILabel lbl_place5_gems;
        
        public GameObject group_roundResults_place5_you;
        public UILabel lbl_place5_name_you;
        public UILabel lbl_place5_gems_you;
        
        public GameObject group_roundResults_place6;
        public UILabel lbl_place6_name;
        public UILabel lbl_place6_gems;
        
        public GameObject group_roundResults_place6_you;
        public UILabel lbl_place6_name_you;
        public UILabel lbl_place6_gems_you;

        public MiniGamePopupUI_MPResultRow row1;
        public MiniGamePopupUI_MPResultRow row2;
        public MiniGamePopupUI_MPResultRow row3;
        public MiniGamePopupUI_MPResultRow row4; 
        public MiniGamePopupUI_MPResultRow row5;
        public MiniGamePopupUI_MPResultRow row6;
        
        public GameObject obj_gemsEarnedPopup;
        public UILabel lbl_xxxGemsEarned;
        public UIButton btn_playAgainGemsEarnedYes;
        public UIButton btn_playAgainGemsEarnedNo;
        
        public GameObject obj_playerExpresssionBubble;
        public GameObject spr_playerExpression_sunglasses;
        public GameObject spr_playerExpression_ninja;
        public GameObject spr_playerExpression_wink;
        public GameObject spr_playerExpression_tongue;
        public GameObject spr_playerExpression_shocked;
        public GameObject spr_playerExpression_zzz;
        
        public GameObject spr_boostButtonGlow;
        /// <summary>
        /// Written only by setBoostActive and read by btnPressedBoost, so a press counts only while
        /// boost is switched on.
        /// </summary>
        private bool boostEnabled = false;

        /// <summary>
        /// Built on the first call to showRoundResults from row1 to row6, in that order.
        /// </summary>
        private MiniGamePopupUI_MPResultRow[] roundResultRows;

        public void btnPressedEmoCool()
        {
        }

        public void btnPressedEmoNinja()
        {
        }

        public void btnPressedEmoWink()
        {
        }

        public void btnPressedEmoTongue()
        {
        }

        public void btnPressedEmoShock()
        {
        }

        public void btnPressedEmoSleep()
        {
        }


        public void btnPressedPlayAnotherRound()
        {
        }

        public void btnPressedDoneRacing()
        {
        }

        public void btnPressedBoost()
        {
            // While boost is off the press is ignored, even if the button still sends clicks.
            if (boostEnabled)
            {
                _theGame.onBoostButton();
            }
        }

        /// <summary>
        /// Shows one icon per available boost, filling from spr_boost3 upward: 2 shows spr_boost3
        /// and spr_boost2 and hides spr_boost1, and any count above 3 shows all three. The glow is
        /// hidden only at exactly 0, and any other count leaves it as it was.
        /// </summary>
        public void carrots(int boostsAvailable)
        {
            spr_boost1.SetActive(false);
            spr_boost2.SetActive(false);
            spr_boost3.SetActive(false);

            if (boostsAvailable > 0)
                spr_boost3.SetActive(true);

            if (boostsAvailable > 1)
                spr_boost2.SetActive(true);

            if (boostsAvailable > 2)
                spr_boost1.SetActive(true);

            if (boostsAvailable == 0)
            {
                spr_boostButtonGlow.SetActive(false);
            }
        }

        public void setBoostActive(bool active)
        {
            // The button component, the three icons, the glow and boostEnabled all follow the same
            // flag, so turning boost on shows all three icons until carrots sets a count.
            btn_boost.enabled = active;

            spr_boost1.SetActive(active);
            spr_boost2.SetActive(active);
            spr_boost3.SetActive(active);

            spr_boostButtonGlow.SetActive(active);
            boostEnabled = active;

            if (active)
            {
                // The glow tween group plays only when boost is turned on. Turning it off just
                // hides the glow.
                UIUtils.PlayTweenGroup(spr_boostButtonGlow, 8000);
            }
        }

        public void exitTheGame()
        {
        }

        /// <summary>
        /// Activates the start-race group and plays its first tween group. hideDlg deactivates the
        /// same group.
        /// </summary>
        public void showWaiting()
        {
            SharedUtils.SetActiveUI(group_startRaceText, true);
            UIUtils.PlayTweenGroup(group_startRaceText, 1000);
        }

        public void showReady()
        {
            // This plays a different tween group on the start-race group without activating the
            // group, so it relies on showWaiting having shown it. It also hides the instruction
            // and waiting labels.
            UIUtils.PlayTweenGroup(group_startRaceText, 1100);

            CoreSharedUtils.SetActive(lbl_instructionTextFront.gameObject, false);
            CoreSharedUtils.SetActive(lbl_instructionTextBack.gameObject, false);
            CoreSharedUtils.SetActive(lbl_waitingForOtherHorsesFront.gameObject, false);
            CoreSharedUtils.SetActive(lbl_waitingForOtherHorsesBack.gameObject, false);
        }

        public void hideDlg()
        {
            SharedUtils.SetActiveUI(group_startRaceText, false);
        }



        void Start()
        {
            // The game manager is looked up here, so no emote, boost or results call can reach it
            // before Start.
            _theGame = MiniGameBase<HorseRaceGameManager, HorseDerbyData>.instance;
            
            UIButton btn = btn_emo_cool;
            // Each button passes a fixed index, from cool as 0 to sleep as 5, and the emote
            // indexes used elsewhere must follow this order.
            EventDelegate.Set(btn.onClick, delegate()
            {
                showEmote(0);
            });

            btn = btn_emo_ninja;
            EventDelegate.Set(btn.onClick, delegate()
            {
                showEmote(1);
            });

            btn = btn_emo_wink;
            EventDelegate.Set(btn.onClick, delegate()
            {
                showEmote(2);
            });

            btn = btn_emo_tongue;
            EventDelegate.Set(btn.onClick, delegate()
            {
                showEmote(3);
            });

            btn = btn_emo_shock;
            EventDelegate.Set(btn.onClick, delegate()
            {
                showEmote(4);
            });

            btn = btn_emo_sleep;
            EventDelegate.Set(btn.onClick, delegate()
            {
                showEmote(5);
            });
        }

        public void showEmote(int type)
        {
            // The initial true is overwritten at once by the result of sendEmote.
            bool sent = true;

            //broadcast your emote if multiplayer game
            sent = _theGame.sendEmote(type);

            // The emote shows on the local player only when sendEmote returns true, so a failed
            // send leaves nothing on screen.
            if (sent)
            {
                _theGame._myPlayer.showEmote(type);
            }
        }

        void Update()
        {

        }

        public void showRoundResults(HorseRacePlayer[] players)
        {
            // The array is built once and reused by later rounds.
            if (roundResultRows == null)
            {
                roundResultRows = new MiniGamePopupUI_MPResultRow[6];
                roundResultRows[0] = row1;
                roundResultRows[1] = row2;
                roundResultRows[2] = row3;
                roundResultRows[3] = row4;
                roundResultRows[4] = row5;
                roundResultRows[5] = row6;
            }

            SharedUtils.SetActiveUI(group_roundResults, true);

            UIUtils.PlayTweenGroup(group_roundResults, 4000);

            // Players fill the rows in array order, so the array needs at most six entries, and
            // with fewer players the remaining rows keep their previous values. The last argument
            // marks the local player's row.
            for (int i = 0; i < players.Length; i++)
            {
                roundResultRows[i].SetRowValues(
                    players[i]._name,
                    players[i]._gemsEarnedThisRound,
                    players[i]._finishPlace,
                    players[i] == _theGame._myPlayer
                    );
            }

            //get the fun fact ui
            MiniGameFactUI factUI = group_roundResults.transform.GetChild(2).GetComponent<MiniGameFactUI>();
            // The fact UI is found as the third child of group_roundResults, so reordering that
            // group's children breaks this lookup.
            factUI.ShowNextFact();
        }

        public void hideRoundResults()
        {
            SharedUtils.SetActiveUI(group_roundResults, false);
        }

        public void onBtnClose()
        {
            // The popup shows the local player's total gems, not only the gems from this round.
            SharedUtils.SetActiveUI(obj_gemsEarnedPopup, true);
            UIUtils.PlayTweenGroup(obj_gemsEarnedPopup, 5000);
            lbl_xxxGemsEarned.text = _theGame._myPlayer._totalGems.ToString();
        }

        public void onBtnCancelClose()
        {
            // Hides the popup again without changing the gem label.
            SharedUtils.SetActiveUI(obj_gemsEarnedPopup, false);
        }

        public void showError()
        {
            // Shows the error popup and plays its tween group. This class has no code that hides
            // it again.
            SharedUtils.SetActiveUI(group_errorMessagePopup, true);
            UIUtils.PlayTweenGroup(group_errorMessagePopup, 3000);
        }
    }
}
