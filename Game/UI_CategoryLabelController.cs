/*
 * Marks one of its child UI_Btn_Master_02 buttons as selected and slides a single spawned category
 * title to sit at that button's X. SetSelected updates every button's selected state and optional
 * scale and spawns the title if missing. A coroutine on GCR.instance then waits one frame and
 * moves the title there with the button's displayName. Buttons flagged noCategory are skipped both
 * as the choice and in the loop.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_CategoryLabelController : ManagedBehaviour {

    UI_CategoryLabel _spawnedMenuTitle;

    public Transform categoryLabelParent;
    public UI_CategoryLabel categoryLabelPrefab;

    public bool scale;
    public bool hideWood;
    public bool snapLabelToPos;
    public bool showLabel = true;
    public float labelCatSize = 1.0f;

    public override void MStart() {
        base.MStart();

        SpawnTitle();
    }

    public override void MOnEnable() {
        base.MOnEnable();

    }
    void SpawnTitle() {
        // Keeps at most one title: the parent's old children are destroyed first, and the new
        // title stays hidden until AnimateToPosition shows it.
        if (!showLabel) { return; }

        if (_spawnedMenuTitle != null || categoryLabelParent == null)
            return;

        SharedUtils.DestroyChildren(categoryLabelParent.transform);
        _spawnedMenuTitle = SharedUtils.Instance(categoryLabelPrefab) as UI_CategoryLabel;
        _spawnedMenuTitle.transform.parent = categoryLabelParent;
        SharedUtils.SetActiveUI(_spawnedMenuTitle.gameObject, false);
        _spawnedMenuTitle.transform.localPosition = Vector3.zero;

       
        // labelCatSize scales the parent in X and Y only, so 0.8 gives (0.8, 0.8, 1).
        categoryLabelParent.transform.localScale = new Vector3(labelCatSize, labelCatSize, 1);

        _spawnedMenuTitle.HideWood(hideWood);
    }
    public void SetSelected(UI_Btn_Master_02 inButton) {
        // --- ignore noCategory buttons ---
        if (inButton.noCategory) { return; }

        // Only active children are returned, since GetComponentsInChildren is called without
        // includeInactive.
        UI_Btn_Master_02[] allButtons = GetComponentsInChildren<UI_Btn_Master_02>();

        // With no buttons or an inactive chosen button, the title is hidden instead of moved.
        if (allButtons.Length == 0 || !inButton.gameObject.activeSelf) {
            if (_spawnedMenuTitle != null) { SharedUtils.SetActiveUI(_spawnedMenuTitle.gameObject, false); }
            return;
        }

        foreach (UI_Btn_Master_02 b in allButtons) {
            // --- ignore noCategory buttons ---
            if (b.noCategory) { continue; }

            bool isSelected = (inButton == b);
            b.SetSelected(isSelected);
            // The selected button tweens to scale 1 and the others to 0.9, each over 0.2 s.
            if (scale) {
                if (isSelected) {
                    b.transform.DOScale(1, 0.2f).SetEase(Ease.InOutCubic);
                } else {
                    b.transform.DOScale(0.9f, 0.2f).SetEase(Ease.InOutCubic);
                }
            }
        }

        if (showLabel) {
            if (_spawnedMenuTitle == null) {
                SpawnTitle();
            }
            GCR.instance.StartCoroutine(AnimateToPos(inButton, snapLabelToPos));

        }
    }

    IEnumerator AnimateToPos(UI_Btn_Master_02 inButton, bool inSnapToPos = false) {
        yield return null;
        // The button or the title may have been destroyed during the frame wait, so both are
        // checked again.
        if (inButton == null || _spawnedMenuTitle == null) { yield break; }
        _spawnedMenuTitle.AnimateToPosition(inButton.transform.position.x, inButton.displayName, inSnapToPos);
    }
}
