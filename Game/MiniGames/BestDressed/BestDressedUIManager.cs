/*
 * Drives the NGUI screens of the best-dressed mini-game: popups, instruction banners, timers,
 * podium lights, vote buttons, per-player result rows and emote bubbles. Start fetches the
 * BestDressedGameManager singleton, gathers the ten vote-button and result-row groups into arrays
 * indexed by player slot, and binds the four emote buttons to showEmote. The public show and hide
 * pairs toggle groups through SharedUtils.SetActiveUI, start tweens by casting an Anim value
 * (offset by a slot index for per-player tweens) and fire BestDressedAudio cues. Much of the
 * lookup is by child position, so the child order of the lights, result rows, emote buttons and
 * bubbles is part of the contract.
 */
using UnityEngine;
using DG.Tweening;
using MiniGames.BestGuess;

namespace MiniGames.BestDressed
{
    public class BestDressedUIManager : MonoBehaviour
    {
        /// <summary>
        /// Selectors for showResultsIndex: its you argument is compared with NOTYOU, and PLACED is
        /// the base that 1 or 2 is added to when picking a child index.
        /// </summary>
        const int NOTYOU = 0;
        const int YOU = 1;
        const int PLACED = 0;
        const int NOTPLACED = 1;

        /// <summary>
        /// ResetUI hides it at startup; ShowCloseButton shows it again.
        /// </summary>
        public UIButton closeButton;
        /// <summary>
        /// Parent of one child per podium; lightPodium, darkenPodiums and showUVLights index its
        /// children directly, and darkenPodiums expects at least ten, each carrying a MeshRenderer
        /// and a UVScroll.
        /// </summary>
        public GameObject lights;
        public GameObject grp_Timer;
        public UILabel label_TimeCount;
        /// <summary>
        /// One child per player slot, picked by player id in showEmote; each child holds a
        /// BestDressedEmote component and, at children 1 to 4, one sprite per emote type.
        /// </summary>
        public GameObject grp_EmoteBubbles;
        public GameObject grp_Timer_customizationScreen;
        public UILabel label_TimeCount_customizatinScreen;

        /// <summary>
        /// Main banner, used when showInstructionsBanner gets button false; label_instruction,
        /// label_instruction_centered and label_theme switch between the themed layout and the
        /// centered one.
        /// </summary>
        public GameObject grp_Instructions;
        public UILabel label_instruction;
        public UILabel label_instruction_centered;
        public UILabel label_theme;
        public UIButton button_overlay;
        public UIAnchor anchor_instruction;

        /// <summary>
        /// Customization-screen banner, used when showInstructionsBanner gets button true.
        /// </summary>
        public GameObject grp_Instructions_customizationScreen;
        public UILabel label_instruction_customizationScreen;
        public UILabel label_theme_customizationScreen;
        public UIButton button_overlay_customizationScreen;

        public GameObject grp_newThemePop;
        public UIButton btn_closeNewThemePop;
        public UILabel label_newThemeInstruction;
        public UILabel label_newThemeTheme;

        public GameObject grp_practicePop;
        public UILabel label_dressYourBest;
        public UILabel label_practiceInstruction;
        public UIButton btn_OKpractice;

        public GameObject grp_roundResults;
        public UILabel label_resultsHeading;
        public UIButton btn_closeResults;

        /// <summary>
        /// Row group for player slot 0; Start stores grp_results_01 to grp_results_10 in
        /// _resultContainers. showResultsIndex reaches its labels by child position under the row
        /// rather than through the label fields that follow.
        /// </summary>
        public GameObject grp_results_01;
        public GameObject grp_results_01_notYou;
        public GameObject grp_results_01_notYou_placed;
        public UILabel label_results_01_notYou_placed_placement;
        public UILabel label_results_01_notYou_placed_name;
        public UILabel label_results_01_notYou_placed_votes;
        public UILabel label_results_01_notYou_placed_gems;
        public GameObject grp_results_01_notYou_4th;
        public UILabel label_results_01_notYou_4th_placement;
        public UILabel label_results_01_notYou_4th_name;
        public UILabel label_results_01_notYou_4th_votes;
        public UILabel label_results_01_notYou_4th_gems;
        public GameObject grp_results_01_you;
        public UILabel label_results_01_you_placed_placement;
        public UILabel label_results_01_you_placed_name;
        public UILabel label_results_01_you_placed_votes;
        public UILabel label_results_01_you_placed_gems;

