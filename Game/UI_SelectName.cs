/*
 * Builds one scrolling barrel of name choices for the avatar or pet shop naming window and reports
 * the chosen entry back. MStart creates a label per name ID for BarrelIndex and subscribes to
 * centering. Centering highlights the new label and unhighlights the old one. SetSelectedName
 * stores a chosen label and tells whichever owner window is assigned to refresh its name. Random,
 * by-ID and by-text selection all work by centering one of the spawned labels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_SelectName : ManagedBehaviour
{

    public UI_Window_CreateAName createNameWindow;
    public UI_Window_PetShop_CreateName petShopNameWindow;
    public List<string> stringList;
    public int BarrelIndex = 1;
    public List<GameObject> _spawnedStrings;

    public UI_SelectNameLabel labelName;

    public Transform SelectionBG;
    public Color defaultColor;
    public Color selectedColor;
    public Vector3 selectedSize = new Vector3(1.2f, 1.2f, 1f);
    public string selectedName;

    /// <summary>
    /// Returns the string "-1" when nothing has been selected.
    /// </summary>
    public string localizedID { get { return (_selected) ? _selected.localizedNameDefID : "-1"; } }

    public UIGrid grid;
    public UIScrollView scrollView;
    public UICenterOnChild centerOnChild;
    private UIWrapContent wrapScript;

    private UI_SelectNameLabel _prevCentered;
    private UI_SelectNameLabel _selected;

    /// <summary>
    /// Null until the first selection on barrel 2, so the first pick always pushes its gender to
    /// the owner window.
    /// </summary>
    private bool? _lastWasFemale;

    public override void MStart()
    {
        base.MStart();
        BuildList();
        centerOnChild.onCenter += OnButtonCentered;
    }

    public void BuildList()
    {
        // The flag tells AvatarNameUtils whether this barrel belongs to the pet shop window.
        List<string> nameList = AvatarNameUtils.GetNameDefListForBarrel(BarrelIndex, (petShopNameWindow != null));

        for (int i = 0; i < nameList.Count; i++)
        {
            // IDs with no LocalizationDef are skipped, so _spawnedStrings can be shorter than
            // nameList.
            LocalizationDef nameDef = ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID(nameList[i], true);
            if (nameDef != null)
            {
                UI_SelectNameLabel item = SharedUtils.Instance(labelName) as UI_SelectNameLabel;
                item.transform.parent = grid.gameObject.transform;
                item.transform.localPosition = CoreSharedUtils.Zero;
                item.transform.localRotation = CoreSharedUtils.Identity;
                item.transform.localScale = CoreSharedUtils.One;

                item.Setup(nameDef, defaultColor, selectedColor, selectedSize, this);
                item.transform.SetLayer(grid.gameObject.layer);

                _spawnedStrings.Add(item.gameObject);
            }
        }
        // The wrap component is added only after all labels are parented under the grid. Each
        // BuildList call adds another one.
        wrapScript = grid.gameObject.AddComponent<UIWrapContent>();
        wrapScript.cullContent = false;
        wrapScript.SortBasedOnScrollMovement();

        grid.repositionNow = true;
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Acts only when a different label becomes centered: the old one is unhighlighted, then the
    /// new one highlighted. If the centered object has no label component, _prevCentered becomes
    /// null.
    /// </summary>
    void OnButtonCentered(GameObject centered)
    {
        if (centered)
        {
            UI_SelectNameLabel newCenter = centered.GetComponent<UI_SelectNameLabel>();
            if (newCenter && (newCenter != _prevCentered))
            {
                if (_prevCentered)
                {
                    _prevCentered.ToggleSelected(false);
                }

                newCenter.ToggleSelected(true);
            }
            _prevCentered = newCenter;
        }
    }

    public void SetSelectedName(UI_SelectNameLabel label)
    {
        _selected = label;
        selectedName = label.Text;
        if (SelectionBG != null)
        {
            // Scales the background's y from 0.4 up to 1 over 0.5 seconds with the shared squiggle
            // ease, while x and z stay at 0.6.
            SelectionBG.DOScale(new Vector3(0.6f, 1f, 0.6f), 0.5f).ChangeStartValue(new Vector3(0.6f, 0.4f, 0.6f)).SetEase(SingletonManagerBase<GameUIManager>.instance.squiggle);
        }

        if (createNameWindow)
        {
            createNameWindow.UpdateName();
        }

        if (petShopNameWindow)
        {
            petShopNameWindow.UpdateName();
        }

        // For the gendered barrel, only update the gendered labels when the gender of the selection has changed
        if (BarrelIndex == 2)
        {
            if ((_lastWasFemale == null) || (_lastWasFemale != label.IsFemale))
            {
                if (createNameWindow)
                {
                    createNameWindow.UpdateThirdBarrelLabelsWithGender(label.IsFemale);
                }
                if (petShopNameWindow)
                {
                    petShopNameWindow.UpdateSecondBarrelLabelsWithGender(label.IsFemale);
                }
                
            }
            
            // Recorded on every barrel-2 selection, whether or not the gender changed.
            _lastWasFemale = label.IsFemale;
        }
    }

    public void UpdateLabelsWithGender(bool inFemale)
    {
        for (int i = 0; i < _spawnedStrings.Count; i++)
        {
            // Assumes each spawned object still carries a UI_SelectNameLabel.
            UI_SelectNameLabel label = _spawnedStrings[i].GetComponent<UI_SelectNameLabel>();
            label.UpdateLabel(inFemale);
        }
    }

    public void SelectRandomName()
    {
        // An empty list is rebuilt first. Random.Range with int arguments excludes the upper
        // bound, so pick is a valid index.
        if (_spawnedStrings == null || (_spawnedStrings.Count < 1))
        {
            BuildList();
        }
        int pick = UnityEngine.Random.Range(0, _spawnedStrings.Count);
        centerOnChild.CenterOn(_spawnedStrings[pick].transform);
        wrapScript.WrapContent();
    }

    public void SelectName(string localizedID)
    {
        for (int i = 0; i < _spawnedStrings.Count; i++)
        {
            UI_SelectNameLabel label = _spawnedStrings[i].GetComponent<UI_SelectNameLabel>();
            if (label != null && label.localizedNameDefID == localizedID)
            {
                // There is no break, so if several labels share the ID, the last one ends up
                // centered.
                centerOnChild.CenterOn(_spawnedStrings[i].transform);
            }
        }
    }

    public void SelectNameByString(string inName)
    {
        for (int i = 0; i < _spawnedStrings.Count; i++)
        {
            UI_SelectNameLabel label = _spawnedStrings[i].GetComponent<UI_SelectNameLabel>();
            // Matches when the label's GameObject name appears anywhere in inName; for example,
            // "Super Fox" matches a label named "Fox". Every match centers its label and notifies
            // the owner windows.
            if (label != null && inName.Contains(label.name))
            {
                centerOnChild.CenterOn(_spawnedStrings[i].transform);
                if (createNameWindow)
                {
                    createNameWindow.OnFoundName();
                }
                if (petShopNameWindow)
                {
                    petShopNameWindow.OnFoundName();
                }
            }
        }

        // Repositions the wrapped children once, after all matches are handled.
        wrapScript.WrapContent();
    }
}
