/*
 * Plays tween group 18 on buttonObject with a true flag when the local avatar's object, on the
 * player layer, enters this trigger, and with false when it leaves while the button is active.
 * Both handlers return early when there is no local avatar.
 */
using UnityEngine;

public class InteractiveShop : Interactive
{
    public GameObject buttonObject;

    void OnTriggerEnter(Collider inCollider)
    {
        if(Avatar_Local.instance == null) return;
        if ((inCollider.gameObject.layer == GetLayer.Player())
             && (inCollider.gameObject == Avatar_Local.instance.gameObject)
             && (buttonObject != null))
        {  
            buttonObject.PlayTweenGroup(18, true, true);
        }
    }

    void OnTriggerExit(Collider inCollider)
    {
        if (Avatar_Local.instance == null) return;
        if ((inCollider.gameObject.layer == GetLayer.Player()) 
            && (inCollider.gameObject == Avatar_Local.instance.gameObject) 
            && (buttonObject != null) && buttonObject.activeSelf)
        {  
            buttonObject.PlayTweenGroup(18, false, true);
        }
    }
}