        public GameObject grp_results_02;
        public GameObject grp_results_02_notYou;
        public GameObject grp_results_02_notYou_placed;
        public UILabel label_results_02_notYou_placed_placement;
        public UILabel label_results_02_notYou_placed_name;
        public UILabel label_results_02_notYou_placed_votes;
        public UILabel label_results_02_notYou_placed_gems;
        public GameObject grp_results_02_notYou_4th;
        public UILabel label_results_02_notYou_4th_placement;
        public UILabel label_results_02_notYou_4th_name;
        public UILabel label_results_02_notYou_4th_votes;
        public UILabel label_results_02_notYou_4th_gems;
        public GameObject grp_results_02_you;
        public UILabel label_results_02_you_placed_placement;
        public UILabel label_results_02_you_placed_name;
        public UILabel label_results_02_you_placed_votes;
        public UILabel label_results_02_you_placed_gems;

        public GameObject grp_results_03;
        public GameObject grp_results_03_notYou;
        public GameObject grp_results_03_notYou_placed;
        public UILabel label_results_03_notYou_placed_placement;
        public UILabel label_results_03_notYou_placed_name;
        public UILabel label_results_03_notYou_placed_votes;
        public UILabel label_results_03_notYou_placed_gems;
        public GameObject grp_results_03_notYou_4th;
        public UILabel label_results_03_notYou_4th_placement;
        public UILabel label_results_03_notYou_4th_name;
        public UILabel label_results_03_notYou_4th_votes;
        public UILabel label_results_03_notYou_4th_gems;
        public GameObject grp_results_03_you;
        public UILabel label_results_03_you_placed_placement;
        public UILabel label_results_03_you_placed_name;
        public UILabel label_results_03_you_placed_votes;
        public UILabel label_results_03_you_placed_gems;

        public GameObject grp_results_04;
        public GameObject grp_results_04_notYou;
        public GameObject grp_results_04_notYou_placed;
        public UILabel label_results_04_notYou_placed_placement;
        public UILabel label_results_04_notYou_placed_name;
        public UILabel label_results_04_notYou_placed_votes;
        public UILabel label_results_04_notYou_placed_gems;
        public GameObject grp_results_04_notYou_4th;
        public UILabel label_results_04_notYou_4th_placement;
        public UILabel label_results_04_notYou_4th_name;
        public UILabel label_results_04_notYou_4th_votes;
        public UILabel label_results_04_notYou_4th_gems;
        public GameObject grp_results_04_you;
        public UILabel label_results_04_you_placed_placement;
        public UILabel label_results_04_you_placed_name;
        public UILabel label_results_04_you_placed_votes;
        public UILabel label_results_04_you_placed_gems;

        public GameObject grp_results_05;
        public GameObject grp_results_05_notYou;
        public GameObject grp_results_05_notYou_placed;
        public UILabel label_results_05_notYou_placed_placement;
        public UILabel label_results_05_notYou_placed_name;
        public UILabel label_results_05_notYou_placed_votes;
        public UILabel label_results_05_notYou_placed_gems;
        public GameObject grp_results_05_notYou_4th;
        public UILabel label_results_05_notYou_4th_placement;
        public UILabel label_results_05_notYou_4th_name;
        public UILabel label_results_05_notYou_4th_votes;
        public UILabel label_results_05_notYou_4th_gems;
        public GameObject grp_results_05_you;
        public UILabel label_results_05_you_placed_placement;
        public UILabel label_results_05_you_placed_name;
        public UILabel label_results_05_you_placed_votes;
        public UILabel label_results_05_you_placed_gems;

        public GameObject grp_results_06;
        public GameObject grp_results_06_notYou;
        public GameObject grp_results_06_notYou_placed;
        public UILabel label_results_06_notYou_placed_placement;
        public UILabel label_results_06_notYou_placed_name;
        public UILabel label_results_06_notYou_placed_votes;
        public UILabel label_results_06_notYou_placed_gems;
        public GameObject grp_results_06_notYou_4th;
        public UILabel label_results_06_notYou_4th_placement;
        public UILabel label_results_06_notYou_4th_name;
        public UILabel label_results_06_notYou_4th_votes;
        public UILabel label_results_06_notYou_4th_gems;
        public GameObject grp_results_06_you;
        public UILabel label_results_06_you_placed_placement;
        public UILabel label_results_06_you_placed_name;
        public UILabel label_results_06_you_placed_votes;
        public UILabel label_results_06_you_placed_gems;

