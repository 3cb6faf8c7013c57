/*
 * Plays a timed send animation in a popup after a buddy request or gift is sent, then closes the
 * popup. On open it picks the type from the message text and restores the envelope, background and
 * trail particles to their start state. It then starts one coroutine that steps through tween
 * groups 20 to 24 with fixed waits. The coroutine handle is kept so that closing early stops any
 * pending steps.
 */
using DG.Tweening;
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using FENSANOR.NGUI;
public class UI_Popup_SendAnim : UIPopup {

    /// <summary>
    /// Scene references that the animation steps toggle, scale or tween; isClosing guards the skip
    /// button and is cleared on each open.
    /// </summary>
    [System.Serializable]
    public struct AnimStuff {
        public GameObject groupOpenEnvelope;
        public GameObject gropuCloseEnvelope;

        public GameObject groupBackground;
        public GameObject resetEnvelope;
        public GameObject groupMessage;

        public GameObject resetEnvelopeAnticipation;

        public ParticleSystem trailFX1, trailFX2;

        public bool isClosing;
    }
    public enum EType { BuddyRequest, Gift }
    public EType type;
    public UITexture textureIcon;
    [Header("Audio")]
    public CoreAudioSource buddyRequestSentSound;
    public CoreAudioSource letUsKnowSound;
    public CoreAudioSource letUsKnowSkipSound;
    public float closeTime;
    public IconTextures textures;
    [System.Serializable]
    public struct IconTextures {
        public Texture2D BuddyRequest;
        public Texture2D Gift;
    }

    public AnimStuff anim;
    Coroutine _currentCoroutine;
    /// <summary>
    /// Fallback rates, used only if Reset runs before MStart has read the real emission rates.
    /// </summary>
    float _fx_trailRate1 = 20;
    float _fx_trailRate2 = 20;

    public override void MStart() {
        base.MStart();
        _fx_trailRate1 = anim.trailFX1.GetEmissionRate();
        _fx_trailRate2 = anim.trailFX2.GetEmissionRate();
    }

    protected override void OnOpen() {
        base.OnOpen();
        SetType();
        // Runs before the coroutine so a reopened popup starts from full scales, an upright
        // envelope and nonzero trail emission rather than from where the last run ended.
        this.Reset();
        _currentCoroutine = StartCoroutine(PlaySendAnimation());

        if (UI_HUD.instance != null)
            UI_HUD.instance.Loading(false);
		
		UI_Window_Mail_Compose mailCompose = AJPWWindowManager.GetWindow("UI_Window_Mail_Compose") as UI_Window_Mail_Compose;
		if (mailCompose != null && mailCompose.IsOpen) mailCompose.Close();
	}

    protected override void OnClose() {
        base.OnClose();
        // Without this, a popup closed early by the skip button would still run its remaining
        // steps and call Close again later.
        if (_currentCoroutine != null) StopCoroutine(_currentCoroutine);
    }

    public void ToggleEnvelopeOpen(bool inValue) {
        if (inValue) {
            SharedUtils.SetActiveUI(anim.groupOpenEnvelope, true);
            SharedUtils.SetActiveUI(anim.gropuCloseEnvelope, false);
        } else {
            SharedUtils.SetActiveUI(anim.groupOpenEnvelope, false);
            SharedUtils.SetActiveUI(anim.gropuCloseEnvelope, true);

        }
    }

    #region Play Animation

    /// <summary>
    /// The waits total 0.8 + 0.3 + 1 + 1.5 = 3.6 seconds plus closeTime before Close; with
    /// closeTime 0.5, the popup closes 4.1 seconds after it opens.
    /// </summary>
    public IEnumerator PlaySendAnimation() {
        if (type == EType.BuddyRequest) {
            CoreAudioManager.PlayUISound(buddyRequestSentSound);
        } else {
            CoreAudioManager.PlayUISound(letUsKnowSound);
        }
        

        AnimateObjectsIn();

        yield return new WaitForSeconds(0.8f);
        PlayEnvelopeAniticpation();

        yield return new WaitForSeconds(0.3f);

        CloseEnvelope();

        yield return new WaitForSeconds(1f);

        AnimateEnvelopeOut();

        yield return new WaitForSeconds(1.5f);

        AnimateBGOut();

        yield return new WaitForSeconds(closeTime);

        Close();
    }

