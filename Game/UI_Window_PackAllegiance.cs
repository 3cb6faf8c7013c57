/*
 * Shows one pack allegiance at a time and lets the user step through them, then create a pack of
 * that allegiance or search for packs of it. Open loads the bundled window and calls
 * SelectAllegiance once the window is ready. SelectAllegiance only records the desired allegiance.
 * On the next MUpdate the window sees that it differs from the current one, refreshes the name,
 * story, colours and textures, and makes current equal to desired. The left and right buttons step
 * from the current value, so they move from what is already displayed.
 */
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Window_PackAllegiance : AJPWWindow
{
  /// <summary>
  /// Starts as ANY, so MUpdate refreshes the widgets as soon as the desired allegiance is something
  /// other than ANY.
  /// </summary>
  private PackAlpha _currentAllegiance = PackAlpha.ANY;
  private PackAlpha _desiredAllegiance;
  public UILabel labelAvatarName;
  public UILabel labelAvatarStory;
  public UITexture textureAllegianceImage;
  public UITexture textureAllegianceIcon;
  public UITexture textureAllegianceBadge;
  /// <summary>
  /// Objects that are hidden when the window is opened info-only (inIsInfoOnly true) and shown
  /// otherwise.
  /// </summary>
  public GameObject[] groupInfoOnly_Off;

  public static void Open(PackAlpha inAlpha, bool inIsInfoOnly = false)
  {
    System.Action<FENSANOR.NGUI.AJPWWindow> done = delegate (FENSANOR.NGUI.AJPWWindow window)
    {
      UI_Window_PackAllegiance w = AJPWWindowManager.GetWindow("UI_Window_PackAllegiance") as UI_Window_PackAllegiance;
      w.SelectAllegiance(inAlpha, inIsInfoOnly);
    };
    GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_PackAllegiance", done));
  }

  public void SelectAllegiance(PackAlpha inAllegiance, bool inIsInfoOnly = false)
  {
    _desiredAllegiance = inAllegiance;

    // The left and right buttons call this without the flag, so stepping re-activates these groups
    // even in an info-only window.
    for(int i = 0; i < groupInfoOnly_Off.Length; i++)
    {
      SharedUtils.SetActiveUI(groupInfoOnly_Off[i], !inIsInfoOnly);
    }
  }

  public override void MUpdate()
  {
    base.MUpdate();

    // Comparing against the last applied value means the widgets and textures are rebuilt only
    // once per change, not every frame.
    if(_currentAllegiance != _desiredAllegiance)
    {
      PackUtils.SetAllegianceName(_desiredAllegiance, labelAvatarName);
      PackUtils.SetAllegianceDescription(_desiredAllegiance, labelAvatarStory);
      PackUtils.SetChildAllegianceColorWidgets(gameObject, _desiredAllegiance);
      PackUtils.SetAllegianceImage(_desiredAllegiance, textureAllegianceImage);
      PackUtils.SetAllegianceIcon(_desiredAllegiance, textureAllegianceIcon);
      PackUtils.SetAllegianceBadge(_desiredAllegiance, textureAllegianceBadge);
      CoreSharedUtils.ClearAssets(true, false);

      _currentAllegiance = _desiredAllegiance;
    }
  }

  private void PopupNoPackStatus()
  {
    string message = LocalizationChartData.GetString("45856");
    string title = LocalizationChartData.GetString("45855");

    AJPWWindowManager.QueuePopupOK(title, message);
  }

  private void PopupAlreadyHavePackStatusJoinCreate()
  {
    string message = LocalizationChartData.GetString("45620");
    string title = LocalizationChartData.GetString("45971");

    AJPWWindowManager.QueuePopupOK(title, message);
  }

  public void BtnClicked_Create()
  {
    if(UserInfo.Me.User.isMember == false)
    {
      PopupNoPackStatus();
      return;
    }
    if(PackManager.inPack == true)
    {
      PopupAlreadyHavePackStatusJoinCreate();
      return;
    }

    // Create uses the desired allegiance, while Join below searches with the current one; the two
    // match once MUpdate has run.
    PackInfo info = new PackInfo() { packAllegiance = _desiredAllegiance };
    
    PackUtils.CreatePackName(info);
    Close();
  }

  public void BtnClicked_Join()
  {
    if(PackManager.inPack)
    {
      PopupAlreadyHavePackStatusJoinCreate();
      return;
    }
    PackUtils.PackSearch(_currentAllegiance);
    Close();
  }

  public void BtnClicked_Left()
  {
    // Steps back through values 0 to 5 with wraparound; for example, from 0 the index becomes -1
    // and wraps to 5.
    int index = (int) _currentAllegiance;

    index--;

    if(index < 0)
    {
      index = 5;
    }
    SelectAllegiance((PackAlpha) index);
  }

  public void BtnClicked_Right()
  {
    // Steps forward with wraparound; for example, from 5 the index becomes 6 and wraps to 0.
    int index = (int) _currentAllegiance;

    index += 1;

    if(index > 5)
    {
      index = 0;
    }
    SelectAllegiance((PackAlpha) index);
  }
}
