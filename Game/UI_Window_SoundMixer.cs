/*
 * Builds the mixer's list of sound sliders and shows a music-off marker from a local toggle.
 * BuildList runs on each enable, and again when the category panel changes its selection. It
 * destroys the old sliders and then adds new ones: first one for the current level's music track,
 * if it has one, then one for each audio def in the chosen category. OnWindowOpen and
 * OnWindowClosed switch the player camera off and back on.
 */
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_Window_SoundMixer : ManagedBehaviour {
	
	public UITable sliderTable;
	public Transform scrollBackground;
	public UI_SoundSlider soundSliderPrefab;
	public UIScrollView scrollView;
	
	public UI_Window_SoundMixer_Categories categories;
	
	public GameObject groupMusicOff;
	
	/// <summary>
	/// Reset to false in MStart, so the music-off group shows until the first toggle.
	/// </summary>
	private bool _music;
	
	private Camera	m_mainCamera;
	
	public List<UI_SoundSlider>		Sliders					{ get { return _sliders;}   }
	private List<UI_SoundSlider> _sliders = new List<UI_SoundSlider>();
	
	public override void MStart()
	{
		base.MStart();
		_music = false;
	}
	
	public override void MOnEnable()
	{
		base.MOnEnable();
		
		BuildList();
	}
	
	public override void MUpdate()
	{
		base.MUpdate();
		
		SharedUtils.SetActiveUI(groupMusicOff,!_music);
	}

	public void BuildList()
	{
		//blow away old sliders
		for(int i = _sliders.Count-1; i >= 0; i--)
		{
			Destroy(_sliders[i].gameObject);
		}
		// Destroy takes effect at the end of the frame, so the old objects linger briefly after
		// the list is emptied.
		_sliders.Clear();

		// A null, empty or "All" category lets every audio def through the filter below.
		string selectedCategory = categories.currentCategoryName;

		#region Universe
		
		//if current zone has a music track, add it
		if(SingletonManagerBase<LevelManager>.instance.currentLevelDef.MusicTrackID != "-1")
		{
			// A level track ID with no matching chart def adds no music slider.
			AudioMusicDef musicDef = AudioMusicChartData.GetDefWithDefID(SingletonManagerBase<LevelManager>.instance.currentLevelDef.MusicTrackID);
			if(musicDef != null)
			{
				UI_SoundSlider newSlider = SharedUtils.Instance(soundSliderPrefab) as UI_SoundSlider;
				
				newSlider.transform.parent = sliderTable.transform;
				newSlider.transform.localPosition = SharedUtils.Zero;
				newSlider.transform.localScale = SharedUtils.One;
				newSlider.transform.localRotation = SharedUtils.Identity;

				newSlider.labelSliderName.text = musicDef.defName;
				// The music slider sets audioMusicDef, while the others set audioDef.
				newSlider.audioMusicDef = musicDef;
				
				_sliders.Add(newSlider);
			}
		}
		
		// The music slider, when present, comes first, then the audio defs in chart order.
		for(int i = 0; i < SingletonManagerBase<ChartDataManager>.instance.audioChartData.defList.Count; i++)
		{
			AudioDef def = SingletonManagerBase<ChartDataManager>.instance.audioChartData.defList[i];
			
			//if category state is All, or the category state matches the category of the audio def, add this to the sliders collection
			if(string.IsNullOrEmpty(selectedCategory) || selectedCategory == "All" || def.runtimeCategoryDef.defName == selectedCategory)
			{
				UI_SoundSlider newSlider = SharedUtils.Instance(soundSliderPrefab) as UI_SoundSlider;
				
				newSlider.transform.parent = sliderTable.transform;
				newSlider.transform.localPosition = SharedUtils.Zero;
				newSlider.transform.localScale = SharedUtils.One;
				newSlider.transform.localRotation = SharedUtils.Identity;

				newSlider.labelSliderName.text = def.defName;
				newSlider.audioDef = def;
				
				_sliders.Add(newSlider);
			}
		}
		#endregion

		//reposition table, reset scrollview
		sliderTable.repositionNow = true;
		scrollView.ResetPosition();
	}
	
	public void OnWindowClosed()
	{
		PlayerCamera.instance.cachedCamera.enabled = true;
	}
	
	public void OnWindowOpen()
	{
		// The player camera stays off while the mixer is open and is switched back on in
		// OnWindowClosed.
		PlayerCamera.instance.cachedCamera.enabled = false;
	}
	
	public void BtnClicked_Save()
	{
		WindowManager.QueuePopupOK("Saved!");
	}
	
	public void BtnCLicked_ToggleMusic()
	{
		// Only the flag changes here; MUpdate applies it to groupMusicOff on its next run.
		_music = !_music;
	}
}
