/*
 * Builds and runs the photo album, which lays saved camera photos out as grid pages, lets the
 * player select photos and deletes the selected files. InitPhotos rebuilds the pages and items
 * only when the photo count has changed, then tweens them in and centres on the first page.
 * Selection is tracked in a list that drives the delete button's count and the select-all label.
 * MUpdate swaps the default, delete and empty-state groups each frame from the mode and the static
 * activePhotos count.
 */
using UnityEngine;
using FENSANOR.NGUI;
using System.Collections;
using System.Collections.Generic;

public class UI_Window_PhotoAlbum : AJPWWindow
{
    #region Class Vars
    public UI_PhotoAlbum_Page photoAlbumPagePrefab;

    public UI_Btn_PhotoAlbum_Item photoItemPrefab;

    private List<UI_Btn_PhotoAlbum_Item> _photoList = new List<UI_Btn_PhotoAlbum_Item>();
    private List<UI_Btn_PhotoAlbum_Item> _selectedPhotoList = new List<UI_Btn_PhotoAlbum_Item>();
    private List<UIGrid> _albumPages = new List<UIGrid>();

    /// <summary>
    /// Minimum number of page grids SpawnPhotos creates.
    /// </summary>
    public static int albumPages = 1;

    public static int photosPerPage = 6;

    private int _photosAvailable;

    public enum AlbumMode
    {
        Default,
        Delete
    }

    public GameObject groupNoPhotos;
    public GameObject groupPhotos;

    public UILabel labelSelectAll;

    /// <summary>
    /// Static count of photos still on disk; SpawnPhotos resets it to 0 and a successful delete
    /// lowers it. It drives the empty-state groups and the select-all check.
    /// </summary>
    public static int activePhotos = 0;
    #endregion

    /// <summary>
    /// True when the label offers the "all selected" state; UpdateSelectedItemCount keeps it in
    /// step with the selection.
    /// </summary>
    bool _selectAll = true;
    public UIGrid albumGrid;
    public UICenterOnChild centerOnChild;

    #region Virtual Functions

    protected override void OnOpen()
    {
        base.OnOpen();

        InitPhotos();

        if (AnalyticsManager.instance != null)
        {
            AnalyticsDef ad = AnalyticsChartData.GetDefWithDefID("17471"); // Open Photo Album Event
            AnalyticsManager.instance.AJEvent(ad);
        }
    }

    protected override void OnClose()
    {
        base.OnClose();

        DeselectAll();
    }

    public override void MUpdate()
    {
        base.MUpdate();

        // The default controls stay visible in Delete mode when there are no photos left.
        SharedUtils.SetActiveUI(groupDefault, mode == AlbumMode.Default || activePhotos == 0);
        SharedUtils.SetActiveUI(groupDelete, mode == AlbumMode.Delete && activePhotos > 0);
        SharedUtils.SetActiveUI(groupNoPhotos, activePhotos == 0);
        SharedUtils.SetActiveUI(groupPhotos, activePhotos > 0);
    }
    #endregion

    #region Class Functions
    public void InitPhotos()
    {
        mode = AlbumMode.Default;
        // Rebuilds only when there are no items or the item count differs from the saved picture
        // count, so reopening with no change keeps the existing items and selection state.
        if (_photoList.Count == 0 || _photoList.Count != UI_Window_JamCam.picturesSaved.Length) // if no photos were confirmed or a new one was added
        {
            // Photos are cleared before pages because ClearPhotos walks each page's children; once
            // ClearPages runs, the page list is empty.
            ClearPhotos(); // clear the list and grids
            ClearPages(); // clear the list and grids
            SpawnPhotos(); // spawn a grid for each image
            // Runs on GCR.instance rather than on this window.
            GCR.instance.StartCoroutine(TweenInPhotos()); // panel tween
            // Needs at least one page, which SpawnPhotos guarantees when albumPages is 1 or more.
            GoToPage(0); // Start at first photo
        }
    }

    private void SpawnPhotos()
    {
        UI_Window_JamCam.LoadPhotos(true); // check the number of photos that have been saved

        // spawn a grid for each image
        while (_albumPages.Count < albumPages)
        {
            var albumPageGO = SharedUtils.Instance(photoAlbumPagePrefab) as UI_PhotoAlbum_Page;
            albumPageGO.transform.parent = albumGrid.transform;
            albumPageGO.transform.localPosition = CoreSharedUtils.Zero;
            albumPageGO.transform.localScale = CoreSharedUtils.One;
            albumPageGO.transform.localRotation = CoreSharedUtils.Identity;
            UIGrid pageGrid = albumPageGO.gameObject.GetComponent<UIGrid>();
            pageGrid.repositionNow = true;
            _albumPages.Add(pageGrid);
        }

        activePhotos = 0;
        // putting the pictures in place and changing the images of the button
        for (int i = 0; i < UI_Window_JamCam.picturesSaved.Length; i++)
        {
            // Photos fill pages in order; with 6 per page, index 4 goes to page 0.
            int currentPage = i / photosPerPage;
            var itemGO = SharedUtils.Instance(photoItemPrefab) as UI_Btn_PhotoAlbum_Item;
            itemGO.transform.parent = _albumPages[currentPage].gameObject.transform;
            itemGO.transform.localPosition = CoreSharedUtils.Zero;
            // Items spawn at zero scale so they stay hidden until TweenInPhotos sets them up.
            itemGO.transform.localScale = CoreSharedUtils.Zero;
            itemGO.transform.localRotation = CoreSharedUtils.Identity;
            itemGO.Setup(this, i);
            _photoList.Add(itemGO);
        }
    }

