/*
 * Shakes the player camera from a trigger volume that tracks which ActorMesh objects are inside
 * it. Entering or leaving can start a shake when the matching flag is set. While the local avatar
 * is inside, Update can also count actors whose current animation matches configured social
 * actions, start a shake once the required count is reached, and remove that shake when the count
 * drops.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Events;

/// <summary>
/// The trigger callbacks below only fire through an attached collider.
/// </summary>
[RequireComponent(typeof(Collider))]
public class CameraShake : MonoBehaviour
{
    public float intensity = .25f;
    public float time = .25f;
    public float delayBetweenShakes = 0f;
    /// <summary>
    /// Gets one entry per trigger enter, so an actor entering through two colliders is listed and
    /// counted twice, and each exit removes one entry.
    /// </summary>
    private List<ActorMesh> _actors = new List<ActorMesh>();
    public bool triggerOnColliderEnter = false;
    public bool triggerOnColliderExit = false;
    public bool triggerOnSocial = false;
    /// <summary>
    /// Set only when Update started the shake, so Update removes only a shake it began.
    /// </summary>
    private bool _playingSocialShake = false;
    public SocialRequirement socialRequirement;
    
    private bool _localPlayerIsAvailable;

    [System.Serializable]
    public class Socials
    {
        [RootSelectorAttribute("Social ID", "AvatarActionChartData", true, false)] 
        public string socialID = "Dance";
    }
    
    
    [System.Serializable]
    public class SocialRequirement
    {
        public Socials[] socialActions;
        /// <summary>
        /// Minimum number of matches; zero or less turns the social check off.
        /// </summary>
        public int count;
    }
    
    private void OnTriggerEnter(Collider inCollider)
    {
        ActorMesh actor = inCollider.gameObject.GetComponent<ActorMesh>();
        if (actor != null)
        {
            _actors.Add(actor);
            if (triggerOnColliderEnter)
            {
                PlayerCamera.instance.ShakeCamera(this);
            }

            if (actor == Avatar_Local.instance.Mesh)
            {
                _localPlayerIsAvailable = true;
            }
        }
    }

    private void OnTriggerExit(Collider inCollider)
    {
        ActorMesh actor = inCollider.gameObject.GetComponent<ActorMesh>();
        if (actor != null)
        {
            _actors.Remove(actor);

            if (triggerOnColliderExit)
            {
                PlayerCamera.instance.ShakeCamera(this);
            }

            if (actor == Avatar_Local.instance.Mesh)
            {
                // Leaving stops this component's shake regardless of the trigger flags.
                PlayerCamera.instance.RemoveShake(this);
                _localPlayerIsAvailable = false;
            }
        }
    }

    private void OnDestroy()
    {
        // Guards against no camera instance existing when this object is destroyed.
        if (PlayerCamera.instance != null)
        {
            PlayerCamera.instance.RemoveShake(this);
        }

        _localPlayerIsAvailable = false;
    }

    void Update()
    {
        if (triggerOnSocial && _localPlayerIsAvailable && 
            socialRequirement.count > 0)
        {
            int count = 0;
            for (int i = 0; i < _actors.Count; i++)
            {
                ActorMesh currentActor = _actors[i];
                {
                    if (currentActor != null)
                    {

                        // An actor matching several entries counts once per entry; with count 2,
                        // two actors both playing the listed dance give 2 and shake.
                        for (int j = 0; j < socialRequirement.socialActions.Length; j++)
                        {
                            AvatarActionDef action =
                                AvatarActionChartData.GetDefWithDefID(
                                    socialRequirement.socialActions[j].socialID, true);
                            // Names are lowercased on both sides, so matching ignores case.
                            if (action != null && currentActor.CurrentAnimationName.ToLower() == action.animationName.ToLower())
                            {
                                count++;
                            }
                        }
                    }
                }
            }

        

            if (count >= socialRequirement.count)
            {
                // Skipped while already queued, so a shake is not re-added every frame.
                if (!PlayerCamera.instance.ShakeCameraInQueue(this))
                {
                    PlayerCamera.instance.ShakeCamera(this);
                    _playingSocialShake = true;
                }
            }
            else if (_playingSocialShake)
            {
                PlayerCamera.instance.RemoveShake(this);
                _playingSocialShake = false;
            }
        }
    }
}
