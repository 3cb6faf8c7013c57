/*
 * Shows an incoming minigame invite from another player and sends at most one accept or decline
 * reply. Open queues the popup and calls Setup once it opens. Setup subscribes to messages that
 * close the popup, downloads the game's splash image and fills in the labels. A listener added at
 * wake and removed on destroy handles cancellation even before setup. The popup declines
 * automatically if loading starts while it is active.
 */
using FENSANOR.NGUI;
using System;
using System.Collections;
using UnityEngine;

public class UI_Popup_GameInvite : UIPopup
{
  [RootSelector("Localization", "LocalizationChartData", false, true)]
  public string localizationDefID;
  public UILabel labelNotification;
  public UILabel labelGameName;
  public UITexture imageSplash;
  public GameObject groupLoading;
  public bool isSetup;
  private MiniGameDef _miniGameDef;
  private bool _messageSent;

  public void Setup(string inGameDefId, string inUserName)
  {
    // These subscriptions are removed again in OnClose and in OnPvpStartOrCancel.
    CoreMessageManager.AddListener("Nework.mpic", new Action<Message>(this.OnPvpStartOrCancel), string.Empty);
    CoreMessageManager.AddListener("Network.ms", new Action<Message>(this.OnPvpStartOrCancel), string.Empty);
    this._messageSent = false;
    this._miniGameDef = ChartDataObject<MiniGameDef, MiniGameChartData>.GetDefWithDefID(inGameDefId, true);
    GCR.instance.StartCoroutine(this.SetTexture());
    string str = string.Format(LocalizationChartData.GetString(this.localizationDefID), inUserName);
    this.labelNotification.text = str;
    this.labelGameName.text = LocalizationChartData.GetString(this._miniGameDef.localizedNameID);
    this.isSetup = true;
  }

  public override void MAwake()
  {
    base.MAwake();
    CoreMessageManager.AddListener("Nework.mpic", new Action<Message>(this.OnInviteCancel), string.Empty);
  }

  public override void MOnDestroy()
  {
    base.MOnDestroy();
    CoreMessageManager.RemoveListener("Nework.mpic", new Action<Message>(this.OnInviteCancel), string.Empty);
  }

  public override void MOnDisable()
  {
    base.MOnDisable();
    // Releases the splash texture reference whenever the popup is disabled.
    this.imageSplash.mainTexture = null;
  }

  public override void MUpdate()
  {
    base.MUpdate();
    // Checked every frame: once loading starts, the invite is declined. _messageSent keeps later
    // frames from sending another reply.
    if (!CoreLoadingManager.IsLoading)
      return;
    this.BtnCliked_Decline();
  }

  protected override void OnClose()
  {
    base.OnClose();
    this.isSetup = false;
    CoreMessageManager.RemoveListener("Nework.mpic", new Action<Message>(this.OnPvpStartOrCancel), string.Empty);
    CoreMessageManager.RemoveListener("Network.ms", new Action<Message>(this.OnPvpStartOrCancel), string.Empty);
  }

  public IEnumerator SetTexture()
  {
    this.Loading(true);
    if (this._miniGameDef == null)
      yield break;
    ImageDef imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(this._miniGameDef.imageRef, true);
    if (imageDef == null)
      yield break;
    // Waits for the download so the loading group is hidden only once the image is in place.
    yield return GCR.instance.StartCoroutine(SharedUtils.DownloadIconUsingImageDef(imageDef, this.imageSplash, SharedUtils.EImageQuality.DeviceLow, null, false, true, true));
    this.Loading(false);
  }

  public void BtnClicked_Accept()
  {
    if (this._messageSent)
      return;
    // Set before sending, so a second click or a later automatic decline from MUpdate sends
    // nothing.
    this._messageSent = true;
    MinigameXtHandler.sendMinigamePvpInviteReply(this._miniGameDef.defID, true);
    // Accepting closes every open window, not only this popup.
    AJPWWindowManager.CloseAll(false, null);
  }

  public void BtnCliked_Decline()
  {
    if (this._messageSent)
      return;
    this._messageSent = true;
    MinigameXtHandler.sendMinigamePvpInviteReply(this._miniGameDef.defID, false);
    this.Close();
  }

  private void OnPvpStartOrCancel(Message inMessage)
  {
    CoreMessageManager.RemoveListener("Nework.mpic", new Action<Message>(this.OnPvpStartOrCancel), string.Empty);
    CoreMessageManager.RemoveListener("Network.ms", new Action<Message>(this.OnPvpStartOrCancel), string.Empty);
    this.Close();
  }

  public static void Open(string inMinigameDefId, string inUserName)
  {
    // Setup runs only when the window manager actually opens the queued popup, so the def and
    // labels are unset until then. isSetup is true only between Setup and close.
    AJPWWindowManager.QueuePopup("UI_Popup_GameInvite", null, null, null, new string[0]).OnOpenedEvent(new Action<AJPWWindow>(w => (w as UI_Popup_GameInvite).Setup(inMinigameDefId, inUserName)));
  }

  private void Loading(bool inValue)
  {
    SharedUtils.SetActiveUI(this.groupLoading, inValue);
  }

  private void OnInviteCancel(Message inMsg)
  {
    // If the popup cannot be closed normally, its object is destroyed outright so the cancelled
    // invite still disappears.
    if (this.CanClose)
      this.Close(true, false);
    else
      UnityEngine.Object.Destroy(this.gameObject);
  }
}
