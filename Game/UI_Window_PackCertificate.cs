/*
 * Shows a certificate for a pack: its crest, name, allegiance badge, founding date and founder,
 * tinted with the allegiance colour. OpenWindow loads the bundled window and calls Setup once it
 * is ready. Setup stores the pack, plus the owner and opened-from-settings flags that OnClose
 * reads later. It also starts a coroutine that plays the join sound half a second afterwards. When
 * the current user owns the pack and the window was not opened from settings, closing the
 * certificate moves on to inviting buddies.
 */
using System.Collections;
using UnityEngine;

public class UI_Window_PackCertificate : FENSANOR.NGUI.AJPWWindow
{
  public UITexture texturePack;
  public UITexture texturePackAllegiance;
  public UILabel labelPackName;
  public UILabel labelEstablishedDate;
  public UILabel labelFoundedBy;

  private PackInfo _packInfo;
  public Transform transformCertificateScale;
  public GameObject groupNonPackCreator;
  public UILabel labelJoinedPack;
  private bool _isOwner;
  private bool _openedFromSettings;
  public GameObject groupPendingModeration;
  public CoreAudioSource sfxJoinStinger;

  public static string windowId = "UI_Window_PackCertificate";

  public static void OpenWindow(PackInfo inPackInfo, bool inOpenedFromSettings = false)
  {
    System.Action<FENSANOR.NGUI.AJPWWindow> done = delegate (FENSANOR.NGUI.AJPWWindow window)
    {
      UI_Window_PackCertificate w = AJPWWindowManager.GetWindow<UI_Window_PackCertificate>(windowId);
      w.Setup(inPackInfo, inOpenedFromSettings);
    };
    GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow(windowId, done));
  }

  public void Setup(PackInfo inPackInfo, bool inOpenedFromSettings = false)
  {
    PackUtils.SetChildAllegianceColorWidgets(gameObject, inPackInfo.packAllegiance);

    _isOwner = UserInfo.Me.User.packMemberInfo.role == PackRole.OWNER;
    _openedFromSettings = inOpenedFromSettings;

    // The non-creator section shows only for a member who is not the owner and did not come from
    // settings. In that case the certificate shrinks to 0.8 scale and the joined label names the
    // pack.
    bool show = (_isOwner == false && _openedFromSettings == false);

    SharedUtils.SetActiveUI(groupNonPackCreator, show);

    if(show)
    {
      transformCertificateScale.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
      labelJoinedPack.text = LocalizationChartData.Format("45882", new object[] { inPackInfo.NameForDisplay });
    }

    _packInfo = inPackInfo;
    PackUtils.SetPackCrest(_packInfo, texturePack);
    Color allegianceColor = PackUtils.GetAllegianceColor(inPackInfo.packAllegiance, false, true);

    // The name label reads PackManager.myPackInfo, not the passed pack.
    labelPackName.text = PackManager.myPackInfo.NameForDisplay;

    SharedUtils.SetActiveUI(groupPendingModeration, inPackInfo.NamePendingApproval);

    // Both lines are prefixed with an NGUI colour tag, "[RRGGBB]". The date uses the allegiance
    // colour plus SharedUtils.SetColor(20, 20, 20); the founder name uses the plain allegiance
    // colour.
    string establishedDateText = "[" + UnityEngine.ColorUtility.ToHtmlStringRGB(allegianceColor + SharedUtils.SetColor(20f, 20f, 20f))
                                          + "]" + inPackInfo.dateCreated.ToShortDateString();
    labelEstablishedDate.text = LocalizationChartData.Format("45134", new object[] { establishedDateText });


    string foundedBy = "[" + UnityEngine.ColorUtility.ToHtmlStringRGB(allegianceColor) + "]"
                           + SharedUtils.GetDisplayUserName(inPackInfo.ownerUsername, inPackInfo.ownerUsernameStatus);
    labelFoundedBy.text = LocalizationChartData.Format("45133", new object[] { foundedBy });

    PackUtils.SetAllegianceBadge(inPackInfo.packAllegiance, texturePackAllegiance);

    GCR.instance.StartCoroutine(JoinStinger());
  }

  private IEnumerator JoinStinger()
  {
    yield return new WaitForSeconds(0.5f);

    CoreAudioManager.PlayUISound(sfxJoinStinger);
  }

  public void BtnClicked_Close()
  {
    Close();
  }

  protected override void OnClose()
  {
    base.OnClose();

    // The null check covers a close that happens before Setup ran. Owners who came from settings
    // are not sent to the invite flow.
    if(_packInfo != null && _isOwner == true && _openedFromSettings == false)
    {
      PackUtils.InviteBuddies(_packInfo);
    }
  }
}
