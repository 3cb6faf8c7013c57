/*
 * Lists the available minigames in a page system and shows a loading group until the page system
 * reports it is built. GetMinigameList keeps the entries of a chart list whose minigame def and
 * level def exist and whose level is available. A reward badge follows the OnMiniGameRewardUpdate
 * message: it is subscribed on open, removed on close, and refreshed once at open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_Window_Games : FENSANOR.NGUI.AJPWWindow
{
    public UI_PageSystem.PageSystemInfo pageSystemInfo;
    public GameObject groupLoading;

    public GameObject groupRewardCount;
    public UILabel rewardCountLabel;

    //---------------------------------------------------------
    protected override void OnOpen()
    {
        base.OnOpen();

        StartCoroutine(BuildList());

        UI_HUD.instance.Loading(false);

        CoreMessageManager.AddListener("OnMiniGameRewardUpdate", UpdateMiniGameRewardAlert, string.Empty);
        // Called directly with null so the badge is set before any message arrives.
        UpdateMiniGameRewardAlert(null);
    }

    protected override void OnClose()
    {
        base.OnClose();

        CoreMessageManager.RemoveListener("OnMiniGameRewardUpdate", UpdateMiniGameRewardAlert, string.Empty);
    }

    //---------------------------------------------------------
    IEnumerator BuildList()
    {
        Loading(true);

        List<MiniGameDef> sortedMinigameList = GetMinigameList(ChartDataObject<ListDef, ListChartData>.GetDefWithDefID("26346"));

        UI_PageSystem.PageSystemInfo.CreatePageSystem<MiniGameDef>(pageSystemInfo, sortedMinigameList);

        // Checks once per frame until the page system has a clone and is initialized.
        while (pageSystemInfo.pageSystemCloned == null || pageSystemInfo.initialized == false)
        {
            yield return null;
        }

        Loading(false);
    }

    //--------------------------------------------------------------
    void UpdateMiniGameRewardAlert(Message inMessage)
    {
        // The badge shows only "!" when at least one reward is uncollected, not the count. Without
        // an AchievementManager it stays hidden.
        groupRewardCount.SetActive(false);

        if (SingletonManagerBase<AchievementManager>.instance)
        {
            int count = SingletonManagerBase<AchievementManager>.instance.UncollectedMiniGameRewards;

            if (count > 0)
            {
                groupRewardCount.SetActive(true);
                rewardCountLabel.text = "!";
            }
        }
    }

    //---------------------------------------------------------
    List<MiniGameDef> GetMinigameList(ListDef inListDef)
    {
        // Keeps the list's order: for refs [A, B, C] where B's level is unavailable, the result is
        // [A, C]. Refs with no minigame def or no level def are skipped as well.
        List<MiniGameDef> meetsReqList = new List<MiniGameDef>();

        for (int i = 0; i < inListDef.refs.Count; i++)
        {
            MiniGameDef miniGameDef = ChartDataObject<MiniGameDef, MiniGameChartData>.GetDefWithDefID(inListDef.refs[i]);
            if (miniGameDef == null)
            {
                continue;
            }

            LevelDef miniGameLevel = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(miniGameDef.levelRef);
            if (miniGameLevel == null || !miniGameLevel.IsAvailable)
            {
                continue;
            }

            meetsReqList.Add(ChartDataObject<MiniGameDef, MiniGameChartData>.GetDefWithDefID(inListDef.refs[i]));
        }

        return meetsReqList;
    }

    //---------------------------------------------------------
    public void BtnClickedPVPTab()
    {
        // This window is closed and the HUD loading state is turned on before the PVP window
        // opens.
        AJPWWindowManager.CloseWindow("UI_Window_Games");
        UI_HUD.instance.Loading(true);
        AJPWWindowManager.OpenWindow<UI_Window_PVPGames>("UI_Window_PVPGames");
    }

    public void BtnClicked_MiniGameRewards()
    {
        UI_Window_MiniGameRewards.OpenWindow();
    }

    //---------------------------------------------------------
    void Loading(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoading, inValue);
    }
}
