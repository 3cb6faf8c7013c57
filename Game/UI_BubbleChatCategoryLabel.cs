/*
 * Floating label that follows the chosen category button. When it is inactive, OnFilterCategory
 * snaps it to the button's X and sets its text and color, then pops it in from scale zero. When it
 * is already visible, it tweens across with a squash-and-stretch, and the text changes while the
 * label is flattened. FilterOff hides it, and the next filter call pops it in again.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class UI_BubbleChatCategoryLabel : MonoBehaviour
{
  [SerializeField]
  private UILabel _labelCat;

  [SerializeField]
  private float _tweenTime;

  [SerializeField]
  [Range(0f, 1f)]
  private float _squashAmount;

  private UI_Btn_ChatBubble02 _currentCatButton;

  private void Awake()
  {
    // Overrides the serialized tween time with 0.3 seconds at startup.
    this._tweenTime = 0.3f;
  }

  public void OnFilterCategory(UI_Btn_ChatBubble02 inCategoryButton)
  {
    this._currentCatButton = inCategoryButton;
    Color labelColor = this._currentCatButton.labelColor;
    string buttonText = this._currentCatButton.buttonText;
    float x = this._currentCatButton.transform.position.x;
    // A label that is already visible animates to the new button instead of popping in again.
    if (base.gameObject.activeInHierarchy)
    {
      this.AnimateToCategory();
      return;
    }
    this._labelCat.color = labelColor;
    this._labelCat.text = buttonText;
    base.transform.position = new Vector3(x, base.transform.position.y, base.transform.position.z);
    base.gameObject.SetActive(true);
    // The tween starts at scale zero and eases out to 0.56 over 0.25 seconds.
    base.transform.DOScale(0.56f, 0.25f).SetEase(Ease.OutBack).ChangeStartValue(Vector3.zero);
  }

  public void UpdatePositionToCurrentCategory()
  {
    this.AnimateToCategory();
  }

  private void AnimateToCategory()
  {
    if (this._currentCatButton == null)
    {
      return;
    }
    Color inTextColor = this._currentCatButton.labelColor;
    string inTextContent = this._currentCatButton.buttonText;
    float x = this._currentCatButton.transform.position.x;
    // Kills running tweens so that quick repeated selections do not stack moves or scales.
    base.transform.DOKill(false);
    this._labelCat.transform.DOKill(false);
    base.transform.DOMoveX(x, this._tweenTime, false);
    // Resetting to 0.56 first keeps the squash from compounding. With _squashAmount 0.2, Y goes to
    // 0.448 and X to 0.672, and each returns over two 0.15-second halves.
    base.transform.localScale = Vector3.one * 0.56f;
    base.transform.DOScaleY(base.transform.localScale.y * (1f - this._squashAmount), this._tweenTime / 2f).SetLoops(2, LoopType.Yoyo);
    base.transform.DOScaleX(base.transform.localScale.x * (1f + this._squashAmount), this._tweenTime / 2f).SetLoops(2, LoopType.Yoyo);
    // The label flattens to zero height over the first half, and the text and color swap while it
    // is invisible.
    this._labelCat.transform.DOScaleY(0f, this._tweenTime / 2f).OnComplete(delegate
    {
      this._labelCat.text = inTextContent;
      this._labelCat.color = inTextColor;
    });
    // Delayed by half the tween time, so it grows back only after the swap.
    this._labelCat.transform.DOScaleY(1f, this._tweenTime / 2f).SetDelay(this._tweenTime / 2f);
  }

  public void FilterOff()
  {
    base.gameObject.SetActive(false);
  }

  public void OnRepostCategorySpawned()
  {
    // Invoke looks the method up by name, so renaming AnimateToCategory would silently stop this
    // delayed call.
    base.Invoke("AnimateToCategory", 0.2f);
  }
}
