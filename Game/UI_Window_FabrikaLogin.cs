/*
 * Passes the two input fields' text as username and password to a login call.
 */
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Window_FabrikaLogin : AJPWWindow
{
  public UIInput inputFabrikaUsername;
  public UIInput inputFabrikaPassword;

  public void BtnClicked_FabrikaLogin()
  {
    Fabrika.login(inputFabrikaUsername.value, inputFabrikaPassword.value);
  }
}
