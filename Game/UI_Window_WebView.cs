using FENSANOR.NGUI;
using UnityEngine;

/// <summary>
/// The window that shows web pages in tabs (UI_Btn_WebViewTab). The selected tab's page is opened
/// through the platform (Application.OpenURL); a movie tab's movie the same way. While a page is
/// being opened, isLoading holds the tabs still.
/// </summary>
public class UI_Window_WebView : SingletonUIWindow<UI_Window_WebView>
{
	public UI_Btn_WebViewTab selectedTab { get; private set; }
	public bool isLoading { get; private set; }

	/// <summary>
	/// The address last opened.
	/// </summary>
	public string currentURL { get; private set; }

	public void SetSelectedTab(UI_Btn_WebViewTab inTab)
	{
		if (isLoading || inTab == null)
		{
			return;
		}

		selectedTab = inTab;
		string url = inTab.isMovie ? inTab.movieURL : inTab.pageURL;
		if (!string.IsNullOrEmpty(url))
		{
			isLoading = true;
			currentURL = url;
			Application.OpenURL(url);
			isLoading = false;
		}
	}

	protected override void OnClose()
	{
		base.OnClose();
		selectedTab = null;
	}
}
