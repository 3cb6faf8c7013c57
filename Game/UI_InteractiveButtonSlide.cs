/*
 * Starts the local avatar's slide with slideID, either when the avatar's own collider enters this
 * trigger or when BtnClicked is called. Other colliders are ignored.
 */
using UnityEngine;
using DG.Tweening;
using FENSANOR.Core;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_InteractiveButtonSlide : ManagedBehaviour
{
    public string slideID = string.Empty;
  
    void OnTriggerEnter(Collider inCollider)
    {
        if (Avatar_Local.instance != null && inCollider.gameObject == Avatar_Local.instance.gameObject)
        {
            Avatar_Local.instance.BeginSlide(slideID);
        }
    }
    
    // Called to start the slide
    public void BtnClicked()
    {
        Avatar_Local.instance.BeginSlide(slideID);
    }

}
