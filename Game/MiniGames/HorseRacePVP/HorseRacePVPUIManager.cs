/*
 * Drives the on-screen side of the PVP horse race: stage choice, waiting and ready-set-go text,
 * boost carrots, emotes, progress sliders, opponent indicators and the result screens. Start
 * caches the game manager singleton, and button handlers forward choices to it: stage, boost,
 * emote, quit and rematch. Most show and hide steps activate a group and then play a named tween
 * group on it through UIUtils. Update copies the manager's stage-select timer into the timer label
 * while the timer is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using MiniGames.HorseRace;

namespace MiniGames.HorseRacePVP {
public class HorseRacePVPUIManager : MonoBehaviour {

    /// <summary>
    /// Assigned only in Start, so every handler that forwards to the game needs Start to have run
    /// first.
    /// </summary>
    private HorseRacePVPGameManager                         _game;

    [Header("Timer Object")]
    public GameObject                                       timer;
    public UILabel                                          timerText;
    private int                                             _currentTimerSeconds;

    [Header("Stage Select")]
    public GameObject                                       levelSelectWindow;
    public GameObject                                       group_startRaceText;
    public GameObject                                       group_waitingBackground;
    public UILabel                                          lbl_waitingForOtherHorsesFront;
    public UILabel                                          lbl_waitingForOtherHorsesBack;
    public GameObject                                       obj_perfectJump;
    public GameObject                                       obj_gemsEarnedPopup;
    public UILabel                                          lbl_xxxGemsEarned;
    public GameObject                                       obj_perfectRaceHeader;
    public UILabel                                          lbl_xxxBonusGems;
    public UILabel                                          lbl_readyFront;
    public UILabel                                          lbl_readyBack;
    public UILabel                                          lbl_setFront;
    public UILabel                                          lbl_setBack;
    public UILabel                                          lbl_goFront;
    public UILabel                                          lbl_goBack;
    public UILabel                                          lbl_instructionTextFront;
    public UILabel                                          lbl_instructionTextBack;
    public GameObject                                       instructionText_iOS;
    public GameObject                                       instructionText_PCMAC;

    public GameObject                                       group_WinText;
    public GameObject                                       group_LoseText;
    public GameObject                                       group_TieText;
    public GameObject                                       gorup_PerfectRaceText;
    public GameObject                                       group_EndGamePopUp;
    public UI_Tick                                          resultsGemTick;

    public GameObject                                       group_boostButton;
    public UIButton                                         btn_boost;
    public GameObject                                       spr_boost1;
    public GameObject                                       spr_boost2;
    public GameObject                                       spr_boost3;
    public GameObject                                       spr_boostButtonGlow;
    public GameObject                                       group_ProgressSlider;
    public UISlider                                         slide_player1;
    public UISlider                                         slide_opponent1;
    public GameObject                                       obj_playerExpresssionBubble;
    public HorseRacePVPOpponentIndicator                    LeftIndicator;
    public HorseRacePVPOpponentIndicator                    RightIndicator;
    public HorseRaceEmote                                   leftOpponentEmote;
    public HorseRaceEmote                                   rightOpponentEmote;

    /// <summary>
    /// Written only by setBoostActive; btnPressedBoost checks this flag rather than the button's
    /// own enabled state.
    /// </summary>
    bool boostEnabled;

    private void Start() {
        _game = MiniGameBase<HorseRacePVPGameManager, HorseRasePVPData>.instance;
    }

    private void Update() {
        // The label is rebuilt each frame only while the timer is active in the hierarchy.
        if(timer.activeInHierarchy) {
            timerText.text = _game.StageSelectTimer.ToString();
        }
    }

    public void showStageSelect() {

        HorseRacePVPAudio.PlayPVPHorseSplashMusic();

        levelSelectWindow.SetActive(true);
        // The window is activated before its tween group plays, so the tweens run on a live
        // object.
        UIUtils.PlayTweenGroup(levelSelectWindow.gameObject,UITweenType.MovingLayouts);    
    }

    /// <summary>
    /// The three stage buttons pass zero-based indices 0, 1 and 2, then animate the window away.
    /// </summary>
    public void btnPressedSelectStageOne() {
        _game.OnStageSelected(0);
        closeStageSelect();
    }

    public void btnPressedSelectStageTwo() {
        _game.OnStageSelected(1);
        closeStageSelect();
    }

    public void btnPressedSelectStageThree() {
        _game.OnStageSelected(2);
        closeStageSelect();
    }

    public void closeStageSelect() {
        levelSelectWindow.SetActive(true);
        UIUtils.PlayTweenGroup(levelSelectWindow.gameObject,UITweenType.LayoutsDone);    
    }

    public void showWaiting() {
        SharedUtils.SetActiveUI(group_startRaceText,true);
        UIUtils.PlayTweenGroup(group_startRaceText,UITweenType.WaitingTxtPanels);    
    }

    public void showWaitingBackground() {
        SharedUtils.SetActiveUI(group_waitingBackground,true);
        UIUtils.PlayTweenGroup(group_waitingBackground,UITweenType.WaitingScreenBG);    
    }

    public void hideWaitingBackground() {
        // Only tweens the background out when it is showing, so a call before
        // showWaitingBackground or a second call does nothing visible.
        if(group_waitingBackground.activeInHierarchy) {
            UIUtils.PlayTweenGroup(group_waitingBackground,UITweenType.WaitingScreenEnd);
        }
    }

    public void showReady() {
        SharedUtils.SetActiveUI(group_startRaceText,true);
        UIUtils.PlayTweenGroup(group_startRaceText,UITweenType.ReadySetGo);
    }

    /// <summary>
    /// The start text is hidden before the game is told to begin, so the countdown text is gone
    /// when the race starts.
    /// </summary>
    public void OnCountdownEnded() {
        hideStartRaceText();
        _game.BeginRace();
    }

    public void hideStartRaceText() {
        SharedUtils.SetActiveUI(group_startRaceText,false);
    }

    /// <summary>
    /// Opens the quit confirmation and fills it with the game's running gem total at the moment of
    /// pressing; onBtnCancelClose tweens it away and onBtnQuit leaves the game.
    /// </summary>
    public void onBtnClose() {
            SharedUtils.SetActiveUI(obj_gemsEarnedPopup, true);
            UIUtils.PlayTweenGroup(obj_gemsEarnedPopup,UITweenType.QuitPopup);
            lbl_xxxGemsEarned.text = _game.TotalGemsEarned.ToString();
    }

    public void onBtnCancelClose() {
        UIUtils.PlayTweenGroup(obj_gemsEarnedPopup,UITweenType.QuitPopupEnd);
    }

    public void onBtnQuit() {
        _game.ExitGame();
    }

    public void btnPressedBoost() {
        if(boostEnabled)
            _game.OnPlayerBoost();
    }

    /// <summary>
    /// Carrots fill from spr_boost3 toward spr_boost1. For example, 2 boosts shows spr_boost3 and
    /// spr_boost2 and hides spr_boost1; 3 or more shows all three. The glow is switched off at
    /// exactly zero and is never switched on here.
    /// </summary>
    public void refreshCarrotUI(int boostsAvailable) {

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
            spr_boostButtonGlow.SetActive(false);
    }

    /// <summary>
    /// Switches the button, all three carrots and the glow together. Enabling therefore shows three
    /// carrots whatever the real count is, and refreshCarrotUI is what trims them to that count.
    /// </summary>
    public void setBoostActive(bool active) {
        btn_boost.enabled = active;
        spr_boost1.SetActive(active);
        spr_boost2.SetActive(active);
        spr_boost3.SetActive(active);
        spr_boostButtonGlow.SetActive(active);

        boostEnabled = active;

        // The glow tween runs only on enabling; disabling simply deactivates the glow object.
        if(active)
            UIUtils.PlayTweenGroup(spr_boostButtonGlow,UITweenType.BoostGrowAnimate);
    }

    /// <summary>
    /// The emote buttons send indices 0 to 5 in the order cool, ninja, wink, tongue, shock, sleep.
    /// </summary>
    public void btnPressedEmoCool() {
        _game.OnPlayerEmote(0);
    }

    public void btnPressedEmoNinja() {
        _game.OnPlayerEmote(1);
    }

    public void btnPressedEmoWink() {
        _game.OnPlayerEmote(2);
    }

    public void btnPressedEmoTongue() {
        _game.OnPlayerEmote(3);
    }

    public void btnPressedEmoShock() {
        _game.OnPlayerEmote(4);
    }

    public void btnPressedEmoSleep() {
        _game.OnPlayerEmote(5);
    }

    /// <summary>
    /// The type index is passed unchanged to the left or right opponent's emote object.
    /// </summary>
    public void showOpponentEmoteLeft(int inType) {
        leftOpponentEmote.Activate(inType);
    }

    public void showOpponentEmoteRight(int inType) {
        rightOpponentEmote.Activate(inType);
    }

    /// <summary>
    /// Both values go into the sliders unchanged, so callers must already supply them in the
    /// sliders' value range.
    /// </summary>
    public void UpdateProgressUI(float playerProgress, float opponentProgress) {
        slide_player1.value     = playerProgress;
        slide_opponent1.value   = opponentProgress;
    }

    public void ShowOpponentIndicator(Transform player, Transform opponent) {

        // A player at a larger x than the opponent uses the left indicator; a smaller or equal x
        // uses the right one.
        if(player.position.x > opponent.position.x)
            LeftIndicator.Show(player, opponent);

        else
            RightIndicator.Show(player, opponent);
    }

    /// <summary>
    /// Hides both indicators because either one may be the one currently shown.
    /// </summary>
    public void HideOpponentIndicator() { 

        LeftIndicator.Hide();
        RightIndicator.Hide();
    }

    public void ShowPerfectJump() {
        obj_perfectJump.SetActive(true);
        UIUtils.PlayTweenGroup(obj_perfectJump,UITweenType.SplashPerfectXp);
    }

    public void ShowWinnerText() {

        // The win, lose and tie methods first close stage select and the start text if either is
        // still visible, so a result can cut into any earlier step; each uses its own splash
        // position tween.
        if(levelSelectWindow.activeInHierarchy)
            closeStageSelect();

        if(group_startRaceText.activeInHierarchy)
            hideStartRaceText();

        group_WinText.SetActive(true);
        UIUtils.PlayTweenGroup(group_WinText,UITweenType.SplashResultPosition1);
    }

    public void ShowLoserText() {

        if(levelSelectWindow.activeInHierarchy)
            closeStageSelect();

        if(group_startRaceText.activeInHierarchy)
            hideStartRaceText();

        group_LoseText.SetActive(true);
        UIUtils.PlayTweenGroup(group_LoseText,UITweenType.SplashResultPosition2);
    }

    public void ShowTieText() {

        if(levelSelectWindow.activeInHierarchy)
            closeStageSelect();

        if(group_startRaceText.activeInHierarchy)
            hideStartRaceText();

        group_TieText.SetActive(true);
        UIUtils.PlayTweenGroup(group_TieText,UITweenType.SplashResultPosition3);
    }

    public void ShowPerfectRaceText() {

        gorup_PerfectRaceText.SetActive(true);
        UIUtils.PlayTweenGroup(gorup_PerfectRaceText,UITweenType.SplashResultPerfectRace);
    }

    public void ShowEndGamePopup(int inGemsWon, int bonusGems, bool perfectRace) {

        group_EndGamePopUp.SetActive(true);

        UIUtils.PlayTweenGroup(group_EndGamePopUp,UITweenType.ResultScreen);

        // The results gem counter is optional; when present, it is reset to count from 0 up to the
        // gems won.
        if (resultsGemTick) {
            resultsGemTick.m_min = 0;
            resultsGemTick.m_max = inGemsWon;
            resultsGemTick.Reset();
        }

        // The bonus counter is looked up on the bonus label's own GameObject, and it is skipped
        // when that object has no UI_Tick.
        UI_Tick tick = lbl_xxxBonusGems.GetComponent<UI_Tick>();

        if (tick) {
            tick.m_max = bonusGems;
            tick.m_min = 0;
            tick.Reset();

        }

        // The perfect race header is shown or hidden to match the flag on each call, so it does
        // not carry over from an earlier race.
        obj_perfectRaceHeader.SetActive(perfectRace);
    }

    public void BtnClicked_CloseResults() {

        HideResults();

        // Results are tweened out first; the rematch window is requested only when the game
        // manager reference is set.
        if(_game)
            _game.ShowRematchWindow();
    }

    public void HideResults() {
        UIUtils.PlayTweenGroup(group_EndGamePopUp,UITweenType.ResultsScreenEnd);
    }

}



}
