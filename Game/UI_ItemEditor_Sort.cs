/*
 * Builds one sort button per entry of stringList under a UIGrid and treats whichever button the
 * UICenterOnChild centers as the chosen sort. BuildList runs from MAwake, and a delayed
 * SelectDefault centers the first button. Each onCenter callback moves the highlight from the
 * previously centered button to the new one. The new button's ToggleSelected then calls back into
 * SetSelected, which records the name and passes the button to itemEditor.
 */
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_ItemEditor_Sort : ManagedBehaviour
{
	public List<string> stringList;
	public UI_ItemEditor_SortButton sortButtonPrefab;
	public List<UI_ItemEditor_SortButton> _spawnedStrings;
	public UI_Window_ItemEditor itemEditor;
	
	public Color defaultColor;
	public Color selectedColor;
	public Vector3 selectedSize = new Vector3(1.2f,1.2f,1);
	public string selectedName;
	
	public UIGrid grid;
	public UIScrollView scrollView;
	public UICenterOnChild centerOnChild;
	
	/// <summary>
	/// Last button reported by onCenter, so the handler can unhighlight it when another button is
	/// centered.
	/// </summary>
	private UI_ItemEditor_SortButton _prevCentered;

	// Use this for initialization
	public override void MAwake()
	{
		base.MAwake();
		BuildList();
	}

	public override void MOnEnable()
	{
		base.MOnEnable();
		centerOnChild.onCenter += OnButtonCentered;
	}

	public void BuildList()
	{
		// Spawning only while the list is empty stops a second call from adding duplicate buttons.
		if (_spawnedStrings.Count < 1)
		{
			for (int i = 0; i < stringList.Count; i++)
			{
				UI_ItemEditor_SortButton button = SharedUtils.Instance(sortButtonPrefab) as UI_ItemEditor_SortButton;
				button.transform.parent = grid.gameObject.transform;
				button.transform.localPosition = CoreSharedUtils.Zero;
				button.transform.localRotation = CoreSharedUtils.Identity;
				button.transform.localScale = CoreSharedUtils.One;
				button.Setup(stringList[i], defaultColor, selectedColor, selectedSize, itemEditor, this);

				button.transform.SetLayer(grid.gameObject.layer);
				_spawnedStrings.Add(button);
			}
			
			grid.repositionNow = true;
			scrollView.ResetPosition();
			// Centering runs 0.2 seconds later, after the grid has been flagged to reposition;
			// centering the first button fires OnButtonCentered and so selects the default sort.
			Invoke("SelectDefault", .2f);
		}
	}

	private void OnButtonCentered(GameObject centered)
	{
		if (centered)
		{
			UI_ItemEditor_SortButton selected = centered.GetComponent<UI_ItemEditor_SortButton>();
			// Centering the same button again changes nothing, so SetSelected is not called a
			// second time for it.
			if (selected && selected != _prevCentered)
			{
				if (_prevCentered)
				{
					_prevCentered.ToggleSelected(false);
				}
				selected.ToggleSelected(true);
			}
			_prevCentered = selected;
		}
	}

	public void SetSelected(UI_ItemEditor_SortButton button)
	{
		// Setup names each button's GameObject after its string, so this holds the sort string.
		selectedName = button.name;
		
		UIUtils.PlayTweenGroup(gameObject, 4, true, true, -1f, false, -1f, -1f);
		itemEditor.SetSort(button);
	}

	private void SelectDefault()
	{
		centerOnChild.CenterOn(_spawnedStrings[0].transform);
	}
}
