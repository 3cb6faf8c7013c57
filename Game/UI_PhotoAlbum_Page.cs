/*
 * Stores the page number of one photo album page.
 */
using UnityEngine;
using Random = System.Random;
[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_PhotoAlbum_Page : ManagedBehaviour
{
    public int pageNumber;
}
