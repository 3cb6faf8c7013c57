/*
 * Plays a timed celebration when a buddy request is accepted, then closes itself. Each open first
 * restores the state captured at start, then runs a coroutine. The coroutine plays the sound and
 * intro tweens, fires the particle burst 0.3 s later and stops background emission, plays the
 * outro tweens 2 s after that, and closes 0.5 s later, about 2.8 s in all.
 */
using FENSANOR.NGUI;
using System.Collections;
using UnityEngine;

public class UI_Popup_BuddyRequestAccepted : UIPopup
{
  public UI_Popup_BuddyRequestAccepted.AnimStuff anim;
  public CoreAudioSource buddyRequestAcceptedSound;
  private IEnumerator _currentCoroutine;
  private float _fx_bgStartRate1;
  private float _fx_bgStartRate2;

  public override void MStart()
  {
    base.MStart();
    // The starting emission rates are captured once so Reset can restore them after
    // TurnOffBGParticles set them to zero on an earlier showing.
    this._fx_bgStartRate1 = this.anim.FX_bg1.GetEmissionRate();
    this._fx_bgStartRate2 = this.anim.FX_bg2.GetEmissionRate();
  }

  protected override void OnOpen()
  {
    base.OnOpen();
    this.Reset();
    this.StartCoroutine(this.PlayAnimation());
  }

  private IEnumerator PlayAnimation()
  {
    CoreAudioManager.PlayUISound(this.buddyRequestAcceptedSound);
    this.AnimateObjectsIn();
    yield return new WaitForSeconds(0.3f);
    this.EnableFXBurst();
    this.TurnOffBGParticles();
    yield return new WaitForSeconds(2f);
    this.AnimateObjectsOut();
    yield return new WaitForSeconds(0.5f);
    this.Close();
  }

  private void AnimateObjectsIn()
  {
    UIUtils.PlayTweenGroup(this.gameObject, 20, true, true, -1f, false, -1f, -1f);
  }

  private void EnableFXBurst()
  {
    SharedUtils.SetActiveUI(this.anim.groupBurstFX, true);
  }

  private void AnimateObjectsOut()
  {
    UIUtils.PlayTweenGroup(this.gameObject, 21, true, true, -1f, false, -1f, -1f);
  }

  private void TurnOffBGParticles()
  {
    this.anim.FX_bg1.SetEmissionRate(0.0f);
    this.anim.FX_bg2.SetEmissionRate(0.0f);
  }

  /// <summary>
  /// Undoes everything the animation changed (emission, burst visibility, scale and rotation) so a
  /// reopened popup starts from the same state.
  /// </summary>
  private void Reset()
  {
    this.anim.FX_bg1.SetEmissionRate(this._fx_bgStartRate1);
    this.anim.FX_bg2.SetEmissionRate(this._fx_bgStartRate2);
    SharedUtils.SetActiveUI(this.anim.groupBurstFX, false);
    this.anim.groupAll.transform.localScale = Vector3.one;
    this.anim.groupAll.transform.localRotation = Quaternion.identity;
    this.anim.groupBackground.transform.localScale = Vector3.one;
    this.anim.spriteBuddyIcon.transform.localScale = Vector3.one;
    this.anim.isClosing = false;
  }

  public void BtnClicked_SkipToEnd()
  {
    // isClosing makes repeated skip clicks call Close only once. Reset clears it on the next open.
    if (this.anim.isClosing)
      return;
    this.anim.isClosing = true;
    this.Close();
  }

  [System.Serializable]
  public struct AnimStuff
  {
    public GameObject groupBurstFX;
    public GameObject groupAll;
    public GameObject groupBackground;
    public GameObject groupIcon;
    public UISprite spriteBuddyIcon;
    public bool isClosing;
    public ParticleSystem FX_bg1;
    public ParticleSystem FX_bg2;
  }
}
