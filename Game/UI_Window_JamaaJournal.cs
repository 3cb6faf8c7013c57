using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_Window_JamaaJournal : FENSANOR.NGUI.AJPWWindow
{
    [Serializable]
    public class PageInfo
    {
        public string pageName;
        public string pageNumber;
        public bool platformIOS;
        public bool platformAndroid;
        public string countryCode;
    }
    
	public static UI_Window_JamaaJournal instance { get; private set; }

	public UITexture textureNewspaper;
	public UIGrid gridTabs;
	public UI_Btn_JamaaJournalTab tabPrefab;
	public Color[] tabColors;

	string _mainURL;
	JamaaJournalDef _jamaaJournalDef;

	public GameObject groupLoading;

	public UI_Btn_JamaaJournalTab selectedTab {get; private set;}
	List<UI_Btn_JamaaJournalTab> _spawnedTabs = new List<UI_Btn_JamaaJournalTab>();

	public bool isLoading { get; private set; }
	public bool isMoviePlaying { get; private set; }

	string _journalTabsOpenedSaveKey = "JournalTabsOpened";
	string _todaysJournalSaveKey = "TodaysJournal";

	public List<PageInfo> pageInfos = new List<PageInfo>();

	public override void MOnEnable()
	{
		base.MOnEnable();
		instance = this;
	}

	public override void MOnDisable()
	{
		base.MOnDisable();
		Cleanup();
		instance = null;
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		instance = null;
	}

	protected override void OnOpen()
	{
		base.OnOpen();

		UI_HUD.instance.Loading(false);

		Cleanup();

		SetupNewsPage();
	}

	void Cleanup()
	{
		textureNewspaper.mainTexture = null;

		for (int i = 0; i < _spawnedTabs.Count; i++)
		{
			_spawnedTabs[i].ClearTexture();
		}

		_spawnedTabs.Clear();

		isMoviePlaying = false;

		SharedUtils.DestroyChildren(gridTabs.transform);

		selectedTab = null;

		CoreSharedUtils.ClearAssets(false, true);
	}

	public static JamaaJournalDef GetAvailableJamaaJournal()
	{
		JamaaJournalDef jamaaJournalDef = null;

		List<string> defIDs = JamaaJournalChartData.GetDefIDs();

		for (int i = 0; i < defIDs.Count; i++)
		{
			JamaaJournalDef jamaaJournalDef2 = JamaaJournalChartData.GetDefWithDefID(defIDs[i]);

			if (jamaaJournalDef2 == null)
			{
				continue;
			}

			if (jamaaJournalDef2.IsAvailable == true)
			{
				jamaaJournalDef = jamaaJournalDef2;

				break;
			}	
		}

		return jamaaJournalDef;
	}

	void SetupNewsPage()
	{
		isMoviePlaying = false;
		string url = string.Empty;

		_jamaaJournalDef = GetAvailableJamaaJournal();
			
		if (_jamaaJournalDef == null)
		{
			Close(true, false);
			return;
		}

		if (IsNewJournal)
		{
			CoreLocalSaveManager.instance.DeleteKey(_journalTabsOpenedSaveKey);
		}

		URLDef urlDef = URLChartData.GetDefWithDefID(_jamaaJournalDef.urlRef);

		if (urlDef == null)
		{
			Close(true, false);
			return;
		}

		switch (GlobalSettingsManager.instance.serverTier)
		{
		case ServerTier.PROD:
			url = urlDef.prod;
			break;
		case ServerTier.STAGE:
			url = urlDef.stage;
			break;
		default:
			url = urlDef.dev;
			break;
		}
		url = ServerSettings.Local(url);

		url = url + _jamaaJournalDef.folderName.ToLower() + "/";

		string currentLanguage = LocalizationChartData.GetCurrentLanguageAbbreviation() + "/";
		
		url = url + currentLanguage;
		
		_mainURL = GetURL(url, false);
		
		List<string> tabURLs = new List<string>();
		List<string> pageURLs = new List<string>();

		string currentRegion = PreciseLocale.GetRegion();
		
		bool hasIOS = false;
		bool hasAndroid = false;
		
#if UNITY_ANDROID
		hasAndroid = true;
#else
		hasIOS = true;
#endif

		pageInfos.Clear();

		//Parsing page names into PageInfo entries
		for (int i = 0; i < _jamaaJournalDef.pageList.Count; i++)
		{
			string pageName = _jamaaJournalDef.pageList[i];
			string[] split = pageName.Split('_');
				
			if (split.Length <= 0)
				continue;
				
			string pageNumber = string.Empty;
			string pageCountryCode = string.Empty;
			bool pageIsIOS = false;
			bool pageIsAndroid = false;
				
			PageInfo pageInfo = new PageInfo();
				
			if (split.Length > 0)
			{
				for (int j = 0; j < split.Length; j++)
				{
					string currentPage = split[j];
						
					if (j == 0) 	//Page number
					{
						pageNumber = currentPage;
					}
					else if (currentPage.CaseInsensitiveContains("ios")) //Platform
					{
						pageIsIOS = true;
					}
					else if (currentPage.CaseInsensitiveContains("android")) //Platform
					{
						pageIsAndroid = true;
					}
					else //2 letter region
					{			
						pageCountryCode = split[j];
					}
				}
			}
				
			pageInfo.pageName = pageName;
			pageInfo.pageNumber = pageNumber;
			pageInfo.platformIOS = pageIsIOS;
			pageInfo.platformAndroid = pageIsAndroid;
			pageInfo.countryCode = pageCountryCode;
				
			pageInfos.Add(pageInfo);
		}
			
		//We go through the pages and delete any invalid ones
		for (int i = pageInfos.Count - 1; i >= 0; i--)
		{
			PageInfo pageInfo = pageInfos[i];
			bool delete = false;
				
			if (!hasIOS)
			{
				if (pageInfo.platformIOS)
					delete = true;
			}
				
			if (!hasAndroid)
			{
				if (pageInfo.platformAndroid)
					delete = true;
			}
				
			//Code is valid, but we're of a different region, delete
			if (!string.IsNullOrEmpty(pageInfo.countryCode))
			{
				if (pageInfo.countryCode != currentRegion)
					delete = true;
			}
				
			for (int j = pageInfos.Count - 1; j >= 0; j--)
			{
				PageInfo pageInfo2 = pageInfos[j];
					
				if (pageInfo == pageInfo2)
				{
					continue;
				}
					
				if (pageInfo.pageNumber == pageInfo2.pageNumber)
				{
					//Looks like this page number has country code specific sub pages, delete the most generic of the two
					if (pageInfo.countryCode != pageInfo2.countryCode)
					{
						if (string.IsNullOrEmpty(pageInfo.countryCode) && !string.IsNullOrEmpty(pageInfo2.countryCode) && pageInfo2.countryCode == currentRegion)
						{
							delete = true;
						}
					}
						
					//Android-specific sub page, delete the generic one
					if (pageInfo.platformAndroid != pageInfo2.platformAndroid)
					{
						if (!pageInfo.platformAndroid && pageInfo2.platformAndroid && hasAndroid)
						{
							delete = true;
						}
					}
						
					//IOS-specific sub page, delete the generic one
					if (pageInfo.platformIOS != pageInfo2.platformIOS)
					{
						if (!pageInfo.platformIOS && pageInfo2.platformIOS && hasIOS)
						{
							delete = true;
						}
					}
				}
			}
				
			if (delete)
			{
				pageInfos.RemoveAt(i);
			}
		}
			
		for (int i = 0; i < pageInfos.Count; i++)
		{
			string tabURL = "tab_" + pageInfos[i].pageName;
			string pageURL = "pg_" + pageInfos[i].pageName;
			
			tabURL += ".png";
			pageURL += ".jpg";

			tabURLs.Add(tabURL);
			pageURLs.Add(pageURL);
		}

		string movieRef = _jamaaJournalDef.movieRef;
		string movieURL = string.Empty;
		int moviePageIndex = _jamaaJournalDef.moviePageIndex;

		if (BaseDef.isValidDefID(movieRef))
		{
			MovieDef movieDef = MovieChartData.GetDefWithDefID(movieRef);

			if (movieDef != null)
			{
				movieURL = movieDef.url;
			}
		}

		for(int i = 0; i < tabURLs.Count; i++)
		{
			GameObject tabGo = SharedUtils.Instance(tabPrefab.gameObject) as GameObject;

			UI_Btn_JamaaJournalTab tab = tabGo.GetComponent<UI_Btn_JamaaJournalTab>();
			Color color = tabColors[i];
			string inTabURL = GetURL(tabURLs[i], true);

			string inPageURL = GetURL(pageURLs[i], true);

			bool isMovie = i == moviePageIndex;

			string tabName = tabURLs[i].Replace(".png", string.Empty);

			tab.Setup(tabName, i, inTabURL, inPageURL, color, isMovie, movieURL);

			tabGo.transform.parent = gridTabs.transform;
			tabGo.transform.localPosition = CoreSharedUtils.Zero;
			tabGo.transform.localRotation = CoreSharedUtils.Identity;
			tabGo.transform.localScale = CoreSharedUtils.One;

			tabGo.SetLayerRecursively(gridTabs.gameObject.layer);

			_spawnedTabs.Add(tab);
		}

		gridTabs.Reposition();

		if (_spawnedTabs.Count > 0){
			SetSelectedTab(_spawnedTabs[0]);
		}
	}

	string GetURL(string inURL, bool inUseBaseURL)
	{
		string url = string.Empty;

		if(inUseBaseURL){
			url += _mainURL;
		}

		url += inURL;
		return url;
	}

	IEnumerator SetNewsPage(string inURL, bool inUseBaseURL, bool inIsVideo, string inVideoURL)
	{
		Loading(true);

		textureNewspaper.mainTexture = null;

		CoreSharedUtils.ClearAssets(false, true);

		string url = GetURL(inURL, inUseBaseURL);

		SharedUtils.SetActiveUI(textureNewspaper.gameObject, false);

		yield return null;

		yield return StartCoroutine(SharedUtils.LoadURLTexture(url, textureNewspaper));

		yield return null;

		SharedUtils.SetActiveUI(textureNewspaper.gameObject, true);

		BoxCollider boxCollider = textureNewspaper.GetComponent<BoxCollider>();

		if(boxCollider != null)
		{
			boxCollider.enabled = inIsVideo;
		}

		Loading(false);
	}

	public void SetSelectedTab(UI_Btn_JamaaJournalTab inSelectedTab)
	{
		if(selectedTab != inSelectedTab)
		{
			StartCoroutine(SetNewsPage(inSelectedTab.pageURL, false, inSelectedTab.isMovie, inSelectedTab.movieURL));

			selectedTab = inSelectedTab;
			SetTabNotNew(selectedTab);
		}
	}

	public void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
		isLoading = inValue;
	}

	public void BtnClicked_Newspaper()
	{
		if (selectedTab != null)
		{
			if (selectedTab.isMovie)
			{
				StartCoroutine(MoviePlayer.GlobalPlayMovie(selectedTab.movieURL));
			}
		}
	}

	bool IsNewJournal
	{
		get
		{
			string tempJournal = string.Empty;
			string oldJournal = CoreLocalSaveManager.instance.GetString(_todaysJournalSaveKey);

			if (_jamaaJournalDef != null)
			{
				tempJournal = _jamaaJournalDef.defID;
				CoreLocalSaveManager.instance.SetString(_todaysJournalSaveKey, tempJournal);;
			}

			bool isNew = tempJournal != oldJournal;

			return isNew;
		}
	}

	void SetTabNotNew(UI_Btn_JamaaJournalTab inTab)
	{
		string opened = CoreLocalSaveManager.instance.GetString(_journalTabsOpenedSaveKey);
		string[] openedJournalPages = opened.Split('|');

		bool isTabNew = true;

		if (inTab != null && openedJournalPages != null)
		{
			for (int i = 0; i < openedJournalPages.Length; i++)
			{
				if (openedJournalPages[i].Contains(inTab.tabName))
				{
					isTabNew = false;
				}
			}
		}

		if (inTab != null && isTabNew == true)
		{
			opened += inTab.tabName + "|";

			CoreLocalSaveManager.instance.SetString(_journalTabsOpenedSaveKey, opened);
			inTab.UpdateNewStatus();
		}
	}

	public bool GetTabNew(UI_Btn_JamaaJournalTab inTab)
	{
		string opened = CoreLocalSaveManager.instance.GetString(_journalTabsOpenedSaveKey);
		string[] openedJournalPages = opened.Split('|');

		bool isTabNew = true;

		if (inTab != null && openedJournalPages != null)
		{
			for (int i = 0; i < openedJournalPages.Length; i++)
			{
				if (openedJournalPages[i].Contains(inTab.tabName))
				{
					isTabNew = false;
				}
			}
		}

		return isTabNew;
	}

}
