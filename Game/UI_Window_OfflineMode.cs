/*
 * Shows an offline menu that lists mini-games or facts from chart data in a scrolling grid.
 * Separately, a repeating web request checks for internet access so the player can reconnect.
 * Buttons only set _desiredMenu. MUpdate notices when it differs from _currentMenu, rebuilds the
 * grid and label once, and toggles the matching group. OnOpen starts the ping coroutine on GCR and
 * OnClose stops it, and the result drives the reconnect button and BtnClicked_Reconnect.
 */
using FENSANOR.NGUI;
using System.Collections;
using UnityEngine;

public class UI_Window_OfflineMode : AJPWWindow 
{
    public GameObject groupGames;
    public GameObject groupVideos;
    public GameObject groupFacts;

    public Texture textureMiniGame = null;
    public Texture textureFact = null;

    public enum OfflineModeMenu
    {
        None,
        Games,
        Videos,
        Facts
    }
    /// <summary>
    /// This is set on enable and cleared on disable or destroy, so it is null whenever the window
    /// is inactive.
    /// </summary>
    private static UI_Window_OfflineMode _instance = null;
    public static UI_Window_OfflineMode instance
    {
        get { return _instance; }
    }
    /// <summary>
    /// _currentMenu starts at its default value, None, so the first MUpdate differs from Games and
    /// builds the games list.
    /// </summary>
    private OfflineModeMenu _desiredMenu = OfflineModeMenu.Games;
    private OfflineModeMenu _currentMenu;

    public UIButton buttonReconnect = null;

    public UILabel labelCurrentMenu = null;

    public UIGrid grid = null;
    public UIScrollView scroll = null;
    public UI_Btn_OfflineModeItem offlineModeButtonPrefab;

    [RootSelector("Def Games", "LocalizationChartData")]
    public string sGames;

    [RootSelector("Def Video", "LocalizationChartData")]
    public string sVideos;

    [RootSelector("Def Facts", "LocalizationChartData")]
    public string sFacts;

    float _internetPingTimer = 0.0f;
    float _internetPingTime = 3.0f;

    Coroutine _pingRoutine;

    public override void MOnEnable()
    {
        base.MOnEnable();
        _instance = this;
    }
    public override void MOnDisable()
    {
        base.MOnDisable();
        _instance = null;
    }
    public override void MOnDestroy()
    {
        base.MOnDestroy();
        _instance = null;
    }

	bool _internetEnabled = false;
    public override void MUpdate()
    {
		base.MUpdate();

        SharedUtils.SetActiveUI(groupGames, _currentMenu == OfflineModeMenu.Games);
        SharedUtils.SetActiveUI(groupVideos, _currentMenu == OfflineModeMenu.Videos);
        SharedUtils.SetActiveUI(groupFacts, _currentMenu == OfflineModeMenu.Facts);
		
		// The ping coroutine writes this flag, so the reconnect button can lag the real connection
		// by up to the ping interval plus request time.
		buttonReconnect.enabled = (_internetEnabled);

        if (_currentMenu != _desiredMenu)
        {
            // The grid is cleared and refilled only when the menu changes. Videos has no case, so
            // choosing it clears the grid and leaves the label unchanged.
            scroll.ResetPosition();
            ClearGrid();
            switch(_desiredMenu)
            {
                case OfflineModeMenu.Facts:
                    labelCurrentMenu.text = LocalizationChartData.GetString( sFacts );
                    for(int i=0; i<FactsChartData.instance.defList.Count; i++)
                    {
                        FactsDef currDef = FactsChartData.instance.defList[i];
                        // Each button is parented to the grid with unit scale and given its def
                        // and the menu type, which decides how it is shown.
                        UI_Btn_OfflineModeItem spawnedButton = SharedUtils.Instance(offlineModeButtonPrefab) as UI_Btn_OfflineModeItem;
                        spawnedButton.transform.parent = grid.transform;
                        spawnedButton.transform.localScale = CoreSharedUtils.One;
                        spawnedButton.Setup(currDef, _desiredMenu);
                    }
                    break;
                case OfflineModeMenu.Games:
                    labelCurrentMenu.text = LocalizationChartData.GetString( sGames);
                    for (int i = 0; i < MiniGameChartData.instance.defList.Count; i++)
                    {
                        MiniGameDef currDef = MiniGameChartData.instance.defList[i];
                        UI_Btn_OfflineModeItem spawnedButton = SharedUtils.Instance(offlineModeButtonPrefab) as UI_Btn_OfflineModeItem;
                        spawnedButton.transform.parent = grid.transform;
                        spawnedButton.transform.localScale = CoreSharedUtils.One;
                        spawnedButton.Setup(currDef, _desiredMenu);
                    }
                    break;
            }
            // This asks the grid to lay out the new children, and the scroll view is reset again
            // afterwards.
            grid.repositionNow = true;
            scroll.ResetPosition();
            _currentMenu = _desiredMenu;
        }
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        Invoke("ResetScrollView", 0.1f);
        // Any earlier ping loop is stopped first, so reopening never leaves two loops running on
        // the shared runner.
        if (_pingRoutine != null)
        {
            GCR.instance.StopCoroutine(_pingRoutine);
        }
        _pingRoutine = GCR.instance.StartCoroutine(PingInternetForever());
    }
    protected override void OnClose()
    {
        base.OnClose();
        if (_pingRoutine != null)
        {
            GCR.instance.StopCoroutine(_pingRoutine);
            _pingRoutine = null;
        }
    }
    /// <summary>
    /// The loop requests a public page, counts an empty error as online, then waits
    /// _internetPingTime (3 s) before repeating. It runs on GCR, so only OnClose stops it.
    /// </summary>
    IEnumerator PingInternetForever()
    {
        while (true)
        {
            WWW ping = new WWW("http://google.com");
            yield return ping;
            _internetEnabled = string.IsNullOrEmpty(ping.error);

            yield return new WaitForSeconds(_internetPingTime);
        }
    }
    void ClearGrid()
    {
        // Destroy is deferred to the end of the frame, so childCount stays the same during the
        // loop and every child is visited.
        for(int i=0; i<grid.transform.childCount; i++)
        {
            var child = grid.transform.GetChild(i);
            Destroy(child.gameObject);
		}
    }
    public void BtnClicked_Games()
    {
        _desiredMenu = OfflineModeMenu.Games;
    }
    public void BtnClicked_Videos()
    {
        _desiredMenu = OfflineModeMenu.Videos;
    }
    public void BtnClicked_Facts()
    {
        _desiredMenu = OfflineModeMenu.Facts;
    }
    public void BtnClicked_Reconnect()
    {
        // The avatar creation window opens only when the last ping succeeded. The offline window
        // closes either way.
        if (_internetEnabled)
        {
            AJPWWindowManager.OpenWindow<UI_Window_AvatarCreate>("UI_Window_AvatarCreate", null);
        }
        Close(true, false);
    }
    public void BtnClicked_ConnectToFakeServer()
    {
        AJPWWindowManager.OpenWindow<UI_Window_AvatarCreate>("UI_Window_AvatarCreate", null);
        Close(true, false);
    }

    /// <summary>
    /// This is called by name 0.1 s after OnOpen through Invoke, so renaming it breaks that call
    /// silently.
    /// </summary>
    void ResetScrollView()
    {
        scroll.ResetPosition();
    }
}
