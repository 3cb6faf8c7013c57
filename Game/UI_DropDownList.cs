/*
 * Builds a scrolling list of UI_DropDownItem clones from buttonNames and turns centering into
 * selection. Start hooks OnButtonCentered to the UICenterOnChild before building. That way the
 * deferred CenterOnFirst selects the first item through the same path as a user scroll or click.
 * The chosen text and 1-based index end up in currentSelectedString and currentSelection.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FENSANOR.NGUI;
using System;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_DropDownList : ManagedBehaviour
{
    public enum ETYPE
    {
        Month,
        Day,
        Age
    }

	[Serializable]
    public class ButtonNameEntry
	{
        [RootSelector("Localization", "LocalizationChartData", false, true)]
        public string localizationDefID;
        public string number;
	}
	
	public string currentSelectedString;
	public int currentSelection;
	public bool selectionMade;
	public UISprite spriteButtonBG;
	public UISprite spriteBackground;
	public UISprite spriteScrollBG;
	public Transform centerHighlight;
	public UI_DropDownItem buttonPrefab;
	public List<ButtonNameEntry> buttonNames= new List<ButtonNameEntry>();
	public List<UI_DropDownItem> spawnedButtons = new List<UI_DropDownItem>();
	public UIGrid grid;
	public UIScrollView scrollview;
    public bool useIndexAsEntry;

	public UICenterOnChild centerOnChild;
	
	private UI_DropDownItem _prevCentered;

	public override void Start()
	{
        base.Start();

		centerOnChild.onCenter += OnButtonCentered;

		BuildButtons();
	}
	
	public void BuildButtons()
	{
		for(int i = 0; i < buttonNames.Count; i++)
		{
			UI_DropDownItem buttonClone = SharedUtils.Instance(buttonPrefab) as UI_DropDownItem;
			buttonClone.transform.parent = grid.transform;
			buttonClone.transform.localPosition = CoreSharedUtils.Zero;
			buttonClone.transform.localScale = CoreSharedUtils.One;
			buttonClone.transform.localRotation = CoreSharedUtils.Identity;

			string buttonText;
		    bool localize = false;

            // With useIndexAsEntry set, the text is the 1-based position. Otherwise a non-empty
            // number is shown as is, and only an empty number falls back to localizing
            // localizationDefID.
            if (!useIndexAsEntry)
            {
                if (string.IsNullOrEmpty(buttonNames[i].number))
                {
                    buttonText = buttonNames[i].localizationDefID;
                    localize = true;
                }
                else
                {
                    buttonText = buttonNames[i].number;
                }
            }
            else
            {
                buttonText = (i + 1).ToString();
            }

            // Items get i + 1, so the third entry reports index 3.
            buttonClone.Setup(spriteScrollBG.width, buttonText, this, i + 1, localize);
			
			spawnedButtons.Add(buttonClone);
		}
		
		// repositionNow only flags the grid for layout on a later update, which is why centering
		// on the first item is deferred with Invoke.
		grid.repositionNow = true;
		scrollview.ResetPosition();
		Invoke("CenterOnFirst", 0.01f);
    }
	
	public void SetSelected(string inString, int inIndex)
	{
		currentSelection = inIndex;
		currentSelectedString = inString;
        // UI_Window_CreateUsername.instance must exist whenever an item is selected.
        UI_Window_CreateUsername.instance.UpdateInputData();
		selectionMade = true;
		centerHighlight.DOScale(new Vector3(1f, 1.2f, 1f), 0.5f).ChangeStartValue(new Vector3(1f, 0.8f, 1)).SetEase(GameUIManager.instance.squiggle);
  	}


	
	/// <summary>
	/// Only resets item visuals. currentSelection, selectionMade and _prevCentered keep their
	/// values, so centering the same item again will not reselect it.
	/// </summary>
	public void UnselectAll()
	{
		for(int i = 0; i < spawnedButtons.Count; i ++)
		{
			spawnedButtons[i].SetSelected(false);
		}
	}

  
	private void OnButtonCentered (GameObject centered)
	{
		if (centered)
		{
			// Un-highlight the previously centered object
			UI_DropDownItem ing = centered.GetComponent<UI_DropDownItem>();
			// Re-centering the item that is already selected does nothing. A newly centered item
			// deselects the previous one first.
			if (ing && ing != _prevCentered)
			{
				if (_prevCentered) _prevCentered.SetSelected(false);
				ing.SetSelected(true);
			}
			_prevCentered = ing;
		}
    }

    /// <summary>
    /// There must be at least one spawned item.
    /// </summary>
    private void CenterOnFirst()
    {
        centerOnChild.CenterOn(spawnedButtons[0].transform);
    }
}
