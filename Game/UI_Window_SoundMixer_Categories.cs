/*
 * Builds a column of category filter buttons for the sound mixer: one "All" entry plus one per
 * audio category definition in the chart data. Setup clears the table's existing children before
 * rebuilding. When a button reports a selection through SetSelectedButton, the window stores it,
 * shows its id in the label, and makes the "UI_Window_SoundMixer" window rebuild its list.
 */
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_Window_SoundMixer_Categories : ManagedBehaviour
{
	public UI_Btn_MixerCat sortButtonPrefab;
	public UITable table;

	public List<string> sortList = new List<string>();

	private List<UI_Btn_MixerCat> _sortButtons = new List<UI_Btn_MixerCat>();
	
	public List<UI_Btn_MixerCat>	SortButtons	{ get { return _sortButtons; }   }
	
	private UI_Btn_MixerCat	_selectedButton = null;
	public UI_Btn_MixerCat	SelectedButton	{ get { return _selectedButton; }   }
	
	public UILabel			labelCurrentCat;
	public string			currentCategoryName;
	private bool 			_setup;
	
	public override void MStart()
	{
		base.MStart();
		Setup();
	}
	
	public void Setup()
	{
		// Destroy is deferred in Unity, so old children can still be counted until the end of the
		// frame while the new buttons are added.
		for(int i = 0; i < table.transform.childCount; i++)
		{
			Transform child = table.transform.GetChild(i);
			Destroy(child.gameObject);
		}
		_sortButtons.Clear();
		
		BuildList();
	}
	
	private void BuildList()
	{
		_sortButtons.Clear();
		// Starting at -1 reserves the first button for "All". With 3 category definitions, 4
		// buttons are built.
		for(int i = -1; i < SingletonManagerBase<ChartDataManager>.instance.audioCategoryChartData.defList.Count; i++)
		{
			UI_Btn_MixerCat newSortButton = SharedUtils.Instance(sortButtonPrefab) as UI_Btn_MixerCat;
			
			newSortButton.transform.parent = table.transform;
			newSortButton.transform.localPosition = SharedUtils.Zero;
			newSortButton.transform.localScale = SharedUtils.One;
			newSortButton.transform.localRotation = SharedUtils.Identity;

			// Each button is given this object's name as its windowToClose value.
			newSortButton.windowToClose = gameObject.name;

			if(i == -1)
			{
				newSortButton.name = "All";
				newSortButton.Setup("All","All",this);
			}
			else
			{
				newSortButton.name = SingletonManagerBase<ChartDataManager>.instance.audioCategoryChartData.defList[i].defName;				
				newSortButton.Setup(SingletonManagerBase<ChartDataManager>.instance.audioCategoryChartData.defList[i].defName,SingletonManagerBase<ChartDataManager>.instance.audioCategoryChartData.defList[i].defName,this);
			}

			_sortButtons.Add(newSortButton);
		}
		table.repositionNow = true;
	}
	
	public void SetSelectedButton(UI_Btn_MixerCat inSelectedButton)
	{
		_selectedButton = inSelectedButton;
		// The button id serves both as the label text and as the current category name that the
		// mixer filters on.
		labelCurrentCat.text = inSelectedButton.id;
		currentCategoryName = inSelectedButton.id;
		
		UIWindow window = (UIWindow)WindowManager.GetWindow("UI_Window_SoundMixer");
		window.GetComponent<UI_Window_SoundMixer>().BuildList();
	}
}