        public GameObject grp_results_07;
        public GameObject grp_results_07_notYou;
        public GameObject grp_results_07_notYou_placed;
        public UILabel label_results_07_notYou_placed_placement;
        public UILabel label_results_07_notYou_placed_name;
        public UILabel label_results_07_notYou_placed_votes;
        public UILabel label_results_07_notYou_placed_gems;
        public GameObject grp_results_07_notYou_4th;
        public UILabel label_results_07_notYou_4th_placement;
        public UILabel label_results_07_notYou_4th_name;
        public UILabel label_results_07_notYou_4th_votes;
        public UILabel label_results_07_notYou_4th_gems;
        public GameObject grp_results_07_you;
        public UILabel label_results_07_you_placed_placement;
        public UILabel label_results_07_you_placed_name;
        public UILabel label_results_07_you_placed_votes;
        public UILabel label_results_07_you_placed_gems;

        public GameObject grp_results_08;
        public GameObject grp_results_08_notYou;
        public GameObject grp_results_08_notYou_placed;
        public UILabel label_results_08_notYou_placed_placement;
        public UILabel label_results_08_notYou_placed_name;
        public UILabel label_results_08_notYou_placed_votes;
        public UILabel label_results_08_notYou_placed_gems;
        public GameObject grp_results_08_notYou_4th;
        public UILabel label_results_08_notYou_4th_placement;
        public UILabel label_results_08_notYou_4th_name;
        public UILabel label_results_08_notYou_4th_votes;
        public UILabel label_results_08_notYou_4th_gems;
        public GameObject grp_results_08_you;
        public UILabel label_results_08_you_placed_placement;
        public UILabel label_results_08_you_placed_name;
        public UILabel label_results_08_you_placed_votes;
        public UILabel label_results_08_you_placed_gems;

        public GameObject grp_results_09;
        public GameObject grp_results_09_notYou;
        public GameObject grp_results_09_notYou_placed;
        public UILabel label_results_09_notYou_placed_placement;
        public UILabel label_results_09_notYou_placed_name;
        public UILabel label_results_09_notYou_placed_votes;
        public UILabel label_results_09_notYou_placed_gems;
        public GameObject grp_results_09_notYou_4th;
        public UILabel label_results_09_notYou_4th_placement;
        public UILabel label_results_09_notYou_4th_name;
        public UILabel label_results_09_notYou_4th_votes;
        public UILabel label_results_09_notYou_4th_gems;
        public GameObject grp_results_09_you;
        public UILabel label_results_09_you_placed_placement;
        public UILabel label_results_09_you_placed_name;
        public UILabel label_results_09_you_placed_votes;
        public UILabel label_results_09_you_placed_gems;

        public GameObject grp_results_10;
        public GameObject grp_results_10_notYou;
        public GameObject grp_results_10_notYou_placed;
        public UILabel label_results_10_notYou_placed_placement;
        public UILabel label_results_10_notYou_placed_name;
        public UILabel label_results_10_notYou_placed_votes;
        public UILabel label_results_10_notYou_placed_gems;
        public GameObject grp_results_10_notYou_4th;
        public UILabel label_results_10_notYou_4th_placement;
        public UILabel label_results_10_notYou_4th_name;
        public UILabel label_results_10_notYou_4th_votes;
        public UILabel label_results_10_notYou_4th_gems;
        public GameObject grp_results_10_you;
        public UILabel label_results_10_you_placed_placement;
        public UILabel label_results_10_you_placed_name;
        public UILabel label_results_10_you_placed_votes;
        public UILabel label_results_10_you_placed_gems;

        public GameObject grp_exitConfirmation;
        public UILabel label_exitConfirmationTitle;
        public UILabel label_leaveGame;
        public UIButton btn_retry;
        public UIButton btn_quit;
        public UILabel label_btn_retry;
        public UILabel label_btn_quit;


        public GameObject grp_dressedYourBestConfirmation;
        public UILabel label_dressedYourBestConfirmationTitle;
        public UILabel label_dressedYourBestQuestioning;
        public UIButton btn_yesDressedBest;
        public UIButton btn_noDressedBest;
        public UILabel label_btn_yesDressedBest;
        public UILabel label_btn_noDressedBest;


        public GameObject grp_andtheWinnersAre;
        public UILabel label_andtheWinnersAre;

        /// <summary>
        /// Start copies grp_voteButton01 to grp_voteButton10 into _voteButtons as slots 0 to 9,
        /// which hideVoteButtons indexes.
        /// </summary>
        public GameObject grp_voteButtons;
        public GameObject grp_voteButton01;
        public UIButton btn_voteButton01;
        public UILabel label_voteButton01;
        public GameObject grp_voteButton02;
        public UIButton btn_voteButton02;
        public UILabel label_voteButton02;
        public GameObject grp_voteButton03;
        public UIButton btn_voteButton03;
        public UILabel label_voteButton03;
        public GameObject grp_voteButton04;
        public UIButton btn_voteButton04;
        public UILabel label_voteButton04;

