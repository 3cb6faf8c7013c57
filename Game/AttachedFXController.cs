using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one pooled AttachedFXObject per bundle ID and destroys entries that sit idle.
/// </summary>
public class AttachedFXController : ManagedBehaviour
{
  #region Vars

  // FX Storage

  ///<summary>
  /// holds a dictionary of bundle IDs to attachedFX
  ///</summary>
  Dictionary<string, AttachedFXObject> _poolDict = new Dictionary<string, AttachedFXObject>();

  #endregion

  #region Public Methods

  public override void MStart()
  {
    StartCoroutine(UpdateRoutine());
  }

  ///<summary>
  /// handles the actual updating for the controller, and ensures everything is looking for what we need
  ///</summary>
  IEnumerator UpdateRoutine()
  {
    while(true)
    {
      // Removal is deferred to a second loop because a Dictionary cannot change while it is being
      // enumerated.
      List<string> pruneIDs = new List<string>();
      foreach(KeyValuePair<string, AttachedFXObject> keyValuePair in _poolDict)
      {
        AttachedFXObject attachedFXObject = keyValuePair.Value;

        if(attachedFXObject.IsPlaying == false)
        {
          // An idle entry is destroyed once 5 seconds have passed since its last play time,
          // checked every 0.1 seconds.
          if(Time.time - attachedFXObject.lastPlayTime >= 5.0f)
          {
            // remove this item from memory when we've stopped it, and it hasn't been played in over 5 seconds
            // NOTE: we remove it from memory rather than deactivate cause there's a rare case where the rewardHandler doesn't use deactivate and stop them
            Destroy(attachedFXObject.gameObject);
            pruneIDs.Add(keyValuePair.Key);
          }
        }
      }

      foreach(string pruneID in pruneIDs)
      {
        _poolDict.Remove(pruneID);  
      }

      yield return new WaitForSeconds(0.1f);
    }
  }

  public void StopAllFX(bool inDeactivate = true)
  {
    foreach(AttachedFXObject attachedFXObject in _poolDict.Values)
    {
      attachedFXObject.Stop(inDeactivate);
    }
  }

  /// <summary>
  /// Coroutine; the first call for an ID waits on the bundle load, and later calls reuse the pooled
  /// object.
  /// </summary>
  public IEnumerator PlayFXWithBundleID(string inBundleID, bool inPlaySound, bool inStopOthers)
  {
    if(inStopOthers == true)
    {
      // stop all FX of a different ID
      foreach(AttachedFXObject attachedFXObject in _poolDict.Values)
      {
        // Other IDs get Stop(false), which leaves their objects active and their routines running.
        if(attachedFXObject.bundleID != inBundleID)
        {
          attachedFXObject.Stop(false);
        }
      }
    }

    AttachedFXObject nFXObject = null;
    if(_poolDict.ContainsKey(inBundleID) == false)
    {
      // create a new FX Object for the active FX ID we're looking for
      GameObject loadedObject = null;
      AttachedFXObject loadedFXObject = null;
      yield return BundleManager.instance.LoadBundledAsset<GameObject>(inBundleID, loadedGameObject => {loadedObject = loadedGameObject;});

      // handle if we don't get our asset
      if(loadedObject == null)
        yield break;

      loadedFXObject = loadedObject.GetComponent<AttachedFXObject>();

      // if we don't have our object for some reason
      if(loadedFXObject == null)
        yield break;

      nFXObject = loadedFXObject;
      Transform nFXObjectTrans = nFXObject.transform;
      nFXObject.parentFXController = this;
      // Set here so the pruning routine does not treat a freshly loaded object as long idle.
      nFXObject.lastPlayTime = Time.time;
      _poolDict.Add(inBundleID, nFXObject);
    }
    else
    {
      nFXObject = _poolDict[inBundleID];
    }

    // play our new FX Object
    nFXObject.Play(inPlaySound);
  }

  #endregion
}
