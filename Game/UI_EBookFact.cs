/*
 * Shows a fact popup with a picture and an optional title and description. Open activates the
 * whole group and fills it in a coroutine that shows a loading group until the end of that frame.
 * Close hides everything and clears the picture.
 */
using UnityEngine;
using System.Collections;

public class UI_EBookFact : MonoBehaviour
{
    public bool isOpen { get; private set; }

    public GameObject groupAll = null;
    public GameObject groupLoading = null;
    public GameObject groupFact = null;
    public GameObject groupTitle = null;
    public UITexture picture = null;
    public UILabel title = null;
    public UILabel description = null;

    public void Open(Texture inTexture, string inTitle, string inDescription)
    {
        SharedUtils.SetActiveUI(this.groupAll, true);

        StartCoroutine(Setup(inTexture, inTitle, inDescription));

        // Becomes true right away, before the Setup coroutine has hidden the loading group.
        this.isOpen = true;
    }

    private IEnumerator Setup(Texture inTexture, string inTitle, string inDescription)
    {
        this.Loading(true);

        // An empty string hides its group and leaves that label's old text in place. Null input
        // throws here.
        bool descriptionActive = (inDescription.Length > 0) ? true : false;
        bool titleActive = (inTitle.Length > 0) ? true : false;

        SharedUtils.SetActiveUI(this.groupTitle, titleActive);
        SharedUtils.SetActiveUI(this.groupFact, descriptionActive);

        this.picture.mainTexture = inTexture;

        if (titleActive)
        {
            this.title.text = inTitle;
        }

        if (descriptionActive)
        {
            this.description.text = inDescription;
        }

        // Keeps the loading group visible until the end of the frame.
        yield return new WaitForEndOfFrame();

        this.Loading(false);
    }

    public void Close()
    {
        SharedUtils.SetActiveUI(this.groupAll, false);
        this.picture.mainTexture = null;

        this.isOpen = false;
    }

    void Loading(bool inLoading)
    {
        SharedUtils.SetActiveUI(this.groupLoading, inLoading);
    }
}