        public GameObject grp_voteButton05;
        public UIButton btn_voteButton05;
        public UILabel label_voteButton05;
        public GameObject grp_voteButton06;
        public UIButton btn_voteButton06;
        public UILabel label_voteButton06;
        public GameObject grp_voteButton07;
        public UIButton btn_voteButton07;
        public UILabel label_voteButton07;
        public GameObject grp_voteButton08;
        public UIButton btn_voteButton08;
        public UILabel label_voteButton08;
        public GameObject grp_voteButton09;
        public UIButton btn_voteButton09;
        public UILabel label_voteButton09;
        public GameObject grp_voteButton10;
        public UIButton btn_voteButton10;
        public UILabel label_voteButton10;

        /// <summary>
        /// Its first four children are the emote buttons; Start binds child i to showEmote(i), and
        /// showEmoteGUI rescales those same four.
        /// </summary>
        public GameObject grp_emoticonButtons;
        public UIButton btn_emoticon_happy;
        public UIButton btn_emoticon_laughing;
        public UIButton btn_emoticon_cool;
        public UIButton btn_emoticon_vampire;

        public GameObject grp_emoticonThoughBubble_01;
        public GameObject spr_happy_01;
        public GameObject spr_laugh_01;
        public GameObject spr_cool_01;
        public GameObject spr_vampire_01;

        public GameObject grp_emoticonThoughBubble_02;
        public GameObject spr_happy_02;
        public GameObject spr_laugh_02;
        public GameObject spr_cool_02;
        public GameObject spr_vampire_02;

        public GameObject grp_emoticonThoughBubble_03;
        public GameObject spr_happy_03;
        public GameObject spr_laugh_03;
        public GameObject spr_cool_03;
        public GameObject spr_vampire_03;

        public GameObject grp_emoticonThoughBubble_04;
        public GameObject spr_happy_04;
        public GameObject spr_laugh_04;
        public GameObject spr_cool_04;
        public GameObject spr_vampire_04;

        public GameObject grp_emoticonThoughBubble_05;
        public GameObject spr_happy_05;
        public GameObject spr_laugh_05;
        public GameObject spr_cool_05;
        public GameObject spr_vampire_05;

        public GameObject grp_emoticonThoughBubble_06;
        public GameObject spr_happy_06;
        public GameObject spr_laugh_06;
        public GameObject spr_cool_06;
        public GameObject spr_vampire_06;

        public GameObject grp_emoticonThoughBubble_07;
        public GameObject spr_happy_07;
        public GameObject spr_laugh_07;
        public GameObject spr_cool_07;
        public GameObject spr_vampire_07;

        public GameObject grp_emoticonThoughBubble_08;
        public GameObject spr_happy_08;
        public GameObject spr_laugh_08;
        public GameObject spr_cool_08;
        public GameObject spr_vampire_08;

        public GameObject grp_emoticonThoughBubble_09;
        public GameObject spr_happy_09;
        public GameObject spr_laugh_09;
        public GameObject spr_cool_09;
        public GameObject spr_vampire_09;

        public GameObject grp_emoticonThoughBubble_10;
        public GameObject spr_happy_10;
        public GameObject spr_laugh_10;
        public GameObject spr_cool_10;
        public GameObject spr_vampire_10;

        /// <summary>
        /// Set in Start from the MiniGameBase singleton; showExitConfirmation,
        /// confirmDressedYourBest and showEmote dereference it, so they need Start to have run
        /// first.
        /// </summary>
        BestDressedGameManager _game;
        /// <summary>
        /// Ten entries, index equals player slot, filled in Start.
        /// </summary>
        GameObject[] _voteButtons;

        /// <summary>
        /// Ten result rows, index equals player slot, filled in Start and read by showResultsIndex
        /// and hideResultsIndex.
        /// </summary>
        GameObject[] _resultContainers;

