using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/* using declarations */
using FENSANOR.NGUI;
/* member declarations */

public struct ZendeskArticle
{
	public string		title;
	public string		body;

	public ZendeskArticle(string title, string body)
	{
		this.title		= title;
		this.body		= body;
	}
}

public class UI_Window_ZendeskHelp : AJPWWindow
{
	public static UI_Window_ZendeskHelp		instance;

	// Right side stuffs
	public UITable			articleButtonParent;
	public UIScrollView		scrollViewArticles;
	public UIScrollView		scrollViewArticle;
	public UI_Btn_ZendeskArticle		prefabArticleButton;

	private bool					_articleShown;
	public UIWidget widgetArticle;
	public GameObject				groupArticles;
	public UIWidget widgetBackground;
	public UILabel					labelArticle;
	public UI_UserInput			inputSearch;
	private List<UI_Btn_ZendeskArticle>		_articleList				= new List<UI_Btn_ZendeskArticle>();
	// Loading
	public GameObject				groupLoading;
	public GameObject				groupNoArticles;
	public GameObject				groupArticlesFound;

	// misc
	private string					_name;
	private string					_subject;

#region UI_Window_ZendeskHelp

	/// <summary>
	/// Turns off any loading spinner left by the window that opened this one, and closes the help
	/// and contact windows so only this one is shown.
	/// </summary>
	protected override void OnOpen()
	{
		base.OnOpen();

		// Lazy check
		// These checks are in case they come from HUD > Help menu not Level select
		if(UI_Window_Help.instance != null)	// If we came from Coppa, we won't have a help window
		{
			UI_Window_Help.instance.Loading(false);	// Make sure the loading for the HELP window is off
		}
		// UI_HUD.instance is used without a null check, unlike UI_Window_Help.instance above.
		UI_HUD.instance.Loading(false);
		AJPWWindowManager.CloseWindow("UI_Window_Help", true);
		AJPWWindowManager.CloseWindow("UI_Window_ZendeskHelp_Contact", true);

		// The article panel starts hidden and only fades in after ExpandForArticle(true) finishes.
		widgetArticle.alpha = 0f;
	}



	/// <summary>
	/// OnEnable
	/// </summary>
	public override void OnEnable()
	{
		base.OnEnable();

		instance = this;
	}

	/// <summary>
	/// OnDisable
	/// </summary>
	public override void OnDisable()
	{
		base.OnDisable();

		instance = null;
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();

		instance = null;
	}

	public void ExpandForArticle(bool inValue)
	{
		// Returns early if already in the requested state, so the tweens are never restarted for
		// the same target.
		if(inValue && _articleShown ||
			!inValue && !_articleShown)
		{
			return;
		}

		float total_time		= 0.35f;
		// Background stuffs
		int target_backgroundWidth;
		// Groups
		float target_articlesGroupX = 0;

		if(inValue)
		{
			// On expand, the background widens from 800 to 1637 and the article list slides to x =
			// -450; on collapse they go back to 800 and 0.
			target_articlesGroupX	= -450;
			target_backgroundWidth	= 1637;
		}
		else
		{
			target_backgroundWidth	= 800;
		}

		Ease ease = Ease.InOutCubic;

        // On expand, the article fades in only after the background tween completes; on collapse
        // it is hidden at once before shrinking.
        if (inValue)
        {
            // Background
            DOTween.To(() => widgetBackground.width, x => widgetBackground.width = x, target_backgroundWidth, total_time).SetEase(ease).OnComplete(() => { FadeArticle(false); });
        }
        else
        {
            FadeArticle(true);
            DOTween.To(() => widgetBackground.width, x => widgetBackground.width = x, target_backgroundWidth, total_time).SetEase(ease);
        }

        // Articles groups
        groupArticles.transform.DOLocalMoveX(target_articlesGroupX, total_time).SetEase(ease);

        // Finally set expanded bool
		_articleShown = inValue;
	}

	private void FadeArticle(bool inValue)
	{
		float target = 1f;
		float time = 0.3f;

		// true means hide the article instantly (alpha 0 at time 0); false means fade it in over
		// 0.3 s.
		if(inValue)
		{
			target		= 0f;
			time		= 0f;
		}
		else
		{
			target		= 1f;
		}
			
		widgetArticle.DOFade(target, time);
	}

