/*
 * Holds member and non-member colors, a background sprite and a tween object for a membership HUD
 * button.
 */
using UnityEngine;

public class UI_Btn_Subscription_HUD : MonoBehaviour
{
  public Color colorMember;

  public Color colorNotMember;

  public UISprite spriteBG;

  public GameObject tweenObject;

  public void UpdateMembershipStatus()
  {
  }
}
