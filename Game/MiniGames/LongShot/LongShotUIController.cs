/*
 * Drives the LongShot on-screen feedback: the stage score label, flying gem rewards, stunt result
 * banners, screen fades and the quit popup. Each ScoreStage method runs once until Reset clears
 * its flag. It swaps the visible stage group, enlarges the label and plays the tweens through
 * PlayScaleTween, FXStart and FXStop. A gem reward is a coroutine that spawns a tween copy every
 * 0.2 seconds, adds one gem to the manager per copy, and clears all gem children two seconds
 * later. Every quit-popup button unpauses the manager before exiting, restarting or hiding.
 */
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace MiniGames.LongShot
{
//A god class of sorts resposible for managing UI actions.
public class LongShotUIController : MiniGameObject
{
    private LongShotGameManager gameManager;
    /// <summary>
    /// The label grows to scaleFrom * 20 + scaleFrom, so 50 becomes 1050.
    /// </summary>
    private float scoreLabelMulitiplier = 20;
    private int scaleFrom = 50;
    private int scaleTo = 50;
    private bool stageOneSet = false;
    private bool stageTwoSet = false;
    public bool stageThreeSet = false;

    public int popup_QuitConfirmationTweenIn = 3;
    public int popup_QuitConfirmationTweenOut = 4;

    public UILabel labelCounter;
    public UITweener tweenGem;

    public TweenScale tweenLabel;
    public TweenRotation tweenLabelRot;
    public TweenColor tweenLabelColor;
    public TweenPosition tweenInit;

    public GameObject groupStage1;
    public GameObject groupStage2;
    public GameObject groupStage3;

    public UILabel labelTrickBonus;
    private float timeFX;

    public Color colorLabelStage1;
    public Color colorLabelStage2;
    public Color colorLabelStage3;

    public TweenTransform tweenGemObject;
    public TweenTransform tweenGemPlayerObject;

    public Transform gemParent;
    public GameObject groupProgressbar;
    public UISprite spriteProgress;

    public GameObject groupStuntSucceed;
    public GameObject groupStuntFail;

    public UISprite tweenFade;

    public GameObject popup_QuitConfirmation;

    public override void MStart()
    {
        base.MStart();
        gameManager = LongShotGameManager.instance;

        // The label effects last six rotation-tween durations. PlayScaleTween schedules FXStop
        // after that time.
        timeFX = tweenLabelRot.duration * 6;
    }

    /// <summary>
    /// Clears the stage flags so each ScoreStage method can fire again, hides both stunt banners
    /// and removes any flying gems.
    /// </summary>
    public void Reset()
    {
        stageOneSet = false;
        stageTwoSet = false;
        stageThreeSet = false;
        
        SharedUtils.SetActiveUI(groupStuntFail, false);
        SharedUtils.SetActiveUI(groupStuntSucceed, false);
        
        DestroyGems();
    }

    /// <summary>
    /// PlayGems counts its bound inclusively, so passing gemCount - 1 launches exactly gemCount
    /// gems.
    /// </summary>
    public void GivePlayerGemBonus(int gemCount)
    {
        StartCoroutine(PlayGems(gemCount - 1, tweenGemPlayerObject));
    }

    //Kind of ugly, but giving each stage a method to set them apart
    public void ScoreStageOne()
    {
        if (!stageOneSet)
        {
            stageOneSet = true;
            // Stage one scales from the scaleFrom field (50 unless an earlier stage changed it)
            // and does not write fontSize. Stages two and three do write it.
            scaleTo = Mathf.RoundToInt((scaleFrom * scoreLabelMulitiplier) + scaleFrom);
            SharedUtils.SetActiveUI(groupStage1, true);
            PlayScaleTween();
            tweenLabelColor.to = colorLabelStage1;
            FXStart();
            LongShotAudio.PlayStarSplash();
        }
    }
    
    public void ScoreStageTwo()
    {
        if (!stageTwoSet)
        {
            stageTwoSet = true;
            SharedUtils.SetActiveUI(groupStage1, false);
            SharedUtils.SetActiveUI(groupStage2, true);
            
            // Scales from the current font size, so 30 becomes 630, which is written back to the
            // label.
            scaleFrom = labelCounter.fontSize;
            scaleTo = Mathf.RoundToInt((scaleFrom * scoreLabelMulitiplier) + scaleFrom);
            labelCounter.fontSize = scaleTo;
            tweenLabelColor.to = colorLabelStage2;
            PlayScaleTween();
            LongShotAudio.PlayStarSplash();
        }
    }
    
    public void ScoreStageThree()
    {
        if (!stageThreeSet)
        {
            stageThreeSet = true;
            SharedUtils.SetActiveUI(groupStage2, false);
            SharedUtils.SetActiveUI(groupStage3, false);
            SharedUtils.SetActiveUI(groupStage3, true);
            tweenLabelColor.to = colorLabelStage3;

            scaleFrom = labelCounter.fontSize;
            scaleTo = Mathf.RoundToInt((scaleFrom * scoreLabelMulitiplier) + scaleFrom);
            labelCounter.fontSize = scaleTo;
            PlayScaleTween();
            StartCoroutine(PlayGems(5, tweenGemObject));
            LongShotAudio.PlayStarSplash();
        }
    }

    private void PlayScaleTween()
    {
        FXStart();
        // Invoke calls FXStop by its name, so renaming FXStop breaks the reset of the effects.
        Invoke("FXStop", timeFX);
        tweenLabel.ResetToBeginning();
        tweenLabel.Play(true);
    }

    private void FXStart()
    {
        labelCounter.effectColor = SharedUtils.SetColor(111,42,5);
        tweenLabelRot.enabled = true;
        tweenLabelColor.ResetToBeginning();
        tweenLabelColor.Play(true);
    }

    private void FXStop()
    {
        labelCounter.effectColor = SharedUtils.SetColor(5,62,111);
        tweenLabelRot.enabled = false;
        tweenLabelRot.transform.localRotation = Quaternion.identity;
        tweenLabelColor.Play(false);
    }

    //Make the gems fly from player to score in the top right corner
    private IEnumerator PlayGems(int gems, TweenTransform tweenObj)
    {
        // The bound is inclusive: gems = 5, as passed by ScoreStageThree, gives six gems.
        for (int i = 0; i <= gems; i++)
        {
            yield return new WaitForSeconds(0.2f);
            TweenTransform gem = Instantiate(tweenObj);
            gem.transform.localPosition = CoreSharedUtils.Zero;
            gem.transform.localScale = CoreSharedUtils.One;
            gem.transform.localRotation = Quaternion.identity;
            // Parenting to gemParent lets DestroyGems find every copy.
            gem.transform.parent = gemParent;
            gem.Play(true);
            LongShotAudio.PlayGemCounter();
            // The gem is counted as it launches, not when it lands.
            gameManager.AddGems(1);
        }

        yield return new WaitForSeconds(2f);
        
        DestroyGems();
    }

    private void DestroyGems()
    {
        // The count is cached first. Unity's Destroy takes effect at the end of the frame, so
        // GetChild(i) still sees every child during the loop.
        int childCount = gemParent.childCount;
            
        for (int i = 0; i < childCount; i++)
        {
            Transform child = gemParent.GetChild(i);
            Destroy(child.gameObject);
        }
    }

    public void FadeFromBlack(bool inValue)
    {
        // True fades the overlay to transparent and false fades it to black, over 1.5 seconds.
        // SetUpdate(true) keeps the tween running while the time scale is zero. The manager is
        // notified when the fade finishes.
        tweenFade.DOFade((inValue) ? 0 : 1, 1.5f).SetUpdate(true).OnComplete(
            delegate()
            {
                //Fade in Complete 
                gameManager.FaderFinished();
            });
    }

    public void StuntFail()
    {
        StartCoroutine(Fail());
    }

    public void StuntSucceed()
    {
        StartCoroutine(Succeed());
    }

    private IEnumerator Fail()
    {
        // Both banners are hidden before the fail banner is shown, so only one result is visible.
        // The tween group reverses after one second.
        UIUtils.PlayTweenGroup(gameObject, (int)LongShotUITween.Fail, true);
        SharedUtils.SetActiveUI(groupStuntSucceed, false);
        SharedUtils.SetActiveUI(groupStuntFail, false);
        SharedUtils.SetActiveUI(groupStuntFail, true);
        yield return new WaitForSeconds(1f);
        UIUtils.PlayTweenGroup(gameObject, (int)LongShotUITween.Fail, false);
    }
    
    private IEnumerator Succeed()
    {
        // Success also plays the count tween group, but only the Succeed group is reversed
        // afterwards.
        UIUtils.PlayTweenGroup(gameObject, (int)LongShotUITween.Succeed, true);
        UIUtils.PlayTweenGroup(gameObject, (int)LongShotUITween.SucceedCount, true);
        SharedUtils.SetActiveUI(groupStuntFail, false);
        SharedUtils.SetActiveUI(groupStuntSucceed, false);
        SharedUtils.SetActiveUI(groupStuntSucceed, true);
        yield return new WaitForSeconds(1f);
        UIUtils.PlayTweenGroup(gameObject, (int)LongShotUITween.Succeed, false);
    }

    public void SetTrickGemBonus(int inValue)
    {
        labelTrickBonus.text = "+" + inValue;
    }

    public void ShowQuitConfirmation()
    {
        // The popup is activated before its intro tween. Hiding only plays the out tween.
        popup_QuitConfirmation.SetActive(true);
        UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenIn, true);
    }

    public void HideQuitConfirmation()
    {
        UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenOut, true);
    }

    public void BtnClicked_QuitConfirmationYes()
    {
        gameManager.UnpauseGame();
        gameManager.ExitGame();
    }

    public void BtnClicked_QuitConfirmationNo()
    {
        gameManager.UnpauseGame();
        HideQuitConfirmation();
    }

    public void BtnClicked_QuitConfirmationRestart()
    {
        gameManager.UnpauseGame();
        gameManager.RestartGame();
        HideQuitConfirmation();
    }
}
}
