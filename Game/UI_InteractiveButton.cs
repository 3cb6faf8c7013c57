/*
 * Shows a world-space button that pops up when the local avatar comes near it and shrinks away
 * when it leaves. Each managed update turns the button toward the UI camera. It then tests the
 * avatar's distance, height and movement state, plus the overridable AllowButtonTween, and calls
 * ButtonTweenIn or ButtonTweenOut. The _isShown flag stops those calls from restarting the scale
 * tween every frame. Subclasses supply the pop-up rule and the click action.
 */
using UnityEngine;
using FENSANOR.Core;
using DG.Tweening;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_InteractiveButton : ManagedBehaviour
{
    public GameObject button;
    public float activationDistance = 3;

    // Local storage
    bool _isShown;
    EventDelegate _buttonTweenEvent;
    Transform _tweenTarget;

    /// <summary>
    /// Holds the result of the last MUpdate test. It stays false until the first update sets it.
    /// </summary>
    bool _isInDistance;
    public bool IsInDistance
    {
        get { return _isInDistance; }
    }

#region debug code

    void OnDrawGizmosSelected()
    {
        // The matrix places the collider box in the object's own space. It is reset to identity so
        // the range sphere below is drawn in world space around the button.
        if (GetComponent<Collider>() is BoxCollider)
        {
            BoxCollider colliderBounds = GetComponent<Collider>() as BoxCollider;
            Gizmos.color = new Color(0.4f, 0.4f, 1f, 0.4f);
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
            Gizmos.DrawCube(colliderBounds.center, colliderBounds.size);
            Gizmos.color = new Color(0.6f, 0.6f, 1f, 0.8f);
            Gizmos.DrawWireCube(colliderBounds.center, colliderBounds.size);
            Gizmos.matrix = Matrix4x4.identity;
        }

        Gizmos.color = new Color(0.3f, 0.3f, 0.3f, 0.5f);
        Gizmos.DrawSphere(transform.position, activationDistance * 2);
    }
#endregion

    private UICamera _uiCam;
    /// <summary>
    /// Looked up on first use and then cached. While no camera is found for the UI3D layer, the
    /// lookup runs again on each access.
    /// </summary>
    UICamera uiCam
    {
        get 
        {
            if (_uiCam == null)
            {
                _uiCam = UICamera.FindCameraForLayer(GetLayer.UI3D());
            }
            return _uiCam;
        }
    }

    public override void MStart()
    {
        base.MStart();
        SetLayers();
        
        // Store the tween target
        _tweenTarget = button.transform;
        // Passing false skips the shown check, so the button starts shrinking to zero scale even
        // though _isShown is still false.
        ButtonTweenOut(false);
    }

    void SetLayers()
    {
        SharedUtils.SetLayer(gameObject, GetLayer.PlayerInteract(),false);
        UIPanel panel = this.GetComponentInChildren<UIPanel>();
        if (panel)
        {
            SharedUtils.SetLayer(panel.gameObject, 0, true);            
        }
    }

    ////// //// 
    // ON UPDATE //
    //// ///////
    public override void MUpdate()
    {
        base.MUpdate();
        //face the player camera in UPDATE
        if (PlayerCamera.instance.CachedCamera == null || Avatar_Local.instance == null)
        {
            // With no camera or no avatar, the button is hidden at once by setting its scale, with
            // no tween.
            button.transform.localScale = CoreSharedUtils.Zero;
            _isShown = false;
            return;
        }

        //always look at the camera
        Vector3 thisPos = gameObject.transform.position;
        if (uiCam != null)
        {
            // Copying the camera's x removes the sideways part of the direction, so the button
            // turns only about the world x axis. Example: a button at (5,0,0) and a camera at
            // (0,2,10) give newDir (0,2,10).
            thisPos.x = uiCam.transform.position.x;

            Vector3 newDir = uiCam.transform.position - thisPos;
            button.transform.rotation = Quaternion.LookRotation(newDir);
        }

        //check for distance
        Vector3 positionSelf = transform.position;
        Vector3 positionAvatar = Avatar_Local.instance.transform.position;
        float distanceFromAvatar = Vector3.Distance(positionSelf, positionAvatar);
        // Distance is never less than the height difference, so this 5-unit limit only matters
        // when activationDistance is above 5. With the default of 3, a height over 5 already fails
        // the distance test. An avatar below the button always passes.
        float lookDownMoveThreshold = 5.0f; //max height the avatar may be above the button
        float heightAboveButton = positionAvatar.y - positionSelf.y;

        // All four conditions must hold. Any mover state other than MoveInWorld hides the button.
        _isInDistance = AllowButtonTween() && Avatar_Local.instance.Mover.State == ActorMoverState.MoveInWorld && heightAboveButton <= lookDownMoveThreshold && distanceFromAvatar <= activationDistance;

        if (_isInDistance)
        {
            ButtonTweenIn();
        }
        else
        {
            ButtonTweenOut();
        }
    }

    /// <summary>
    /// Subclasses override this to block the pop-up. The base version always allows it.
    /// </summary>
    public virtual bool AllowButtonTween()
    {
        return true;
    }

    /// <summary>
    /// SCALE UP BUTTON
    /// </summary>
    public void ButtonTweenIn()
    {
        // Check
        if (_isShown && button.activeInHierarchy)
        {
            return;
        }

        // Set layer
        SharedUtils.SetLayer(button.gameObject, GetLayer.UI3D(), true);

        // Scales to 1 over 0.4 seconds using the manager's bounce ease.
        _tweenTarget.DOScale(1, 0.4f).SetEase(GameUIManager.instance.bounce);

        _isShown = true;
    }

    /// <summary>
    /// SCALE DOWN AND HIDE THE BUTTON AGAIN
    /// </summary>
    public void ButtonTweenOut(bool inCheckIfShown = true)
    {
        // Check
        if (!_isShown && inCheckIfShown)
        {
            // When inCheckIfShown is true, a button that is already hidden is left alone, so the
            // shrink tween runs once per hide.
            return;
        }

        _tweenTarget.DOScale(0, 0.4f).SetEase(Ease.InBack);

        _isShown = false;
    }
    
    /// <summary>
    /// On Button Clicked Callback
    /// </summary>
    public virtual void BtnClicked()
    {
    }
}
