/*
 * Toggles named particle effects on one object by ID, letting stopped ones fade out rather than
 * cutting them off. FX.Init must be called to run each FXItem's Init, which disables emission and
 * shows the item's object for one frame. EnableFXWithID starts the matching items and stops all
 * others. Stopping only disables emission and raises the stopping flag; FX.MUpdate then calls
 * UpdateStop each frame until the particles die and the object is deactivated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FXItem
{
  #region Public

  public string fxID;
	public List<ParticleSystem> particleSystems;
  public bool snapToGroundCollision;

  [System.NonSerialized]
  public bool stopping = false;

	public GameObject gameObject;
	private Transform transform;

	/// <summary>
	/// The Private FX GameObject Instantiations. This is used in the case that we need to instantiate it in the different values
	/// </summary>
	private List<GameObject> _instances = new List<GameObject>();

	public void Init()
	{
		if (gameObject != null)
		{
			transform = gameObject.transform;
			// FXItem is not a MonoBehaviour, so the one-frame preload coroutine runs on
			// GCR.instance.
			GCR.instance.StartCoroutine(InitializeParticle());

			for (int i = 0; i < particleSystems.Count; i++)
			{
				var em = particleSystems[i].emission;
				em.enabled = false;
			}
		}
	}

	/// <summary>
	/// Order: Intialized to work in next frame when scene is loaded in
	/// </summary>
	/// <returns></returns>
	private IEnumerator InitializeParticle()
	{
		//Enable and disable quickly so its preloaded
		gameObject.SetActive(true);
		yield return new WaitForEndOfFrame();
		gameObject.SetActive(false);
	}

	public void Start()
	{
    stopping = false;
    gameObject.SetActive(true);

    if(snapToGroundCollision == true)
    {
      int collisionLayer = GetLayer.TouchCollision(true);
      // Resetting the local position first keeps a position snapped on an earlier Start from
      // shifting this cast's origin.
      transform.localPosition = CoreSharedUtils.Zero;
      RaycastHit[] raycastHitArray = Physics.RaycastAll(transform.position + Vector3.up * 2.0f, Vector3.down, 3.0f, collisionLayer);

      int useHit = -1;
      float nearestDistance = 10000000.0f;

      // The nearest of the unordered hits wins. With no hit, the item stays at its reset local
      // position.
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

		for (int i = 0; i < particleSystems.Count; i++)
    {
      if(particleSystems[i].emission.enabled == false)
      {
        var em = particleSystems[i].emission;
        em.enabled = true; 
      }
		}

		// The clone is made on the first Start only and kept for later starts.
		if (_instances.Count > 0) { return; }
		// The clone copies gameObject in its current state, active with emission enabled, and
		// stays parented under it, so it is shown and hidden together with the item.
		var newInstance = UnityEngine.Object.Instantiate(gameObject);
		newInstance.transform.parent = transform;
		newInstance.transform.localPosition = CoreSharedUtils.Zero;
		newInstance.transform.localRotation = CoreSharedUtils.Identity;
		newInstance.transform.localScale = CoreSharedUtils.One;
		newInstance.SetActive(true);
		_instances.Add(newInstance);
	}

	public void Stop()
	{
		if (gameObject != null)
		{
			// An item that is already inactive is left alone, so stopping it never raises stopping
			// and MUpdate won't poll it.
			if (!gameObject.activeSelf) { return; }

      for (int i = 0; i < particleSystems.Count; i++)
			{
				var em = particleSystems[i].emission;
        em.enabled = false; 
      }

      stopping = true;
		}
	}

  public void UpdateStop()
  {
    // With no particle systems the item counts as finished at once and is deactivated on the first
    // poll.
    bool finishedStopping = true;
    for (int i = 0; i < particleSystems.Count; i++)
    {
      if(particleSystems[i].IsAlive())
      {
        finishedStopping = false;
        break;
      }
    }

    if(finishedStopping == true)
    {
      gameObject.SetActive(false);
      stopping = false;
    }
  }

  private AvatarDef GetLocalAvatarDef()
  {
    if(Avatar_Local.instance != null && Avatar_Local.instance.avatarInfo != null)
    {
      return Avatar_Local.instance.avatarInfo.Def;
    }

    return null;
  }

  #endregion
}

public class FX : ManagedBehaviour
{
	public List<FXItem> fxList = new List<FXItem>();

  Dictionary<string, string> _toLowerDict = new Dictionary<string, string>();

  public void Init()
  {
    for(int i = 0; i < fxList.Count; ++i)
    {
	    FXItem fxItem = fxList[i];
	    fxItem.Init();
    }
  }

  public override void MUpdate()
  {
    base.MUpdate();

    for(int i = 0; i < fxList.Count; ++i)
    {
      FXItem fxItem = fxList[i];
      if(fxItem.stopping == true)
      {
        fxItem.UpdateStop();
      }
    }
  }

  public void EnableFXWithID(string inFXID, bool inEnable, bool inAllowSound)
  {
    if(inFXID == null)
      return;

    // The lowercase form of each distinct input is cached, so fxID values must be stored in
    // lowercase to match. For example, "Sparkle" becomes "sparkle" and matches only an fxID of
    // "sparkle".
    if(_toLowerDict.ContainsKey(inFXID) == false)
    {
      _toLowerDict.Add(inFXID, inFXID.ToLower());
    }

    inFXID = _toLowerDict[inFXID];

    for(int i = 0; i < fxList.Count; ++i)
    {
      FXItem fxItem = fxList[i];
      // Every item with a different ID is stopped, and inEnable false stops the match too, so that
      // call stops all items. Items that share one fxID all start together.
      if(fxItem.fxID == inFXID)
      {
		    if(inEnable == false)
        {
          fxItem.Stop();
        }
        else
        {
          if(string.IsNullOrEmpty(inFXID) == false)
          {
            Debug.LogError(inFXID);
          }
          fxItem.Start();
        }
      }
      else
      {
        fxItem.Stop();
      }
    }
  }
}
