/*
 * Controls one row of crest options in the crest creator: it highlights the chosen button, centres
 * the scroll view on it, and hands its buttons to the expander. Setup runs lazily on the first
 * OnSelected. It creates the highlight from the window's template and adds a UICenterOnChild to
 * the scroll view. A selector can link to two others. It dims one of them while its own first
 * button is chosen. In the other, it disables buttons that share the chosen defId, so the same
 * option is not picked in both.
 */
using System;
using DG.Tweening;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Window_Pack_CrestCreator_Selector : ManagedBehaviour
{
  public Type type;
  private UIWidget _selector;
  private CrestCreatorButton[] _buttons;
  private CrestCreatorButton _selectedButton;
  public CrestCreatorButton SelectedButton { get { return _selectedButton; } }
  private UICenterOnChild _centerOnChild;

  private CrestCreatorButton _prevCentered;
  private CrestCreatorButton _selected;

  public UIScrollView scrollView;
  public UI_Window_Pack_CrestCreator windowCreator;

  public bool disabled { get; private set; }

  [Header("Expansion")]
  public UI_Window_Pack_CrestCreator_SelectionExpand expander;

  [Header("Other")]

  public UIWidget widgetDisabled;

  public UI_Window_Pack_CrestCreator_Selector selectorToDisableIfSelectionIsZero;
  public UI_Window_Pack_CrestCreator_Selector selectorDuplicateColorCheck;

  private bool _setup;

  public override void MStart()
  {
    base.MStart();
  }

  public override void MOnEnable()
  {
    base.MOnEnable();
    scrollView.GetComponent<UITable>().Reposition();
  }

  public void OnSelected(CrestCreatorButton inButton)
  {
    // we should only hit this once
    if(_setup == false)
    {
      Setup();
    }

    if(inButton.buttonType == CrestOption.Shape || inButton.buttonType == CrestOption.BackgroundPattern)
    {
      // The highlight extends 10 units past each edge for shape and background-pattern buttons;
      // for other buttons it covers the button exactly.
      _selector.SetAnchor(inButton.gameObject, -10, -10, 10, 10);
    }
    else
    {
      _selector.SetAnchor(inButton.gameObject, 0, 0, 0, 0);
    }

    SharedUtils.SetActiveUI(_selector.gameObject, true);
    SetSelectedButton(inButton);
    _centerOnChild.CenterOn(inButton.transform);

    if(selectorToDisableIfSelectionIsZero != null)
    {
      // The linked selector is disabled only while button 0 is chosen; for example, choosing
      // button 2 enables it again.
      selectorToDisableIfSelectionIsZero.Disable(_buttons[0] == inButton);
    }

    CheckForDuplicates();
  }

  public void CheckForDuplicates()
  {
    if(selectorDuplicateColorCheck != null && selectorDuplicateColorCheck._buttons != null)
    {
      for(int i = 0; i < selectorDuplicateColorCheck._buttons.Length; i++)
      {
        // In the linked selector, each button is disabled if its defId equals this selection's
        // defId and enabled otherwise. This needs a selected button.
        selectorDuplicateColorCheck._buttons[i].Disable(selectorDuplicateColorCheck._buttons[i].defId == _selectedButton.defId);
      }
    }
  }

  public void Setup()
  {
    _selector = SharedUtils.Instance(windowCreator.widgetSelection) as UIWidget;
    _selector.transform.parent = transform;
    _selector.transform.localScale = CoreSharedUtils.One;
    _selector.transform.localRotation = CoreSharedUtils.Identity;

    _centerOnChild = scrollView.gameObject.AddComponent<UICenterOnChild>();

    _setup = true;
  }

  private void SetSelectedButton(CrestCreatorButton inButton)
  {
    if(_buttons == null)
    {
      // Buttons are gathered once, including inactive children.
      _buttons = GetComponentsInChildren<CrestCreatorButton>(true);
    }
    for(int i = 0; i < _buttons.Length; i++)
    {
      if(_buttons[i] == inButton)
      {
        _selectedButton = _buttons[i];
      }
    }
  }

  private void CenterOnSelected()
  {
    if(_selectedButton == null)
    {
      return;
    }
    LCR.instance.DoAfterThreeYields(() =>
    {
      if(gameObject.activeSelf && _selectedButton != null)
      {
        _centerOnChild.CenterOn(_selectedButton.transform);
      }

      if(scrollView != null)
      {
        UIPanel panel = scrollView.GetComponent<UIPanel>();
        if(panel != null)
        {
          panel.Refresh();
        }
      }
    });
  }

  public void BtnClicked_Expand()
  {
    Expand(true);
  }

  public void Expand(bool inValue)
  {
    // A button must already be selected, since its transform is read here.
    expander.Expand(inValue, _buttons, scrollView, _selector, _selectedButton.transform);
  }

  /// <summary>
  /// Disabling fades the overlay to half opacity over 0.3 seconds and turns on its collider to
  /// block input. Enabling fades it out and turns the collider off. Either way, the linked selector
  /// is then told.
  /// </summary>
  public void Disable(bool inValue)
  {
    if(inValue)
    {
      widgetDisabled.DOFade(0.5f, 0.3f).SetEase(Ease.InOutCubic);
    }
    else
    {
      widgetDisabled.DOFade(0f, 0.3f).SetEase(Ease.InOutCubic);
    }
    SharedUtils.SetActiveUI(scrollView.verticalScrollBar, !inValue);
    widgetDisabled.GetComponent<BoxCollider>().enabled = inValue;
    disabled = inValue;

    if(selectorDuplicateColorCheck)
    {
      selectorDuplicateColorCheck.OnSelectorDisabled(this);
    }
  }

  public void OnSelectorDisabled(UI_Window_Pack_CrestCreator_Selector inSelector)
  {
    if(_buttons == null)
    {
      // This lookup leaves out inactive children, unlike the one in SetSelectedButton.
      _buttons = GetComponentsInChildren<CrestCreatorButton>();
    }

    if(_buttons == null)
      return;

    // If the other selector is now disabled, all of this selector's buttons are enabled again.
    // Otherwise the other selector re-runs its duplicate check against its current choice.
    if(inSelector.disabled)
    {
      for(int i = 0; i < _buttons.Length; i++)
      {
        _buttons[i].Disable(false);
      }
    }
    else if(inSelector.SelectedButton != null)
    {
      inSelector.CheckForDuplicates();
    }
  }

  public enum Type
  {
    SHAPE,
    BG,
    ICON
  }
}
