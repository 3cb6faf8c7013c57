/*
 * Lets the player step through eye or pattern choices, shown as a ring menu plus a single icon,
 * and sends the chosen bundleID to UI_AvatarCustomizer. MStart copies each ring button texture
 * into m_selections, loads the pattern and eye def lists, and starts a coroutine. The coroutine
 * waits until the avatar viewer has an avatar, then applies choice 0. Next, Prev and the numbered
 * handlers all go through SetSelection, which keeps the ring, icon, tween and customizer in step.
 * One index is shared across ringButtons, m_selections and the active def list, so all three must
 * line up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENSANOR.NGUI;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_SelectionWindow : ManagedBehaviour
{
    public enum SelectionType
    {
        Eyes,
        Patterns
    }

    public UITexture m_icon;
    public UITweener m_selectTween;
    public List<Texture> m_selections = new List<Texture>();

    public SelectionType selectionType;

    public UIRingMenu ringMenu;
    public GameObject[] ringButtons;
    public UITexture[] ringButtonTextures;

    private bool init = false;
    private int m_currentSelection = 0;

    private List<AvatarPatternDef> _patternDefs;
    private List<AvatarEyeDef> _eyeDefs;

    public override void MStart()
    {
        base.MStart();

        // One selection per ring button texture, in array order. A null texture is still added,
        // and SetSelection skips it when updating the icon.
        for (int i = 0; i <= (ringButtonTextures.Length - 1); i++)
        {
            m_selections.Add(ringButtonTextures[i].mainTexture);

        }

        // Both def lists load from fixed list IDs and are indexed in the same order as the ring
        // buttons.
        _patternDefs = ListChartData.GetGenericListWithDefID<AvatarPatternDef>((defID) => ChartDataObject<AvatarPatternDef, AvatarPatternChartData>.GetDefWithDefID(defID, true), "35303");

        _eyeDefs = ListChartData.GetGenericListWithDefID<AvatarEyeDef>((defID) => ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.GetDefWithDefID(defID, true), "35304");

        GCR.instance.StartCoroutine(InitViewer());
    }

    IEnumerator InitViewer()
    {
        // Polls once per frame until the viewer singleton exists and holds an avatarInfo. Both
        // selection types then reset to index 0.
        while (UI_AvatarViewer.instance == null ||
            UI_AvatarViewer.instance.avatarInfo == null)
        {
            yield return null;
        }

        if (selectionType == SelectionType.Patterns)
        {
            m_currentSelection = 0;
            SetSelection(m_currentSelection);
        }
        if (selectionType == SelectionType.Eyes)
        {
            m_currentSelection = 0;
            SetSelection(m_currentSelection);
        }
    }

    public override void MUpdate()
    {
        base.MUpdate();
        if (ringMenu != null && m_icon != null)
        {
            // Hides the single icon while the ring menu is open.
            m_icon.gameObject.SetActiveUI(!ringMenu.IsOpen);
        }
    }

    public void BtnClicked_Next()
    {
        // Wraps around: with 4 selections, Next from index 3 goes to 0.
        if (m_currentSelection >= (m_selections.Count - 1))
        {
            m_currentSelection = 0;
        }
        else
        {
            m_currentSelection++;
        }

        SetSelection(m_currentSelection);
    }

    public void BtnClicked_Prev()
    {
        // Prev from index 0 wraps to the last index, e.g. 3 when there are 4 selections.
        if (m_currentSelection <= 0)
        {
            m_currentSelection = (m_selections.Count - 1);
        }
        else
        {
            m_currentSelection--;
        }

        SetSelection(m_currentSelection);
    }

    public void SetSelection(int inSelection)
    {
        ringMenu.SetSelectionFromWindow(ringButtons[inSelection]);
        if (m_icon != null)
        {
            if (m_selections[inSelection] != null)
            {
                m_icon.mainTexture = m_selections[inSelection];
                m_icon.MakePixelPerfect();
            }
            // The tween is skipped on the first call, so the initial selection does not animate.
            // init is only set when m_icon exists.
            if (ringMenu.IsOpen == false && init)
            {
                m_selectTween.ResetToBeginning();
                m_selectTween.PlayForward();
            }
            m_currentSelection = inSelection;
            init = true;
        }

        // The customizer is updated even when m_icon is missing, using the same index into the def
        // list.
        if (selectionType == SelectionType.Patterns)
        {
            UI_AvatarCustomizer.instance.SetPattern(_patternDefs[inSelection].bundleID);
        }
        if (selectionType == SelectionType.Eyes)
        {
            UI_AvatarCustomizer.instance.SetEyes(_eyeDefs[inSelection].bundleID);
        }
    }

    /// <summary>
    /// Expand button texture array <see cref="ringButtonTextures"/> for each time you add a button.
    /// </summary>
    public void BtnClicked_00() { SetSelection(0); }
    public void BtnClicked_01() { SetSelection(1); }
    public void BtnClicked_02() { SetSelection(2); }
    public void BtnClicked_03() { SetSelection(3); }
    public void BtnClicked_04() { SetSelection(4); }
    public void BtnClicked_05() { SetSelection(5); }
    public void BtnClicked_06() { SetSelection(6); }
    public void BtnClicked_07() { SetSelection(7); }
    public void BtnClicked_08() { SetSelection(8); }
    public void BtnClicked_09() { SetSelection(9); }
    public void BtnClicked_10() { SetSelection(10); }
    public void BtnClicked_11() { SetSelection(11); }
    public void BtnClicked_12() { SetSelection(12); }
    public void BtnClicked_13() { SetSelection(13); }
    public void BtnClicked_14() { SetSelection(14); }
    public void BtnClicked_15() { SetSelection(15); }
}
