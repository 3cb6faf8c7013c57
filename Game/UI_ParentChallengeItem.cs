/*
 * A draggable answer choice in a parent challenge window. Dropping it on a drag-drop container, or
 * clicking it, submits its label text as the answer. Dropping it anywhere else spawns a fresh item
 * for the same choice and destroys this one.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
public class UI_ParentChallengeItem : UIDragDropItem
{
    public UILabel label;

    private UI_Window_ParentChallenge _windowParentChallenge;

    public void Setup(UI_Window_ParentChallenge inParentWindow, string inChoice)
    {
        _windowParentChallenge = inParentWindow;
        label.text = inChoice;
        UIUtils.PlayTweenGroup(gameObject, 22, true, true, -1f, false, 0f, 0.5f);
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        UIDragDropContainer container = (surface != null) ? surface.GetComponent<UIDragDropContainer>() : null;
        if ((bool)container)
        {
            _windowParentChallenge.SubmitAnswer(label.text);
            return;
        }
        // The label must parse as an int. The choice is removed from the list and spawned again,
        // and the grid is repositioned, before this dragged item is destroyed.
        int choice = int.Parse(label.text);
        _windowParentChallenge.ChoiceList.Remove(choice);
        _windowParentChallenge.SpawnChoiceItem(choice);
        _windowParentChallenge.gridChoices.Reposition();
        UnityEngine.Object.Destroy(gameObject);
    }

    public void BtnClicked()
    {
        _windowParentChallenge.SubmitAnswer(label.text);
    }

    /// <summary>
    /// ScaleUP and ScaleDWN play the same tween group, forward and in reverse.
    /// </summary>
    public void ScaleUP()
    {
        UIUtils.PlayTweenGroup(gameObject, 55, true, true, -1f, false, -1f, -1f);
    }

    public void ScaleDWN()
    {
        UIUtils.PlayTweenGroup(gameObject, 55, false, true, -1f, false, -1f, -1f);
    }
}
