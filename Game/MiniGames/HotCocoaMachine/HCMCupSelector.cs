/*
 * Runs a two-step cup choice. First the player picks a cup, which disables all cup colliders and
 * zooms onto that cup. Then the player cycles its color and confirms. Selected handles both steps
 * according to _selectMode, and on confirmation it reports the cup and color to HCMGameManager and
 * flies the tray out. Restart turns the colliders back on, resets the color and returns to cup
 * mode.
 */
using UnityEngine;

namespace MiniGames.HotCocoaMachine {
public class HCMCupSelector : MonoBehaviour {

    enum SelectMode {
        SelectCup,
        SelectColor
    }

    public UITweener    swapColorButtonTween;
    public HCMCup[]     cups;

    /// <summary>
    /// Index into cups, which is also the cup type because SetupSelectCupMode gives each tray cup
    /// its own index as its type.
    /// </summary>
    int                 _selectedCupIndex;
    int                 _selectedCupColorIndex;

    SelectMode          _selectMode;

    Animator            _animator;

    void Start() {

        _selectedCupIndex       = 0;
        _selectedCupColorIndex  = 0;

        ChangeSelectMode(SelectMode.SelectCup);

        _animator = GetComponent<Animator>();
    }

    void ChangeSelectMode(SelectMode inMode) {
        _selectMode = inMode;

        if(_selectMode == SelectMode.SelectCup)
            SetupSelectCupMode();

        else if (_selectMode == SelectMode.SelectColor)
            SetupSelectColorMode(_selectedCupIndex);
    }

    void SetupSelectCupMode() {

        for(int indx = 0; indx < cups.Length; indx++) {
            // Each tray cup is set to type indx at color 0, so its position in cups and the type
            // it shows always match.
            cups[indx].cupType          = indx;
            cups[indx].cupColorIndex    = 0;

            cups[indx].UpdateCupGraphics();
        }
    }

    void SetupSelectColorMode(int inSelectedCupIndx) {

        // prevent the user from selecting a different cup first
        for(int indx = 0; indx < cups.Length; indx++) {
            
            // Every collider is switched off, the chosen cup's included, and only Restart switches
            // them back on.
            BoxCollider col = cups[indx].GetComponent<BoxCollider>();

            if(col)
                col.enabled = false;
        }

        HCMAudio.PlayCupOptionZoom();

        // Trigger names are one-based: cup index 0 fires "Focus1" and index 2 fires "Focus3".
        string triggerString = "Focus" + (inSelectedCupIndx + 1).ToString();

        if(_animator)
            _animator.SetTrigger(triggerString);

        if(swapColorButtonTween) {
            swapColorButtonTween.enabled = true;
            swapColorButtonTween.ResetToBeginning();
            swapColorButtonTween.PlayForward();
        }

    }

    public void SelectionTweenDone() {
        
    }

    public void Selected(int inCupIndex, int inColorIndex) {

        // In cup mode the color argument is ignored; in color mode the cup argument is ignored and
        // the stored cup index is reported.
        if(_selectMode == SelectMode.SelectCup) {
            _selectedCupIndex = inCupIndex;

            ChangeSelectMode(SelectMode.SelectColor);
        }

        else {
            _selectedCupColorIndex = inColorIndex;

            HCMGameManager gameMngr = HCMGameManager.instance;

            if(gameMngr)
                gameMngr.CupSelected(_selectedCupIndex, _selectedCupColorIndex);

            Hide();

            // reverse the Swap Color button
            if(swapColorButtonTween)
                swapColorButtonTween.PlayReverse();
        }

        // The tray select sound plays for both steps, after the mode change or the confirmation.
        HCMAudio.PlayCupTraySelect();
    }

    public void Show() {

        HCMAudio.PlayCupOptionEnter();
        
        if(_animator)
            _animator.SetTrigger("FlyIn");
    }

    public void Hide() {

        HCMAudio.PlayCupOptionExit();
        
        if(_animator)
            _animator.SetTrigger("FlyOut");
    }

    public void Restart() {

        // reverse the Swap Color button
        if(_selectMode == SelectMode.SelectColor)
            if(swapColorButtonTween)
                swapColorButtonTween.PlayReverse();

        // allow the user to select a different cup first
        for(int indx = 0; indx < cups.Length; indx++) {
            
            BoxCollider col = cups[indx].GetComponent<BoxCollider>();

            if(col)
                col.enabled = true;
        }

        // Only the color is reset here; switching to cup mode then puts every tray cup back to
        // color 0.
        _selectedCupColorIndex = 0;

        ChangeSelectMode(SelectMode.SelectCup);
    }

    #region Button Functions
    public void OnSwapColorClicked() {
        // CycleCupColor wraps at the cup's color count, and the resulting index is copied back so
        // confirmation reports the color on screen.
        cups[_selectedCupIndex].CycleCupColor();
        _selectedCupColorIndex = cups[_selectedCupIndex].cupColorIndex;
    }

    public void OnSelectColorClicked() {
        Selected(_selectedCupIndex, _selectedCupColorIndex);
    }
    #endregion

    public int GetChoiceIndexForEmote()
    {
        // Flattens the pair as cupIndex * colorsPerCup + colorIndex, where colorsPerCup is the
        // color count of the first type on the first tray cup. With 3 colors, cup 1 color 2 gives
        // 1 * 3 + 2 = 5. The numbers stay distinct only while every type has that many colors.
        return _selectedCupIndex * cups[0].cups[0].cupColors.Length + _selectedCupColorIndex;
    }
}
}