        void Start()
        {
            _game = MiniGameBase<BestDressedGameManager, BestDressedData>.instance;

            _voteButtons = new GameObject[10];
            _resultContainers = new GameObject[10];

            _voteButtons[0] = grp_voteButton01;
            _voteButtons[1] = grp_voteButton02;
            _voteButtons[2] = grp_voteButton03;
            _voteButtons[3] = grp_voteButton04;
            _voteButtons[4] = grp_voteButton05;
            _voteButtons[5] = grp_voteButton06;
            _voteButtons[6] = grp_voteButton07;
            _voteButtons[7] = grp_voteButton08;
            _voteButtons[8] = grp_voteButton09;
            _voteButtons[9] = grp_voteButton10;

            _resultContainers[0] = grp_results_01;
            _resultContainers[1] = grp_results_02;
            _resultContainers[2] = grp_results_03;
            _resultContainers[3] = grp_results_04;
            _resultContainers[4] = grp_results_05;
            _resultContainers[5] = grp_results_06;
            _resultContainers[6] = grp_results_07;
            _resultContainers[7] = grp_results_08;
            _resultContainers[8] = grp_results_09;
            _resultContainers[9] = grp_results_10;

            // Binding by child position means the order of grp_emoticonButtons' children fixes
            // which emote type each button sends: child 0 sends type 0, child 3 sends type 3.
            // EventDelegate.Set replaces any handlers the onClick list already held.
            UIButton btnClick = grp_emoticonButtons.transform.GetChild(0).gameObject.GetComponent<UIButton>();
            EventDelegate.Set(btnClick.onClick, () =>
            {
                showEmote(0);
            });

            btnClick = grp_emoticonButtons.transform.GetChild(1).gameObject.GetComponent<UIButton>();
            EventDelegate.Set(btnClick.onClick, () =>
            {
                showEmote(1);
            });

            btnClick = grp_emoticonButtons.transform.GetChild(2).gameObject.GetComponent<UIButton>();
            EventDelegate.Set(btnClick.onClick, () =>
            {
                showEmote(2);
            });

            btnClick = grp_emoticonButtons.transform.GetChild(3).gameObject.GetComponent<UIButton>();
            EventDelegate.Set(btnClick.onClick, () =>
            {
                showEmote(3);
            });

            ResetUI();
        }

        /// <summary>
        /// Deactivates the first child of this object, which takes every group nested under it out
        /// of view in one call.
        /// </summary>
        public void HideAllPopups()
        {
            SharedUtils.SetActiveUI(transform.GetChild(0).gameObject, false);
        }

        public void ResetUI()
        {
            HideCloseButton();
        }

        /// <summary>
        /// Close button handler; it opens the exit confirmation instead of leaving directly.
        /// </summary>
        public void BtnClicked_Closed()
        {
            showExitConfirmation();
        }

        public void HideCloseButton()
        {
            closeButton.gameObject.SetActive(false);
        }

        public void ShowCloseButton()
        {
            closeButton.gameObject.SetActive(true);
        }

        public void ShowPracticePopup()
        {
            SharedUtils.SetActiveUI(grp_practicePop, true);
            // Forces the panel's first child to scale 1 on every axis, so the popup appears full
            // size whatever scale that child held before.
            Vector3 tmp_scale = grp_practicePop.transform.GetChild(0).transform.localScale;
            tmp_scale.x = tmp_scale.y = tmp_scale.z = 1;
            grp_practicePop.transform.GetChild(0).transform.localScale = tmp_scale;
        }

        public void HidePracticePopup()
        {
            SharedUtils.SetActiveUI(grp_practicePop, false);
        }

        /// <summary>
        /// Filled with _game.TotalGems() each time the exit confirmation opens, so it shows the
        /// total as of that moment.
        /// </summary>
        public UILabel lbl_totalGemsEarned_exitConfirmation;
        public void showExitConfirmation()
        {
            SharedUtils.SetActiveUI(grp_exitConfirmation, true);
            lbl_totalGemsEarned_exitConfirmation.text = _game.TotalGems().ToString();
            // Each popup's entry animation is chosen by casting its Anim member to the integer
            // tween group id that PlayTweenGroup takes.
            UIUtils.PlayTweenGroup(gameObject, (int)Anim.exitConfirmation_in, true, true, -1, false, -1, -1);
        }
        public void hideExitConfirmation()
        {
            SharedUtils.SetActiveUI(grp_exitConfirmation, false);
        }
        /// <summary>
        /// OK button of the practice popup: the same hide as HidePracticePopup, with a button sound
        /// first.
        /// </summary>
        public void onPracticeOK()
        {
            BestDressedAudio.PlayButton1();
            SharedUtils.SetActiveUI(grp_practicePop, false);
        }

