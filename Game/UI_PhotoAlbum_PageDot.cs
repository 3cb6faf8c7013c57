/*
 * A page indicator dot with a selected state. When it is clicked while not selected, it asks its
 * album to go to its page, and Setup must supply the album and page number first.
 */
using UnityEngine;
[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_PhotoAlbum_PageDot : ManagedBehaviour
{
    public GameObject groupSelected;

    private UI_Journeybook_PhotoAlbum _album;

    private int pageNumber;
    public void SetSelected(bool inBool)
    {
        SharedUtils.SetActiveUI(groupSelected, inBool);
    }
    public void OnClick()
    {
        if(!groupSelected.activeSelf)
        _album.GoToPage(pageNumber);
    }

    public void Setup(UI_Journeybook_PhotoAlbum inAlbum, int inPageNumber)
    {
        _album = inAlbum;
        pageNumber = inPageNumber;
    }
}
