/*
 * Journal window that creates one page per prefab under groupPages, adds a tab for each, and
 * slides between pages. After each turn, further turns are blocked for half a second by a
 * coroutine on GCR. The tutorial popup opens on every visit until the user confirms it, which sets
 * user var bit 9.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Window_Journeybook : AJPWWindow
{
	public GameObject groupPages;
	public UIGrid groupTabs;
	public AJPWWindow tutorialWindow;
	public List<UI_JourneybookPage> PagePrefabs;
	public UI_Btn_JourneybookPageTab TabPrefab;

	private List<UI_JourneybookPage> _pages;
	private int _curPageIndex;
	private bool _canTurnPage = true;

	protected override void OnOpen()
	{
		base.OnOpen();

		UI_HUD.instance.TweenOut();

		_pages = new List<UI_JourneybookPage>();

		// Each page is parented, given zero position and unit scale, and set up with this window.
		// Its tab receives the page cast to a region page, which is null for other page types.
		for (int i = 0; i < PagePrefabs.Count; ++i)
		{
			UI_JourneybookPage page = Instantiate(PagePrefabs[i]);

			page.transform.parent = groupPages.transform;
			page.transform.localPosition = Vector3.zero;
			page.transform.localScale = Vector3.one;

			page.Setup(this);
			_pages.Add(page);

			CreateTab(page as UI_JourneybookRegionPage);
		}

		// With no prefabs, nothing is shown and _curPageIndex stays 0.
		if (_pages.Count != 0)
		{
			_pages[0].ShowPageNow();
			_curPageIndex = 0;
		}

		if (!UserInfo.Me.GetUserVarBit("20515", 9))
		{
			OpenTutorialWindow();
		}
	}

	public void OpenTutorialWindow()
	{
		tutorialWindow.Open(false);
	}

	protected override void OnClose()
	{
		// The HUD is tweened back only when the JamCam window is not open, because JamCam keeps
		// the HUD hidden.
		if (!AJPWWindowManager.GetWindow("UI_Window_JamCam").IsOpen)
		{
			UI_HUD.instance.TweenIn();
		}

		base.OnClose();
	}

	public void GoToPage(UI_JourneybookPage page)
	{
		int newPageIndex = _pages.IndexOf(page);
		// Selecting the current page does nothing. Moving to a higher index, for example from 0 to
		// 2, slides the current page left and brings the new one in from the right.
		if (_canTurnPage && newPageIndex != _curPageIndex)
		{
			// Going "up" the page list
			if (newPageIndex > _curPageIndex)
			{
				_pages[_curPageIndex].HideToLeft();
				_pages[newPageIndex].ShowFromRight();
			}
			// Going "down" the page list
			else
			{
				_pages[_curPageIndex].HideToRight();
				_pages[newPageIndex].ShowFromLeft();
			}

			_curPageIndex = newPageIndex;

			GCR.instance.StartCoroutine(WaitAndEnablePageTurn());
		}
	}

	public void BtnClicked_NextPage()
	{
		if (_canTurnPage)
		{
			_pages[_curPageIndex].HideToLeft();
			++_curPageIndex;

			// Wraps around, so Next from the last page goes to page 0. Previous from page 0 goes
			// to the last page.
			if (_curPageIndex > _pages.Count - 1)
			{
				_curPageIndex = 0;
			}

			_pages[_curPageIndex].ShowFromRight();

			GCR.instance.StartCoroutine(WaitAndEnablePageTurn());
		}
	}

	public void BtnClicked_PreviousPage()
	{
		if (_canTurnPage)
		{
			_pages[_curPageIndex].HideToRight();
			--_curPageIndex;

			if (_curPageIndex < 0)
			{
				_curPageIndex = _pages.Count - 1;
			}

			_pages[_curPageIndex].ShowFromLeft();

			GCR.instance.StartCoroutine(WaitAndEnablePageTurn());
		}
	}

	public void BtnClicked_TutorialOK()
	{
		UserInfo.Me.SetUserVar("20515", 9, true, false);
		tutorialWindow.Close();
	}

	public void BtnClickd_PhotoAlbum()
	{
		AJPWWindowManager.OpenWindow<UI_Window_PhotoAlbum>("UI_Window_PhotoAlbum", null);
		Close();
	}

	private IEnumerator WaitAndEnablePageTurn()
	{
		_canTurnPage = false;
		yield return new WaitForSeconds(0.5f);
		_canTurnPage = true;
	}

	private void CreateTab(UI_JourneybookRegionPage page)
	{
		UI_Btn_JourneybookPageTab playTab = Instantiate(TabPrefab);

		playTab.transform.parent = groupTabs.transform;
		playTab.transform.localPosition = Vector3.zero;
		playTab.transform.localScale = Vector3.one;

		playTab.Setup(this, page);
		groupTabs.Reposition();
	}
}
