/*
 * Moves a selector's crest buttons between that selector's own scroll view and a shared expanded
 * scroll view. Expand(true) remembers the caller's scroll view, buttons and selection widget. It
 * reparents each button into the expanded view, hides the original view, and tweens the buttons in
 * three yields later. Expand(false) uses the remembered objects to move everything back. Either
 * way, the parent crest creator window is told of the change.
 */
using UnityEngine;

public class UI_Window_Pack_CrestCreator_SelectionExpand : MonoBehaviour
{
  public bool expanded = false;
  public GameObject groupExpanded;
  public UIScrollView scrollViewExpanded;

  private UIScrollView _prevScrollView;

  private CrestCreatorButton[] _buttons;
  private UIWidget _selector;

  private void Start()
  {
  }

  /// <summary>
  /// Null arguments keep the values stored earlier. The close button's Expand(false) therefore
  /// relies on an earlier Expand(true) having stored them.
  /// </summary>
  public void Expand(bool inValue, CrestCreatorButton[] inButtons = null, UIScrollView inScollview = null, UIWidget inSelector = null, Transform inSelectedButton = null)
  {
    if(inScollview != null)
    {
      _prevScrollView = inScollview;
    }

    if(inButtons != null)
    {
      _buttons = inButtons;
    }

    if(inSelector != null)
    {
      _selector = inSelector;
    }

    Transform parent = null;
    UIScrollView scrollView = null;
    UITable table = null;
    UIGrid grid = null;

    if(inValue)
    {
      parent = scrollViewExpanded.transform;
      scrollView = scrollViewExpanded;
      grid = scrollViewExpanded.GetComponent<UIGrid>();

      if(_prevScrollView)
      {
        SharedUtils.SetActiveUI(_prevScrollView, false);
      }
    }
    else
    {
      parent = _prevScrollView.transform;
      scrollView = _prevScrollView;
      table = _prevScrollView.GetComponent<UITable>();
    }

    for(int i = 0; i < _buttons.Length; i++)
    {
      _buttons[i].transform.parent = parent;
      // Each button's drag target follows it, so dragging a button scrolls whichever view now
      // holds it.
      _buttons[i].GetComponent<UIDragScrollView>().scrollView = scrollView;

      if(inValue == true)
      {
        _buttons[i].Widget.enabled = false;
      }
    }

    SharedUtils.SetActiveUI(groupExpanded, inValue);
    // The selection highlight moves into the same view as the buttons.
    _selector.transform.parent = scrollView.transform;
    // The view is toggled off and on, then its panel is refreshed, so it is redrawn with its new
    // children.
    SharedUtils.SetActiveUI(scrollView, false);
    SharedUtils.SetActiveUI(scrollView, true);
    scrollView.panel.Refresh();

    if(table)
    {
      table.repositionNow = true;
    }

    if(grid)
    {
      grid.repositionNow = true;
    }

    GetComponentInParent<UI_Window_Pack_CrestCreator>().OnSelectorExpanded(this, inValue);

    // Runs three yields later, after the repositioning. Each reference is checked again because it
    // may be gone by then.
    LCR.instance.DoAfterThreeYields(() =>
    {
      if(inValue)
      {
        for(int i = 0; i < _buttons.Length; i++)
        {
          if(_buttons[i] == null || scrollView == null || scrollView.panel == null)
          {
            continue;
          }

          _buttons[i].TweenIn();
          scrollView.panel.Refresh();
          scrollView.ResetPosition();
        }
      }

      if(scrollView != null && scrollView.panel != null)
      {
        scrollView.panel.Refresh();
      }
    });
  }

  public void BtnClicked_Close()
  {
    Expand(false);
  }
}
