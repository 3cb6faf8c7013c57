/*
 * Table-of-contents entry holding a page number, -1 by default; OnClick does nothing.
 */
using UnityEngine;

public class EBookTableOfContents : EBookObject
{
    public int goToPage = -1;

    public void OnClick()
    {
    }
}
