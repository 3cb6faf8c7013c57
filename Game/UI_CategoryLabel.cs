/*
 * Moves a title to a given world X with DOTween and swaps its text. Unless told to snap, it
 * squashes the board and label while it travels.
 */
using DG.Tweening;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_CategoryLabel : ManagedBehaviour {

    public UISprite spriteWood;
    UILabel _label;
    string _displayName;

    public override void MAwake() {
        base.MAwake();

        _label = GetComponentInChildren<UILabel>();
    }

    void SetLabel(string inString) {
        _label.text = inString;
    }
    public void AnimateToPosition(float inXPos, string inDisplayName, bool inSnapToPos = false) {
        _displayName = inDisplayName;
        SharedUtils.SetActiveUI(gameObject, true);
        // When already at the target X, it returns before any tween starts.
        if(transform.position.x == inXPos) { return; }

        // Killing running tweens keeps a new move from fighting one still in flight.
        transform.DOKill();
        _label.transform.DOKill();

        float duration = .3f;
        if (inSnapToPos) {
            duration = 0;
            transform.DOMoveX(inXPos, duration).OnComplete(SetLabel);
            // Scale is reset before the squash so its targets are always 0.5 high and 1.5 wide,
            // even after an interrupted tween.
            transform.localScale = Vector3.one;
        } else {
            transform.DOMoveX(inXPos, duration);
            transform.localScale = Vector3.one;
            // Each yoyo runs 0.15 s out and 0.15 s back, ending at normal size together with the
            // 0.3 s move.
            transform.DOScaleY(transform.localScale.y * 0.5f, duration / 2).SetLoops(2, LoopType.Yoyo);
            transform.DOScaleX(transform.localScale.x * 1.5f, duration / 2).SetLoops(2, LoopType.Yoyo);
            // The label flattens to 0 in 0.15 s, its text changes at that moment, and it grows
            // back over the next 0.15 s.
            _label.transform.DOScaleY(0, duration/2).OnComplete(SetLabel);
            _label.transform.DOScaleY(1, duration/2).SetDelay(duration/2);
        }
        
    }

    public void HideWood(bool inValue) {
        spriteWood.enabled = !inValue;
    }
    void SetLabel() {
        SetLabel(_displayName);
    }
}