	/// <summary>
	/// Spawns the articles.
	/// </summary>
	public void SpawnArticles(List<ZendeskArticle> articles)
	{
		// Reset the scroll
		scrollViewArticles.ResetPosition();

		// The list and the child buttons are cleared together, so _articleList only ever holds
		// buttons that still exist.
		_articleList.Clear();
		// DESTROY!!!
		SharedUtils.DestroyChildren(articleButtonParent.transform);

		// Toggle the noArticles message
		SharedUtils.SetActiveUI(groupNoArticles, articles.Count == 0);
		SharedUtils.SetActiveUI(groupArticlesFound, articles.Count > 0);

		// With no articles, only the "none found" group is shown and no delayed scroll reset is
		// scheduled.
		if(articles.Count == 0)
		{
			return;
		}

		for(int i = 0; i < articles.Count; i++)
		{
			UI_Btn_ZendeskArticle button = SharedUtils.Instance(prefabArticleButton) as UI_Btn_ZendeskArticle;
			button.transform.parent			= articleButtonParent.transform;
			button.transform.localPosition	= CoreSharedUtils.Zero;
			button.transform.localRotation	= CoreSharedUtils.Identity;
			button.transform.localScale		= CoreSharedUtils.One;

			_articleList.Add(button);

			// Send the text to the button
			button.Setup(articles[i], this);
		}

		// Delay the reset so NGUI can finish laying out the buttons
		Invoke("ResetScroll_Articles", 0.2f);
	}

	private void ResetScroll_Articles()
	{
		// Reposition first
		articleButtonParent.Reposition();

		// Call this to reset the scroll
		scrollViewArticles.ResetPosition();

		// Toggle groupArticles off and back on to perform a hard reset -- this reformats the scroll pane
		SharedUtils.SetActiveUI(articleButtonParent.gameObject, false);
		SharedUtils.SetActiveUI(articleButtonParent.gameObject, true);
		
	}

	public void SetTicketInformation(string name, string subject)
	{
		_name		= name;
		_subject	= subject;

		// The subject also becomes the starting search text.
		inputSearch.Text	= subject;

		// Stop loading
		Loading(false);
	}

	public override void MOnEnable()
	{
		base.MOnEnable();
	}

	public override void MOnDisable()
	{
		base.MOnDisable();

		SharedUtils.DestroyChildren(articleButtonParent.transform);
	}

	#endregion

#region Actions

	public void BtnClicked_Read(string articleText)
	{
	}

	public void BtnClicked_GetInTouch()
	{
		UI_Window_ZendeskHelp_Contact.Open(_name, _subject, true);
		Close();
	}

	public void BtnClicked_Back()
	{
		// Open up the old the old window
		GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_Help", (AJPWWindow window) =>
		{
		}));

		// Close out this window
		Close();
	}

	/// <summary>
	/// Sets the focused article.
	/// </summary>
	public void SetFocusedArticle(UI_Btn_ZendeskArticle inArticleButton, ZendeskArticle inArticle)
	{
		labelArticle.text = inArticle.body;

		// Since we are a new article, scroll articles back up to the top
		scrollViewArticle.ResetPosition();

		// Expand if we need to
		ExpandForArticle(true);

		// Toggle off articles that are not the one that was pressed
		for(int i = 0; i < _articleList.Count; i++)
		{
			_articleList[i].ToggleSelected(_articleList[i] == inArticleButton);
		}
	}

	/// <summary>
	/// Searchs for articles.
	/// </summary>
	public void SearchForArticles()
	{
		// Not ideal, but this actually doesn't work without this.
		ExpandForArticle(false);

		// Search for articles
		GetArticlesFromZendesk();
	}

	/// <summary>
	/// Gets the articles from zendesk.
	/// </summary>
	private void GetArticlesFromZendesk()
	{
		// The trimmed subject is kept, so later uses see the trimmed value.
		if(_subject != null)
		{
			_subject = _subject.Trim();
		}

		// See if we already have a subject; if we do, then just send it
		// NOTE: We do this check because we could come from Coppa which doesn't have org information
		if(_subject != null && _subject.Length > 0)
		{
			// While loading is visible, a new query is not sent, so repeated taps send only one
			// request.
			if(!groupLoading.activeSelf)
			{
				string name = "Unknown";
				if(UserInfo.Me.User != null)
				{
					name = UserInfo.Me.UserName;
				}

				Loading(true);
				// The query uses the current search box text, not _subject; _subject only decides
				// whether a query is sent at all.
				ZenDeskHelper.SendZendeskHelpQuery(inputSearch.Text, name);
			}

			return;
		}
	}

#endregion

#region UI Management

	private void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
	}

#endregion
}