    #endregion

    #region Skip To End Code

    /// <summary>
    /// Shorter ending: shows the background at full scale with the envelope hidden, waits half a
    /// second, plays the background-out tween, then closes through the window manager after
    /// closeTime.
    /// </summary>
    public System.Collections.IEnumerator SkipToEnd() {
        CoreAudioManager.PlayUISound(letUsKnowSkipSound);
        SharedUtils.SetActiveUI(anim.resetEnvelope.gameObject, false);
        ToggleMessageLabel(true);

        anim.groupBackground.transform.localScale = CoreSharedUtils.One;

        yield return new WaitForSeconds(0.5f);

        AnimateBGOut();

        yield return new WaitForSeconds(closeTime);
        CloseThisWindow();
    }

    #endregion

    #region Animate Logic Code

    void AnimateObjectsIn() {
        ToggleEnvelopeOpen(true);
        ToggleMessageLabel(false);
        SetIcon();
        UIUtils.PlayTweenGroup(gameObject, 20, true);
    }

    void PlayEnvelopeAniticpation() {
        UIUtils.PlayTweenGroup(gameObject, 21, true);
    }
    void CloseEnvelope() {
        ToggleEnvelopeOpen(false);
        UIUtils.PlayTweenGroup(gameObject, 22, true);
    }

    void AnimateEnvelopeOut() {
        ToggleMessageLabel(true);
        // Emission stays at zero until Reset restores the rates cached in MStart on the next open.
        TurnOffTrailParticles();
        UIUtils.PlayTweenGroup(gameObject, 23, true);
    }

    void AnimateBGOut() {
        UIUtils.PlayTweenGroup(gameObject, 24, true);
    }

    void CloseThisWindow() {
        AJPWWindowManager.CloseWindow("UI_Popup_SendAnim", true);
    }

    #endregion

    #region Support Methods

    /// <summary>
    /// This shows or hides the background group; AnimateObjectsIn hides it and AnimateEnvelopeOut
    /// shows it again.
    /// </summary>
    void ToggleMessageLabel(bool InValue) {
        SharedUtils.SetActiveUI(anim.groupBackground, InValue);
    }

    void SetIcon() {
        // Only the buddy request case assigns a texture; otherwise the texture already on the
        // widget is kept, and it is resized to its pixel size either way.
        if (type == EType.BuddyRequest) {
            textureIcon.mainTexture = textures.BuddyRequest;
        }

        textureIcon.MakePixelPerfect();
    }

    void SetType () {
        // Only an exact match with localized string 2531 sets BuddyRequest and shows the icon; any
        // other text hides the icon and leaves type unchanged.
        if (_message.text == LocalizationChartData.GetString("2531")) {
            type = EType.BuddyRequest;
            SharedUtils.SetActiveUI(textureIcon.gameObject, true);
        } else {
            SharedUtils.SetActiveUI(textureIcon.gameObject, false);
        }
    }
    void TurnOffTrailParticles () {
        anim.trailFX1.SetEmissionRate(0);
        anim.trailFX2.SetEmissionRate(0);
    }
    void Reset () {
        anim.trailFX1.SetEmissionRate(_fx_trailRate1);
        anim.trailFX2.SetEmissionRate(_fx_trailRate2);
        anim.groupMessage.transform.localScale = CoreSharedUtils.One;
        anim.groupBackground.transform.localScale = CoreSharedUtils.One;
        anim.resetEnvelopeAnticipation.transform.localScale = CoreSharedUtils.One;
        anim.resetEnvelope.transform.localRotation = Quaternion.identity;
        SharedUtils.SetActiveUI(anim.resetEnvelope.gameObject, true);
        anim.isClosing = false;
	}
    #endregion

    #region UI Events

    public void BtnClicked_SkipToEnd() {
        // The flag makes repeated taps close the window only once.
        if (!anim.isClosing) {
            anim.isClosing = true;
            CloseThisWindow();
        }
    }

    #endregion
}
