/*
 * Plays a bundle-loaded effect at the position of its AttachedFXController and shuts itself off
 * when its particles finish. The controller sets parentFXController and lastPlayTime when it first
 * loads the object, then calls Play. Play moves the object, can snap it to the ground, emits
 * bursts and starts a polling coroutine hosted on the controller. That coroutine calls Stop once
 * no particle system is alive. The controller later destroys any object whose IsPlaying has stayed
 * false for 5 seconds since lastPlayTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AttachedFXObject : MonoBehaviour
{
  #region Vars

  public bool snapsToGroundCollision;

  [System.NonSerialized]
  public string bundleID;

  [System.NonSerialized]
  public AttachedFXController parentFXController;

  [System.NonSerialized]
  public float lastPlayTime;

  Coroutine _updateRoutine;

  /// <summary>
  /// Filled on first access and then cached, so particle systems added to the hierarchy afterwards
  /// are not seen.
  /// </summary>
  List<ParticleSystem> _particleSystems;
  List<ParticleSystem> ParticleSystems
  {
    get
    {
      if(_particleSystems == null)
      {
        _particleSystems = transform.GetAllComponentsOfType<ParticleSystem>();
      }

      return _particleSystems;
    }
  }

  /// <summary>
  /// An inactive object counts as not playing even with live particles, and the controller's prune
  /// loop relies on this.
  /// </summary>
  public bool IsPlaying
  {
    get
    {
      if(gameObject.activeSelf == false)
        return false;

      return IsAnyParticleSystemActive;
    }
  }

  bool IsAnyParticleSystemActive
  {
    get
    {
      foreach(ParticleSystem particleSystem in ParticleSystems)
      {
        // The null check skips cached entries whose ParticleSystem has been destroyed.
        if(particleSystem != null && particleSystem.IsAlive())
        {
          return true;
        }
      }

      return false;
    }
  }

  #endregion

  #region Public Methods

  public void Play(bool inAllowSound)
  {
    // Detaching leaves the effect in world space where it spawned. Only yaw is kept, so a
    // controller rotation of (20, 90, 5) becomes (0, 90, 0).
    transform.parent = null;
    transform.position = parentFXController.transform.position;
    transform.rotation = parentFXController.transform.rotation;
    transform.eulerAngles = new Vector3(0.0f, transform.eulerAngles.y, 0.0f);

    if(snapsToGroundCollision == true)
    {
      int collisionLayer = GetLayer.TouchCollision(true);
      // Casts from 2 units above down 3 units, covering +2 to -1 around the spawn point.
      // RaycastAll hits are unordered, so the loop picks the nearest one, and with no hit the
      // position is unchanged.
      RaycastHit[] raycastHitArray = Physics.RaycastAll(transform.position + Vector3.up * 2.0f, Vector3.down, 3.0f, collisionLayer);

      int useHit = -1;
      float nearestDistance = 10000000.0f;

      for(int i = 0; i < raycastHitArray.Length; ++i)
      {
        RaycastHit raycastHit = raycastHitArray[i];
        if(raycastHit.distance < nearestDistance)
        {
          useHit = i;
          nearestDistance = raycastHit.distance;
        }
      }

      if(useHit != -1)
      {
        transform.position = raycastHitArray[useHit].point;
      }
    }

    gameObject.SetActive(true);

    foreach(ParticleSystem particleSystem in ParticleSystems)
    {
      particleSystem.EmitBursts(this);
    }

    // The coroutine runs on the controller, so one left from an earlier Play must be stopped
    // through the controller before a new one starts.
    if(_updateRoutine != null)
    {
      parentFXController.StopCoroutine(_updateRoutine);
      _updateRoutine = null;
    }
    _updateRoutine = parentFXController.StartCoroutine(UpdateRoutine());
  }

  /// <summary>
  /// Stops this FX.
  /// </summary>
  /// <param name="inDeactivate"> If false, only stops the update routine from playing, but doesn't disable the gameObject</param>
  public void Stop(bool inDeactivate = true)
  {
    if(inDeactivate == true)
    {
      if(this != null && gameObject != null)
        gameObject.SetActive(false);

      if(_updateRoutine != null)
      {
        // The routine was started on parentFXController, so it can only be stopped through that
        // same component.
        parentFXController.StopCoroutine(_updateRoutine);
        _updateRoutine = null;
      }
    }
  }

  #endregion

  #region Private Methods

  /// <summary>
  /// Handles the routine to update, and check if we're done playing the particles we're supposed to
  /// </summary>
  IEnumerator UpdateRoutine()
  {
    // The first check comes 0.1 s after Play and then every 0.1 s. Stop() clears _updateRoutine,
    // so a later Play starts fresh.
    yield return new WaitForSeconds(0.1f);

    while(true)
    {
      if(IsAnyParticleSystemActive == false)
      {
        Stop();
        yield break;
      }

      yield return new WaitForSeconds(0.1f);
    }
  }

  /// <summary>
  /// Awake this instance.
  /// </summary>
  public void Awake()
  {
    // make sure we start inactive.
    gameObject.SetActive(false);
  }

  #endregion
}
