/*
 * Toggles one photo between normal and enlarged. A click asks the facts window to Scale, which
 * calls ScaleHandler here, and ScaleHandler flips isScaledUp and plays the scale tween, the sound
 * and the border change.
 */
using UnityEngine;

public class UI_Window_Facts_Carousel_Item_Scale : ManagedBehaviour
{
  public UI_Window_Facts window;   
  public TweenScale tweenScale;
  public TweenPosition tweenPos; 
  public UITexture background;
  public UISprite spriteBorder;
  public BoxCollider boxCollider;


  
  private bool isScaledUp = false;
  public bool IsScaledUp
  {
    get
    {
      return isScaledUp;
    }
  }
  
  [Header("Audio")]
  public CoreAudioSource factPhotoOpen;
  public CoreAudioSource factPhotoClose;
  
  public void CarouselItemClickHandler()
  {
    // Clicks are ignored while a slide is running.
    if (window.GetInAnimation())
    {
      return;
    }
    window.Scale();
  }
  
  public float xEpsilon = 0.1f;
  
  public void ScaleHandler()
  {
    if (!isScaledUp)
    {
      CoreAudioManager.PlayUISound(factPhotoOpen);
      isScaledUp = true;
      tweenScale.PlayForward();
      background.enabled = false;
      SharedUtils.SetActiveUI(spriteBorder.gameObject, true);
    }
    else
    {
      CoreAudioManager.PlayUISound(factPhotoClose);
      isScaledUp = false;
      background.enabled = true;
      tweenScale.PlayReverse();
      SharedUtils.SetActiveUI(spriteBorder.gameObject, false);
    }
  }
}
