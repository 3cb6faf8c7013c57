/*
 * Lists players with open epic dens, plus one fixed party button. Names come from the server
 * through a one-shot message listener. They are cached in static fields shared by all instances,
 * so reopening within 600 seconds rebuilds the grid from the cache without a new request. The
 * party button uses the first entry of a chart list chosen in the inspector.
 */
using FENSANOR.NGUI;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_Popup_EpicDens : AJPWWindow
{
  private const float SecondsBetweenRequests = 600f;
  [RootSelector("AJHQ Epic Den List", "ListChartData", false, true)]
  public string AJHQEpicDenList;
  private static string[] _cachedPlayerNames;
  private static float _lastRequestTime = float.MinValue;
  public UI_Btn_EpicDenSelection btnEpicDenSelection;
  public UIGrid grid;
  public UIScrollView scrollView;
  public UILabel AJHQBtnLabel;
  public GameObject waitGroup;
  private PartyDef _ajhqEpicDenParty;

  protected override void OnOpen()
  {
    base.OnOpen();
    // Refetch when nothing is cached or the cache is older than SecondsBetweenRequests. The
    // initial float.MinValue also makes the time check pass.
    if (UI_Popup_EpicDens._cachedPlayerNames == null || Time.time > UI_Popup_EpicDens._lastRequestTime + SecondsBetweenRequests)
    {
      Action<EpicDenListMessage> onEpicDenList = null;
      // The handler is declared before it is assigned so the lambda can refer to itself and
      // unsubscribe on the first reply.
      onEpicDenList = inMsg =>
      {
        CoreMessageManager.RemoveListener<EpicDenListMessage>("Network.dh", onEpicDenList, string.Empty);
        UI_Popup_EpicDens._cachedPlayerNames = inMsg.UserNames;
        UI_Popup_EpicDens._lastRequestTime = Time.time;
        this.SetPlayerNames(inMsg.UserNames);
        SharedUtils.SetActiveUI(this.waitGroup, false);
      };
      SharedUtils.SetActiveUI(this.waitGroup, true);
      CoreMessageManager.AddListener<EpicDenListMessage>("Network.dh", onEpicDenList, string.Empty);
      DenXtHandler.RequestEpicDenList();
    }
    else
    {
      SharedUtils.SetActiveUI(this.waitGroup, false);
      this.SetPlayerNames(UI_Popup_EpicDens._cachedPlayerNames);
    }
    List<string> listWithDefId = ListChartData.GetListWithDefID(this.AJHQEpicDenList);
    if (listWithDefId.Count == 0)
      return;
    // Only the first list entry is used. With an empty list, the field keeps its previous value
    // (null on the first open), and BtnClicked_AJHQEpicDen then does nothing.
    this._ajhqEpicDenParty = ChartDataObject<PartyDef, PartyChartData>.GetDefWithDefID(listWithDefId[0], true);
    this.AJHQBtnLabel.text = ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID(this._ajhqEpicDenParty.localizedName, true).localizedString;
  }

  private void SetPlayerNames(string[] playerNames)
  {
    // Walks the children backwards and removes only selection buttons. Detaching each one from the
    // grid first matters because Destroy is deferred to the end of the frame, and Reposition would
    // otherwise still lay it out.
    for (int childIndex = this.grid.transform.childCount - 1; childIndex >= 0; --childIndex)
    {
      Transform child = this.grid.transform.GetChild(childIndex);
      if (child.GetComponent<UI_Btn_EpicDenSelection>() == null)
        continue;
      child.parent = null;
      UnityEngine.Object.Destroy(child.gameObject);
    }
    // Each name gets a fresh copy of the button template, reset to an identity local transform
    // under the grid.
    for (int index = 0; index < playerNames.Length; ++index)
    {
      UI_Btn_EpicDenSelection denSelection = (UI_Btn_EpicDenSelection) SharedUtils.Instance(this.btnEpicDenSelection);
      denSelection.transform.parent = this.grid.transform;
      denSelection.transform.localPosition = Vector3.zero;
      denSelection.transform.localRotation = Quaternion.identity;
      denSelection.transform.localScale = Vector3.one;
      denSelection.Setup(playerNames[index]);
    }
    this.grid.Reposition();
    this.scrollView.ResetPosition();
  }

  public void BtnClicked_Close()
  {
    this.Close(true, true);
  }

  public void BtnClicked_AJHQEpicDen()
  {
    if (this._ajhqEpicDenParty == null)
      return;
    SingletonManagerBase<RoomManager>.instance.LoadPartyLevel(this._ajhqEpicDenParty.defID, false);
  }
}
