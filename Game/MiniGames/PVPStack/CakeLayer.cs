using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace MiniGames.PVPStack {
/// <summary>
/// This script resides on the prefabs: CakeBaseBlock, CakeMoving, CakeStack
/// and is used during game play.
/// </summary>
public class CakeLayer : MonoBehaviour {

    // These are the layer objects, 
    public GameObject   cakeLayer;
    public GameObject   brokenCakeLayer;
    
    // The graphics for the cake layer. They are parent to all model objects,
    // including cones and animations.    
    public GameObject   layerGraphics;

    // Shared materials, these are replaced when the layer is setup.
    public Material     sharedCakeMat;
    public Material     sharedFrostingMat;

    /// <summary>
    /// Read in FixedUpdate, so it must be set in Start before the first physics step.
    /// </summary>
    private Rigidbody               _rb;
    private List<Animation>         _animations;
    
    private Material                _cakeMatCopy;
    private Material                _frostingMatCopy;

    // Used to figure out the velocity when this layer is stacked on another.
    private Vector3                 _velocity;
    /// <summary>
    /// Starts at the origin, so the first FixedUpdate measures velocity from there rather than from
    /// the spawn point.
    /// </summary>
    private Vector3                 _lastPos;
    
    
    // -------------------------------------------------------
    void Start() {
        // we need the rigid body for set velocity to the bits of cake
        // when this layer is broken
        _rb = GetComponent<Rigidbody>();
        
        // Randomize the model's rotation.
        transform.rotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);
    }
    
    // -------------------------------------------------------
    void FixedUpdate() {
        // We use this to determine velocity, since Rigidbody.velocity now seems
        // to change right before FixedUpdate, but after physics update.
        Vector3 delta = _rb.position - _lastPos;
        // Inside FixedUpdate Time.deltaTime gives the fixed step; e.g. 0.02 m moved in 0.02 s
        // reads 1 m/s.
        _velocity = delta / Time.deltaTime;
        _lastPos = _rb.position;
    }
    
    // -------------------------------------------------------
    // We make copies of the shared materials and assign
    // them to this  object.
    private void CopyMaterials() {
        // Copy materials
        var prevCakeMat = _cakeMatCopy;
        var prevFrostingMat = _frostingMatCopy;
        _cakeMatCopy = new Material(sharedCakeMat);
        // Each layer gets its own material instances so tinting one layer leaves other layers
        // using the shared materials unchanged.
        _cakeMatCopy.name = _cakeMatCopy.name + " (Copy)";
        
        _frostingMatCopy = new Material(sharedFrostingMat);
        _frostingMatCopy.name = _frostingMatCopy.name + " (Copy)";

        // Assign copied materials
        var renderers = GetComponentsInChildren<Renderer>(true);
        // Includes inactive children, so the broken pieces get the copies too even while hidden.
        foreach(var renderer in renderers) {
            var mats = renderer.sharedMaterials;
            for(int i = 0; i < mats.Length; ++i) {
                if(mats[i] == sharedCakeMat || (prevCakeMat != null && mats[i] == prevCakeMat)) {
                    mats[i] = _cakeMatCopy;
                } else if(mats[i] == sharedFrostingMat || (prevFrostingMat != null && mats[i] == prevFrostingMat)) {
                    mats[i] = _frostingMatCopy;
                }
            }
            // The array from sharedMaterials must be reassigned for the swap to take effect on the
            // renderer.
            renderer.sharedMaterials = mats;
        }
    }
    
    // -------------------------------------------------------
    public void SetupCakeLayer(LayerType inType, Color inCakeColor, Color inFrostingColor) {
        cakeLayer.SetActive(true);
        brokenCakeLayer.SetActive(false);
        // Make sure all pieces are reset ... we can change their physics via IsBroken when we break the cake
        foreach (Transform piece in brokenCakeLayer.transform) {
            // Guard against the parent itself; iterating a Transform yields only its direct
            // children.
            if (piece != brokenCakeLayer.transform) {
                // Restores scale shrunk to zero by a previous DropCakeLayer.
                piece.localScale = Vector3.one;
            }
        }
        
        // Due to our shared method, we need to copy materials.
        CopyMaterials();
        
        // Get frosting animations
        _animations = new List<Animation>();
        // Must run in SetupCakeLayer before ShowFrosting, which iterates this list.
        layerGraphics.GetComponentsInChildren<Animation>(_animations);
        
        // Tint the materials with our selected color
        _cakeMatCopy.color = inCakeColor;
        _frostingMatCopy.color = inFrostingColor;
    }
    
    // -------------------------------------------------------
    // Called when a layer collides with the ground or another layer.
    public void DropCakeLayer(Transform inPrevLayer) {
        cakeLayer.SetActive(false);
        brokenCakeLayer.SetActive(true);
        // Make all the cake pieces shrink away after spawning
        foreach (Transform piece in brokenCakeLayer.transform) {
            if (piece != brokenCakeLayer.transform) {
                // Pieces keep their size for 1.35 s, then shrink to nothing over 0.75 s.
                piece.DOScale(0f, 0.75f).SetEase(Ease.InBack).SetDelay(1.35f);
                Rigidbody pieceBody = piece.GetComponent<Rigidbody>();
                if (pieceBody) {
                    // Pieces inherit 90% of the layer's last measured velocity so the break
                    // follows its motion.
                    pieceBody.velocity = _velocity * 0.9f;
                }
            }
        }
    }
    
    // -------------------------------------------------------
    // Called by another layer's CollisionResolver for the 'Great Stack' bonus
    public void ShowFrosting() {
        // Play the frosting animations
        foreach (var anim in _animations) {
            anim.Play();
        }

        PVPStackAudio.PlayLayerFrosting();
    }
    
}
}