        public void showNewTheme(string theme)
        {
            SharedUtils.SetActiveUI(grp_newThemePop, true);
            UIUtils.PlayTweenGroup(gameObject, (int)Anim.newTheme_in, true, true, -1, false, -1, -1);
            // Only the theme label is written; label_newThemeInstruction keeps whatever text it
            // already has.
            label_newThemeTheme.text = theme;
        }
        public void hideNewTheme()
        {
            SharedUtils.SetActiveUI(grp_newThemePop, false);
        }

        public void showDressedYourBestConfirmation()
        {
            SharedUtils.SetActiveUI(grp_dressedYourBestConfirmation, true);
            UIUtils.PlayTweenGroup(gameObject, (int)Anim.dressedYourBestConfirmation_in, true, true, -1, false, -1, -1);
        }
        public void confirmDressedYourBest()
        {
            BestDressedAudio.PlayButton1();

            // The game manager is told the round is over for this client before the banner
            // changes.
            _game.clientEndsRound();
            // A null theme skips the branch in showInstructionsBanner that re-enables the
            // left-aligned instruction and theme labels, so the three lines after it settle the
            // centered layout: centered label on, instruction and theme off.
            showInstructionsBanner(null, false);
            label_instruction.gameObject.SetActive(false);
            label_instruction_centered.gameObject.SetActive(true);
            label_theme.gameObject.SetActive(false);
        }
        public void hideDressedYourBestConfirmation()
        {
            SharedUtils.SetActiveUI(grp_dressedYourBestConfirmation, false);
        }

        /// <summary>
        /// Shows the winners heading with its entry tween and the matching entry sound;
        /// hideAndTheWinnersAre plays the exit sound.
        /// </summary>
        public void showAndTheWinnersAre()
        {
            SharedUtils.SetActiveUI(grp_andtheWinnersAre, true);
            UIUtils.PlayTweenGroup(gameObject, (int)Anim.andtheWinnersAre_in, true, true, -1, false, -1, -1);
            BestDressedAudio.PlayWinTextEnter();
        }
        public void hideAndTheWinnersAre()
        {
            SharedUtils.SetActiveUI(grp_andtheWinnersAre, false);
            BestDressedAudio.PlayWinTextExit();
        }

        /// <summary>
        /// button picks the screen: true uses the customization-screen banner and enables its
        /// overlay button, false uses the main banner. A null theme keeps the theme text already
        /// shown; for the main banner a non-null theme also restores the layout with the
        /// instruction and theme visible, undoing the centered layout set by
        /// confirmDressedYourBest.
        /// </summary>
        public void showInstructionsBanner(string theme, bool button)
        {
            if (button)
            {
                if (theme != null)
                {
                    label_theme_customizationScreen.text = theme;
                }
                SharedUtils.SetActiveUI(grp_Instructions_customizationScreen, true);

                // button is always true inside this branch, so the overlay is always enabled here.
                button_overlay_customizationScreen.isEnabled = button;
            }
            else
            {
                if (theme != null)
                {
                    label_theme.text = theme;
                    label_instruction.gameObject.SetActive(true);
                    label_instruction_centered.gameObject.SetActive(false);
                    label_theme.gameObject.SetActive(true);
                }
                SharedUtils.SetActiveUI(grp_Instructions, true);
            }
        }
        /// <summary>
        /// Picks the banner to hide by the same flag showInstructionsBanner uses.
        /// </summary>
        public void hideInstructionsBanner(bool button)
        {
            if (button)
                SharedUtils.SetActiveUI(grp_Instructions_customizationScreen, false);
            else
                SharedUtils.SetActiveUI(grp_Instructions, false);
        }

        /// <summary>
        /// Starts the timer loop sound alongside the timer; hideTimer stops it.
        /// </summary>
        public void showTimer()
        {
            SharedUtils.SetActiveUI(grp_Timer, true);
            BestDressedAudio.PlayTimerLoop();
        }
        public void hideTimer()
        {
            SharedUtils.SetActiveUI(grp_Timer, false);
            BestDressedAudio.StopTimerLoop();
        }

        /// <summary>
        /// Shows the customization-screen timer and banner with the given theme, and issues the
        /// same BestDressedAudio timer-loop start as showTimer, so hideTimer and hideCustomizerUI
        /// both issue the stop call.
        /// </summary>
        public void showCustomizerUI(string theme)
        {
            SharedUtils.SetActiveUI(grp_Timer_customizationScreen, true);
            showInstructionsBanner(theme, true);
            BestDressedAudio.PlayTimerLoop();
        }
        public void hideCustomizerUI()
        {
            SharedUtils.SetActiveUI(grp_Timer_customizationScreen, false);
            hideInstructionsBanner(true);
            BestDressedAudio.StopTimerLoop();
        }

