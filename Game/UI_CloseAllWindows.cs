/*
 * Closes every window through AJPWWindowManager when pressed, doing nothing if that manager has no
 * instance.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_CloseAllWindows : ManagedBehaviour
{
  public void OnPress()
  {
    CloseAllWindows();
  }

  private void CloseAllWindows()
  {
    if (SingletonManagerBase<AJPWWindowManager>.instance == null)
    {
      return;
    }

    AJPWWindowManager.CloseAll(true, null);
  }
}
