/*
 * A tab button in the web-view window. Setup stores the URLs and tint, then loads the icon from
 * buttonURL while the loading group is shown. Each MUpdate compares the current selection with the
 * previous frame and, on a change, raises or lowers the depth of each depthOrder widget. A click
 * requests selection only while the window is not loading.
 */
using System.Collections;
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_Btn_WebViewTab : ManagedBehaviour
{
	public GameObject groupLoading;
	public UITexture textureIcon;
    public UITexture textureBG;

    public UIWidget[] depthOrder;

    public string buttonURL { get; private set; } // Icon
    public string pageURL { get; private set; }
    public bool isMovie { get; private set; }
    public string movieURL { get; private set; }

    private bool _wasSelected = false;

    /// <summary>
    /// A tab is selected when the web-view window's selectedTab is this one. It reads false when no
    /// window exists.
    /// </summary>
    private bool _isSelected
    {
        get
        {
            if (UI_Window_WebView.instance == null)
            {
                return false;
            }
            return UI_Window_WebView.instance.selectedTab == this;
        }
    }

    public void Setup(string inButtonURL, string inPageURL, Color InColor, bool inIsMovie, string inMovieURL)
	{        
        textureBG.color = InColor;

        buttonURL = inButtonURL;
        pageURL = inPageURL;
        isMovie = inIsMovie;
        movieURL = inMovieURL;

		GCR.instance.StartCoroutine(SetupCoroutine());
    }

    IEnumerator SetupCoroutine()
    {
        Loading(true);

        yield return GCR.instance.StartCoroutine(SharedUtils.LoadURLTexture(buttonURL, textureIcon));

        Loading(false);
    }

	public override void MUpdate()
	{
        base.MUpdate();

        // Acts only on a selection change. Each selection adds 10 and each deselection subtracts
        // 10, so a widget at depth 5 goes to 15 and back to 5.
        if (_wasSelected != _isSelected)
        {
            for (int i = 0; i < depthOrder.Length; i++)
            {
                if (_isSelected)
                {
                    depthOrder[i].depth += 10;
                }
                else
                {
                    depthOrder[i].depth -= 10;
                }
            }

            _wasSelected = _isSelected;
        }
	}

    public void BtnClicked()
    {
        // Clicks during a page load keep the current tab, but the sound below still plays.
        if (!UI_Window_WebView.instance.isLoading)
		{
			UI_Window_WebView.instance.SetSelectedTab(this);
		}

        SharedUtils.PlaySound("1979");
    }

    public void ClearTexture()
    {
		textureIcon.mainTexture = null;
    }

    private void Loading(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoading, inValue);
    }
    
}