        /// <summary>
        /// Turns the podium at index white and restarts its UVScroll through reset(); it leaves the
        /// scroller's enabled flag alone, which showUVLights sets. Renderer.materials returns
        /// instances owned by that renderer, so the colour change affects only this podium.
        /// </summary>
        public void lightPodium(int index)
        {
            GameObject g = lights.transform.GetChild(index).gameObject;
            MeshRenderer gMesh = g.GetComponent<MeshRenderer>();
            gMesh.materials[0].SetColor("_Color", Color.white);
            UVScroll scroller = g.GetComponent<UVScroll>();
            scroller.reset();
        }
        /// <summary>
        /// Resets all ten podiums to the unlit state: scrolling disabled and material colour black.
        /// </summary>
        public void darkenPodiums()
        {
            for (int i = 0; i < 10; i++)
            {
                GameObject g = lights.transform.GetChild(i).gameObject;
                UVScroll scroller = g.GetComponent<UVScroll>();
                scroller.enabled = false;
                MeshRenderer gMesh = g.GetComponent<MeshRenderer>();
                gMesh.materials[0].SetColor("_Color", Color.black);
            }
        }
        public void showUVLights(int index)
        {
            GameObject g = lights.transform.GetChild(index).gameObject;
            UVScroll scroller = g.GetComponent<UVScroll>();
            scroller.enabled = true;
        }

        /// <summary>
        /// The tween id is voteButton01_in plus index, so the ten vote-button Anim members must
        /// stay consecutive; index 3 plays voteButton01_in + 3, the fourth button's entry. index is
        /// not range-checked here.
        /// </summary>
        public void showVoteButton(int index)
        {
            UIUtils.PlayTweenGroup(gameObject, (int)Anim.voteButton01_in + index, true, true, -1, false, -1, -1);
        }

        /// <summary>
        /// Hides by scaling to zero rather than deactivating, so the objects stay active. A
        /// non-negative pId hides only _voteButtons[pId], for example pId 2 hides grp_voteButton03;
        /// the default -1 or any other negative value hides all ten.
        /// </summary>
        public void hideVoteButtons(int pId = -1)
        {
            if (pId >= 0)
            {
                Vector3 tmp_scale = _voteButtons[pId].transform.localScale;
                tmp_scale.x = tmp_scale.y = tmp_scale.z = 0;
                _voteButtons[pId].transform.localScale = tmp_scale;
            }
            else
            {
                for (int i = 0; i < 10; i++)
                {
                    Vector3 tmp_scale = _voteButtons[i].transform.localScale;
                    tmp_scale.x = tmp_scale.y = tmp_scale.z = 0;
                    _voteButtons[i].transform.localScale = tmp_scale;
                }
            }
        }

        /// <summary>
        /// Shows the round results panel with its entry tween and the results sound; rows are
        /// filled separately through showResultsIndex.
        /// </summary>
        public void showResults()
        {
            SharedUtils.SetActiveUI(grp_roundResults, true);
            UIUtils.PlayTweenGroup(gameObject, (int)Anim.results_in, true, true, -1, false, -1, -1);
            BestDressedAudio.PlayRoundResults();
        }
        public void hideResults()
        {
            SharedUtils.SetActiveUI(grp_roundResults, false);
        }

        /// <summary>
        /// Hides one player row; resultIndex 0 to 9 maps to grp_results_01 to grp_results_10.
        /// </summary>
        public void hideResultsIndex(int resultIndex)
        {
            GameObject resultContainer = _resultContainers[resultIndex];
            SharedUtils.SetActiveUI(resultContainer, false);
        }

