/*
 * Photo album page of the journey book. Each time it is shown, it rebuilds the photo buttons if
 * their count no longer matches UI_Window_JamCam.picturesSaved, places them on album page grids
 * and tweens them in. AddToSelectedItemList and RemoveFromSelectedItemList track the chosen photos
 * and keep the delete button's label and enabled state in step. Deleting removes their files, has
 * UI_Window_JamCam rewrite the rest and clears the selection. MUpdate sets the visible groups each
 * frame from mode and the static activePhotos count, and hiding the page deselects everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Journeybook_PhotoAlbum : UI_JourneybookPage
{
	[Serializable]
	public class DeleteMode
	{
		public UIButton buttonDelete;
		public UILabel labelDeleteButton;
	}
	
	public enum AlbumMode : int
	{
		Default,
		Delete
	}
	
	/// <summary>
	/// Static layout shared by every album: a photo at index i goes on page i / photosPerPage, so
	/// index 4 with 6 per page lands on page 0.
	/// </summary>
	public static int albumPages = 1;
	public static int photosPerPage = 6;
	
	public GameObject navigationGroup;
	public GameObject toolbarAlbum;
	
	public UIScrollView scrollView;
	public UI_PhotoAlbum_Page photoAlbumPagePrefab;
	public UI_Btn_PhotoAlbum_Item photoItemPrefab;
	private int _photosAvailable;
	
	public GameObject groupNoPhotos;
	public GameObject groupPhotos;

	public UILabel labelSelectAll;

	public UIGrid albumGrid;
	public UICenterOnChild centerOnChild;
	/// <summary>
	/// MUpdate shows groupNoPhotos at zero and groupPhotos above it; SpawnPhotos resets this to 0,
	/// and each successful file delete lowers it by one.
	/// </summary>
	public static int activePhotos;

	private List<UI_Btn_PhotoAlbum_Item> _photoList = new List<UI_Btn_PhotoAlbum_Item>();
	private List<UI_Btn_PhotoAlbum_Item> _selectedPhotoList = new List<UI_Btn_PhotoAlbum_Item>();
	private List<UIGrid> _albumPages = new List<UIGrid>();
	private bool _selectAll;
	public bool closeOnDeleteOrCancel;
	
	// Normal
	public GameObject groupDefault;
	
	// Delete
	public GameObject groupDelete;
	[SerializeField]
	private DeleteMode deleteMode;
	
	// Which mode Album is in
	public AlbumMode mode;
	
	protected override void PageShown()
	{
		base.PageShown();
		
		InitPhotos();

		toolbarAlbum.SetActive(true);
		
		if (AnalyticsManager.instance != null) 
		{
			AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17471");
			AnalyticsManager.instance.AJEvent(analyticsDef);
		}
		
		GCR.instance.StartCoroutine(ToggleContentWhileTweening());
	}

	protected override void PageHidden()
	{
		base.PageHidden();
		// Selection is cleared on every hide, so the page starts with nothing chosen when shown
		// again.
		DeselectAll();

		// MUpdate sets navigationGroup again from mode on the next frame.
		navigationGroup.SetActive(true);
		toolbarAlbum.SetActive(false);
	}

	public override void MUpdate()
	{
		base.MUpdate();
		
		// Evaluated every frame, so changing mode or activePhotos alone is enough to switch the
		// visible groups.
		SharedUtils.SetActiveUI(groupDefault, mode == AlbumMode.Default);
		SharedUtils.SetActiveUI(groupDelete, mode == AlbumMode.Delete);
		
		SharedUtils.SetActiveUI(groupNoPhotos, activePhotos == 0);
		SharedUtils.SetActiveUI(groupPhotos, activePhotos > 0);
		
		SharedUtils.SetActiveUI(navigationGroup, mode == AlbumMode.Default);
	}

	#region " Animations "
	// 	Had to also disable UIPanel, and it's not compatible with UIScrollPanel, so disable the content group in reveal window (RESIZE).
	private IEnumerator ToggleContentWhileTweening()
	{
		// The comparison is exact, so the loop ends only once the tween leaves the page's world x
		// at precisely 0.
		while (transform.position.x != 0)
		{
			yield return null;
			contentGroup.SetActive(false);
			contentGroup.SetActive(true);
		}
	}

	private IEnumerator TweenInPhotos()
	{
		// Every photo is first made full size, unrotated and transparent; after 0.3 seconds, each
		// TweenIn call receives the photo's position in the list.
		for (int i = 0; i < _photoList.Count; i++)
		{
			_photoList[i].transform.localScale = Vector3.one;
			_photoList[i].transform.localEulerAngles = Vector3.zero;
			_photoList[i].panel.alpha = 0;
		}

		yield return new WaitForSeconds(0.3f);

		for (int i = 0; i < _photoList.Count; i++)
		{
			_photoList[i].TweenIn(i);
		}
	} 
	#endregion

	public void InitPhotos()
	{
		mode = AlbumMode.Default;
		//If the Count isn't equal, then we want to re-spawn the images to any additional photos added.
		if (_photoList.Count == 0 || _photoList.Count != UI_Window_JamCam.picturesSaved.Length)
		{
			// Photos are cleared while their pages still exist, because ClearPhotos finds them
			// through _albumPages; the pages are removed next.
			ClearPhotos();
			ClearPages();
			SpawnPhotos();
			GoToPage(0);
		}

		GCR.instance.StartCoroutine(TweenInPhotos());
	}

	private void SpawnPhotos()
	{
		//This function will load the picturesSaved into a byteArray array. They're loaded in order of name, not full hard image.
		UI_Window_JamCam.LoadPhotos(true);

		// Tops the page grids up to albumPages.
		while (_albumPages.Count < albumPages)
		{
			UI_PhotoAlbum_Page spawned = SharedUtils.Instance(photoAlbumPagePrefab) as UI_PhotoAlbum_Page;
			spawned.transform.parent = albumGrid.transform;
			spawned.transform.localPosition = CoreSharedUtils.Zero;
			spawned.transform.localScale = CoreSharedUtils.One;
			spawned.transform.localRotation = CoreSharedUtils.Identity;

			UIGrid grid = spawned.gameObject.GetComponent<UIGrid>();
			grid.repositionNow = true;
			_albumPages.Add(grid);
		}

		activePhotos = 0;

		for (int i = 0; i < UI_Window_JamCam.picturesSaved.Length; i++)
		{
			int gridToSpawnOn = i / (photosPerPage);

			UI_Btn_PhotoAlbum_Item photo = SharedUtils.Instance(photoItemPrefab) as UI_Btn_PhotoAlbum_Item;
			photo.transform.parent = _albumPages[gridToSpawnOn].gameObject.transform;
			photo.transform.localPosition = CoreSharedUtils.Zero;
			// Spawned at zero scale; TweenInPhotos sets the scale to one before the tween starts.
			photo.transform.localScale = CoreSharedUtils.Zero;
			photo.transform.localRotation = CoreSharedUtils.Identity;
			
			_photoList.Add(photo);
		}

		// The scroll view is reset only when there is more than one page.
		if (albumPages > 1)
		{
			scrollView.ResetPosition();
		}
	}

	private void ClearPages()
	{
		for (int i = _albumPages.Count - 1; i >= 0; i--)
		{
			UIGrid oldPage = _albumPages[i];
			// Removing while counting down reaches every page, so all of them are destroyed.
			_albumPages.RemoveAt(i);
			Destroy(oldPage.gameObject);
		}
	}

	private void ClearPhotos()
	{
		for (int i = 0; i < _albumPages.Count; i++)
		{
			Transform tableT = _albumPages[i].transform;
			int childCount = tableT.childCount;

			// childCount is read once; Unity's Destroy takes effect at the end of the frame, so
			// every child stays reachable by index throughout the loop.
			for (int j = 0; j < childCount; j++)
			{
				Transform child = tableT.GetChild(j);
				Destroy(child.gameObject);
			}
		}

		_photoList.Clear();
	}

	private void RepositionGrids()
	{
		for (int i = 0; i < _albumPages.Count; i++)
			_albumPages[i].repositionNow = true;
	}

	public void GoToPage(int inPageNumber)
	{
		// inPageNumber must index an existing page; InitPhotos passes 0 after rebuilding.
		centerOnChild.CenterOn(_albumPages[inPageNumber].transform);
	}

	public void FocusImage(Texture inTexture)
	{
		AJPWWindowManager.OpenWindow<UI_Window_PhotoFocus>("UI_Window_PhotoFocus",delegate(UI_Window_PhotoFocus window)
		{
			if (window)
			{
				window.SetupPhoto(inTexture);
			}
		});
	}

	public void AddToSelectedItemList(UI_Btn_PhotoAlbum_Item photo)
	{
		_selectedPhotoList.Add(photo);
		UpdateSelectedItemCount();
	}

	public void RemoveFromSelectedItemList(UI_Btn_PhotoAlbum_Item photo)
	{
		_selectedPhotoList.Remove(photo);
		UpdateSelectedItemCount();
	}

	private void UpdateSelectedItemCount()
	{
		//Show how many items are selected to delete so player knows how many items
		string buttonText = LocalizationChartData.GetString("2594");
		// With three photos selected, the label reads the localized text followed by " (3)"; the
		// button is enabled only while at least one photo is selected.
		deleteMode.labelDeleteButton.text = buttonText + " (" + _selectedPhotoList.Count + ")";
		deleteMode.buttonDelete.enabled = _selectedPhotoList.Count > 0;
	}
	#region " Button Functions "
	//SELECT ALL
	public void BtnClicked_SelectAll()
	{
		_selectAll = !_selectAll;

		if (_selectAll)
		{
			for (int i = 0; i < _photoList.Count; i++)
			{
				//Select photos that aren't selected and have something in their texture.
				if (!_photoList[i].isSelected && _photoList[i].texturePhoto.mainTexture != null)
					_photoList[i].SetSelected(true);
			}
			// The label swaps between two localized strings depending on the new toggle state.
			labelSelectAll.text = LocalizationChartData.GetString("17626");
		}
		else
		{
			DeselectAll();
			labelSelectAll.text = LocalizationChartData.GetString("17627");
		}
	}

	//DESELECT ALL
	public void DeselectAll()
	{
		for (int i = 0; i < _photoList.Count; i++)
		{
			if (_photoList[i].isSelected)
				_photoList[i].SetSelected(false);
		}

		// Resetting the flag means the next Select All press selects again rather than
		// deselecting.
		_selectAll = false;
	}

	//DELETE ALL
	public void BtnClicked_DeletePhotos()
	{
		mode = AlbumMode.Delete;
		List<int> indices = new List<int>();
		//Loop through selected photos and delete the photoz_index files
		for (int i = 0; i < _selectedPhotoList.Count; i++)
		{
			UI_Btn_PhotoAlbum_Item photo = _selectedPhotoList[i];
			int photoIndex = photo.index;
			
			// The file name is pictureName followed by the photo's index. activePhotos drops only
			// when the delete reports success, while the texture is cleared and the index
			// collected either way.
			if (SharedUtils.Delete(UI_Window_JamCam.pictureName + _selectedPhotoList[i].index))
			{
				activePhotos--;
			}
			photo.texturePhoto.mainTexture = null;
			indices.Add(photoIndex);
		}

		//This loads all images still in album, and deletes and resaves all photos to LocalDocuments
		UI_Window_JamCam.DeletePhotos(indices);
		
		DeselectAll();
		RepositionGrids();
		
		// Cleared explicitly after DeselectAll, so the list ends up empty whatever
		// SetSelected(false) does to it.
		_selectedPhotoList.Clear();
		UpdateSelectedItemCount();

		// Closes only when at least one photo was selected for deletion.
		if (closeOnDeleteOrCancel && indices.Count > 0)
		{
			_window.Close();
		}
	}

	//CANCEL DELETION
	public void BtnClicked_CancelDeletePhotos()
	{
		mode = AlbumMode.Default;
		
		_selectedPhotoList.Clear();
		DeselectAll();

		if (closeOnDeleteOrCancel)
		{
			_window.Close();
		}
	}
	#endregion
}