    IEnumerator TweenInPhotos()
    {
        for (int i = 0; i < _photoList.Count; i++)
        {
            // Items are set to full scale but fully transparent, then after 0.3 seconds each fades
            // in with its index passed to TweenIn.
            _photoList[i].transform.localScale = Vector3.one;
            _photoList[i].transform.localEulerAngles = Vector3.zero;
            _photoList[i].panel.alpha = 0.0f;
        }

        yield return new WaitForSeconds(0.3f);

        for (int i = 0; i < _photoList.Count; i++)
        {
            _photoList[i].TweenIn(i);
        }
    }

    private void ClearPages()
    {
        // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
        for (int i = _albumPages.Count - 1; i >= 0; i--)
        {
            var grid = _albumPages[i];
            _albumPages.RemoveAt(i);
            GameObject.Destroy(grid.gameObject);
        }
    }

    private void ClearPhotos()
    {
        for (int i = 0; i < _albumPages.Count; i++)
        {
            var t = _albumPages[i].transform;
            // The child count is read once; Unity destroys objects at the end of the frame, so
            // GetChild(j) stays valid during this loop.
            var numChildren = t.childCount;
            for (int j = 0; j != numChildren; j++)
            {
                var child = t.GetChild(j);
                GameObject.Destroy(child.gameObject);
            }
        }
        _photoList.Clear();
    }

    private void RepositionGrids()
    {
        for (int i = 0; i < _albumPages.Count; i++)
        {
            _albumPages[i].repositionNow = true;
        }
    }

    public void GoToPage(int inPageNumber)
    {
        centerOnChild.CenterOn(_albumPages[inPageNumber].transform);
    }

    public void FocusImage(Texture inTexture)
    {
        System.Action<UI_Window_PhotoFocus> onOpenAJPWWindowAction = delegate (UI_Window_PhotoFocus window)
        {
            if (window)
                window.SetupPhoto(inTexture);
        };
        AJPWWindowManager.OpenWindow("UI_Window_PhotoFocus", onOpenAJPWWindowAction);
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
        string deleteString = LocalizationChartData.GetString("2594");
        // The delete button shows the selected count, such as "(3)", and is enabled only when that
        // count is above 0.
        deleteMode.labelDeleteButton.text = deleteString + " (" + _selectedPhotoList.Count + ")";

        deleteMode.buttonDelete.enabled = (_selectedPhotoList.Count > 0);

        // The select-all flag turns on once every active photo is selected and turns off when
        // nothing is selected; counts in between leave it unchanged.
        if (!_selectAll && _selectedPhotoList.Count == activePhotos)
        {
            _selectAll = true;
            labelSelectAll.text = LocalizationChartData.GetString("17626");
        }
        else if (_selectAll && _selectedPhotoList.Count == 0)
        {
            _selectAll = false;
            labelSelectAll.text = LocalizationChartData.GetString("17627");
        }
    }

    // Select All Button
    public void BtnClicked_SelectAll()
    {
        _selectAll = !_selectAll;

        if (_selectAll)
        {
            for (int i = 0; i < _photoList.Count; i++)
            {
                // Skips items already selected and slots whose texture was cleared by a delete.
                if (!_photoList[i].isSelected)
                {
                    if (_photoList[i].texturePhoto.mainTexture != null)
                    {
                        _photoList[i].SetSelected(true);
                    }
                }
            }

            labelSelectAll.text = LocalizationChartData.GetString("17626");
        }
        else
        {
            DeselectAll();
            labelSelectAll.text = LocalizationChartData.GetString("17627");
        }
    }

    public void DeselectAll()
    {
        for (int i = 0; i < _photoList.Count; i++)
        {
            if (_photoList[i].isSelected)
            {
                _photoList[i].SetSelected(false);
            }
        }

        _selectAll = false;
    }

    [System.Serializable]
    public class DeleteMode
    {
        public UIButton buttonDelete;
        public UILabel labelDeleteButton;
    }

    public bool closeOnDeleteOrCancel = false;

    // Delete Button
    public void BtnClicked_DeletePhotos()
    {
        mode = AlbumMode.Delete;

        List<int> deletedPhotos = new List<int>();

        // Pressed with nothing selected, this only switches mode to Delete; with a selection, it
        // deletes and then returns to Default through the cancel handler.
        bool needsToDeselect = _selectedPhotoList.Count > 0;

        for (int i = 0; i < _selectedPhotoList.Count; i++)
        {
            var itemToDelete = _selectedPhotoList[i];
            int pictureIndex = itemToDelete.index;

            // The file name is the picture name plus the item index; activePhotos drops only when
            // the file delete reports success.
            if (SharedUtils.Delete(UI_Window_JamCam.pictureName + _selectedPhotoList[i].index))
            {
                activePhotos--;
            }
            // The texture is cleared and the index recorded even when the file delete fails.
            itemToDelete.texturePhoto.mainTexture = null;
            deletedPhotos.Add(pictureIndex);
        }

        UI_Window_JamCam.DeletePhotos(deletedPhotos);

        DeselectAll();
        RepositionGrids();
        _selectedPhotoList.Clear();
        UpdateSelectedItemCount();

        // Closes after a real deletion; the cancel call below can also close the window when this
        // flag is set.
        if (closeOnDeleteOrCancel && deletedPhotos.Count > 0)
        {
            Close();
        }

        if (needsToDeselect)
        {
            BtnClicked_CancelDeletePhotos();
        }
    }

    public void BtnClicked_CancelDeletePhotos()
    {
        mode = AlbumMode.Default;

        _selectedPhotoList.Clear();
        DeselectAll();

        if (closeOnDeleteOrCancel)
        {
            Close();
        }
    }
    #endregion

    public GameObject groupDefault;
    public GameObject groupDelete;

    public AlbumMode mode;
    [SerializeField]
    private DeleteMode deleteMode;
}
