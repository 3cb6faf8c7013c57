/*
 * Acts as one category button in the sound mixer's category list. The parent window owns which
 * button is selected. Setup must run before MUpdate or OnClick, since both read the parent it
 * stores.
 */
using UnityEngine;

[ManagedBehaviourManagerAttribute("WindowManager")]
public class UI_Btn_MixerCat : ManagedBehaviour
{
    public string id;
    public UILabel labelSortButton;
    public GameObject spriteSelected;

    private UI_Window_SoundMixer_Categories _sortListParent;
    public UI_Window_SoundMixer_Categories sortListParent
    {
        get { return _sortListParent; }
    }

    public UIWidget buttonBackgroundWidget;

    public string windowToClose;

    Color selectedFontColor = SharedUtils.SetColor(53.0f, 65.0f, 86.0f);
    Color unselectedFontColor = SharedUtils.SetColor(43.0f, 80.0f, 124.0f);

    public void Setup(string inLabelText, string inID, UI_Window_SoundMixer_Categories inParent)
    {
        labelSortButton.text = inLabelText;
        gameObject.name = inLabelText;
        id = inID;

        _sortListParent = inParent;

        // The "All" category makes itself the parent's selection when it is set up.
        if (inID == "All")
            _sortListParent.SetSelectedButton(this);
    }

    /// <summary>
    /// On every managed update, the highlight sprite and label colour are recomputed from the
    /// parent's selection. The colour is written only when it differs from the current one.
    /// </summary>
    public override void MUpdate()
    {
        base.MUpdate();
        
        bool selected = _sortListParent.SelectedButton == this;
        
        SharedUtils.SetActiveUI(spriteSelected, selected);

        if (selected)
        {
            if (labelSortButton.color != selectedFontColor)
                labelSortButton.color = selectedFontColor;
        }
        else if(labelSortButton.color != unselectedFontColor)
        {
            labelSortButton.color = unselectedFontColor;
        }
    }

    /// <summary>
    /// The click selects this button first, then closes windowToClose only if WindowManager finds
    /// it; otherwise it just logs.
    /// </summary>
    public void OnClick()
    {
        sortListParent.SetSelectedButton(this);

        if (WindowManager.GetWindow(windowToClose) != null)
            WindowManager.CloseWindow(windowToClose);
        else
            Dbg.Log("Window Name Does Not Exist!");
    }
}