        /// <summary>
        /// Fills one result row by child position: child 0 is a status sprite, children 2 and 3 are
        /// two layouts of which one is shown. Inside the chosen layout a sub-group is picked, and
        /// its children 0 to 3 receive place, name, votes and gems as text.
        /// </summary>
        public void showResultsIndex(int resultIndex, int you, int place, bool voted, string name, int votes, int gems)
        {
            GameObject type;
            GameObject resultContainer = _resultContainers[resultIndex];
            SharedUtils.SetActiveUI(resultContainer, true);

            UISprite status = resultContainer.transform.GetChild(0).gameObject.GetComponent<UISprite>();
            // Players who voted show at full opacity, others at 0.2.
            status.alpha = (voted) ? 1f : .2f;
            GameObject notYou = resultContainer.transform.GetChild(3).gameObject;
            GameObject you1 = resultContainer.transform.GetChild(2).gameObject;
            // When you equals NOTYOU, the row shows child 2 (held in you1) and hides child 3; any
            // other value does the reverse.
            if (you == NOTYOU)
            {
                SharedUtils.SetActiveUI(you1, true);
                SharedUtils.SetActiveUI(notYou, false);
                // Within child 2, a place above 3 uses sub-group 2 and hides sub-group 1, while
                // place 3 or lower uses sub-group 1 and hides sub-group 2. Example: place 5 fills
                // child 2 of you1, place 2 fills child 1.
                if (place > 3)
                {
                    type = you1.transform.GetChild(PLACED + 2).gameObject;
                    SharedUtils.SetActiveUI(you1.transform.GetChild(PLACED + 1).gameObject, false);
                }
                else
                {
                    type = you1.transform.GetChild(PLACED + 1).gameObject;
                    SharedUtils.SetActiveUI(you1.transform.GetChild(PLACED + 2).gameObject, false);
                }
            }
            else
            {
                SharedUtils.SetActiveUI(you1, false);
                SharedUtils.SetActiveUI(notYou, true);
                // In this branch sub-group 1 of child 3 is used for every place, and no sibling
                // sub-group is hidden.
                type = notYou.transform.GetChild(PLACED + 1).gameObject;
            }

            // The chosen sub-group is activated in every case, since an earlier call with a
            // different place may have hidden it.
            SharedUtils.SetActiveUI(type, true);

            // Values land by child order under the sub-group, so reordering those children in the
            // scene changes which label shows which value.
            type.transform.GetChild(0).gameObject.GetComponent<UILabel>().text = place.ToString();
            type.transform.GetChild(1).gameObject.GetComponent<UILabel>().text = name;
            type.transform.GetChild(2).gameObject.GetComponent<UILabel>().text = votes.ToString();
            type.transform.GetChild(3).gameObject.GetComponent<UILabel>().text = gems.ToString();
            
        }

        /// <summary>
        /// Resets the x and y scale of the first four buttons to 1, leaving z untouched, so buttons
        /// shrunk earlier come back at full size when the group reappears.
        /// </summary>
        public void showEmoteGUI()
        {
            SharedUtils.SetActiveUI(grp_emoticonButtons, true);
            for (int i = 0; i < 4; i++)
            {
                Vector3 tmp_scale = grp_emoticonButtons.transform.GetChild(i).transform.localScale;
                tmp_scale.x = tmp_scale.y = 1;
                grp_emoticonButtons.transform.GetChild(i).transform.localScale = tmp_scale;
            }
        }

        public void hideEmoteGUI()
        {
            SharedUtils.SetActiveUI(grp_emoticonButtons, false);
        }

        /// <summary>
        /// A negative pId means the local player pressed a button: the id comes from the game
        /// manager, the emote is sent, and it is shown only if sendEmote returns true. A
        /// non-negative pId shows another player's emote without sending anything.
        /// </summary>
        public void showEmote(int type, int pId = -1)
        {
            bool send_emote = true;

            // this is a local player action so we get the id and send out the emote
            if (pId < 0)
            {
                pId = _game.getMyPlayerId();
                send_emote = _game.sendEmote(type);
            }

            // if the send was sucessful show locally
            if (send_emote == true)
            {
                // The bubble is the child of grp_EmoteBubbles at the player id, and its tween is
                // happyEmote_in plus that id, so both the children and those Anim members must
                // follow slot order.
                Transform clone = grp_EmoteBubbles.transform.GetChild(pId);
                clone.gameObject.SetActive(true);
                UIUtils.PlayTweenGroup(clone.gameObject, (int)Anim.happyEmote_in + pId, true, true, -1, false, -1, -1);

                // Children 1 to 4 are the four emote sprites; all are hidden before the chosen one
                // is turned on, so only one shows even if an earlier emote is still up. Child 0 is
                // left as it is.
                clone.GetChild(1).gameObject.SetActive(false);
                clone.GetChild(2).gameObject.SetActive(false);
                clone.GetChild(3).gameObject.SetActive(false);
                clone.GetChild(4).gameObject.SetActive(false);
                clone.GetComponent<BestDressedEmote>().Reset();
                // type 0 to 3 maps to child 1 to 4; for example type 2 from player 5 activates
                // child 3 of bubble 5.
                GameObject clip = clone.GetChild(type + 1).gameObject;
                clip.SetActive(true);
            }
        }




    }
}
